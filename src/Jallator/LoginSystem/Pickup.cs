/*
 * Lets the locally owned networked player grab, resize and put down scene objects, and moves the
 * player just below any sphere it touches. OnTriggerEnter grabs when wantPickup is set
 * (PickupChange toggles it) and the stored room permission is Owner or Editor. It records the
 * item's world pose in the public fields, parents the item under the player, marks the item's
 * settings component with this account as holder, and raises the camera. While objectInHand is
 * true, Update scales the item by pinch or keys. DropIt keeps the new pose and posts it through
 * UpdateObjectPosition, while CancelPickup restores the recorded one.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ExitGames.Demos.DemoPunVoice;

namespace Jallator.LoginSystem
{
	public class Pickup : MonoBehaviour {
		private float scaleX;
		private float scaleY;
		private float scaleZ;
		private Transform oldTransform;
		/// <summary>
		/// World position, Euler rotation and local scale of the item at the moment it was grabbed;
		/// CancelPickup writes these nine values back.
		/// </summary>
		public float PositionX ;
		public float PositionY ;
		public float PositionZ ;
		public float RotationX ;
		public float RotationY ;
		public float RotationZ ;
		public float ScaleX ;
		public float ScaleY ;
		public float ScaleZ ;
		/// <summary>
		/// Account ID read from PlayerPrefs in Start and written as holderID on every item this
		/// player grabs.
		/// </summary>
		private int currentPlayer;
		private int currentHost;
		private int currentOwner;

		/// <summary>
		/// True from a grab until DropIt or CancelPickup; it gates the Update controls and blocks a
		/// second grab.
		/// </summary>
		public bool objectInHand;
		public GvrViewer gvrMain;
		public GameObject locationOfInHand;
		/// <summary>
		/// The grabbed object: the collider's own object for Clone items, or its OBJ-named parent
		/// for model parts.
		/// </summary>
		private GameObject itemCarried;
		private Vector3 escapeTransform;
		/// <summary>
		/// Pickup mode; while true, touching a sphere no longer moves the player and OnTriggerEnter
		/// may grab instead. DropIt and CancelPickup clear it.
		/// </summary>
		public bool wantPickup;
		public ChangePOV changePOV;
		/// <summary>
		/// Set on entering a sphere; Update clears it in the first frame with no touch and none of
		/// Space, Period, Comma or Backspace held.
		/// </summary>
		public bool sphereEntered;
		public Camera thirdPersonCamera;
		private Vector3 thirdPersonInitialPosition;
		private Quaternion thirdPersonInitialRotation;
		/// <summary>
		/// Makes PickupChange act on every other call: the call after a toggle only resets this
		/// flag.
		/// </summary>
		private bool lastKeyP;
		/// <summary>
		/// Taken from itemCarried in each Update while carrying; DropIt and CancelPickup act on it,
		/// so at least one Update must run after a grab before either is called.
		/// </summary>
		private Transform tempObject;

		// Use this for initialization
		void Start () {
			// Finds the scene's GvrViewer and ChangePOV and reads this user's IDs from PlayerPrefs
			// under key names held in LoginSystem.Settings.
			gvrMain = FindObjectOfType<GvrViewer>();
			currentPlayer = PlayerPrefs.GetInt (LoginSystem.Settings.accountID);
			currentHost = PlayerPrefs.GetInt (LoginSystem.Settings.hostID);
			currentOwner = PlayerPrefs.GetInt (LoginSystem.Settings.ownerID);
			changePOV = FindObjectOfType<ChangePOV>();
		}

		void OnTriggerEnter(Collider other)
		{
			// Only the owning client reacts, so remote copies of this player neither move nor
			// grab.
			if (gameObject.GetComponent<PhotonView> ().isMine) {
				// The two sphere branches differ only in that, outside VR mode, the view also
				// switches to first person.
				if (other.gameObject.name.Contains ("Sphere") && !gvrMain.VRModeEnabled && !wantPickup) {
					// Places the player 1.75 units below the sphere's centre; for example, a
					// sphere at y 5 puts the player at y 3.25.
					gameObject.transform.position = other.gameObject.transform.position - new Vector3(0, 1.75f, 0);
					sphereEntered = true;
					changePOV.FirstPersonMode ();
				}
				if (other.gameObject.name.Contains ("Sphere") && gvrMain.VRModeEnabled && !wantPickup) {
					gameObject.transform.position = other.gameObject.transform.position - new Vector3(0, 1.75f, 0);
					sphereEntered = true;
				}

				// A grab needs the permission to be exactly Owner or Editor, VR mode off, nothing
				// already held, and pickup mode on.
				if (PlayerPrefs.GetString (LoginSystem.Settings.roomPermission) == "Owner" || PlayerPrefs.GetString (LoginSystem.Settings.roomPermission) == "Editor") {
					if (!gvrMain.VRModeEnabled && !objectInHand && wantPickup) {
						// Spawned items are recognised by name: it must contain Clone and one of
						// PDF, Sphere or Cube; otherwise the collider may belong to a model whose
						// parent is named with OBJ.
						if (other.gameObject.name.Contains ("Clone") &&
						    (other.gameObject.name.Contains ("PDF") ||
						    other.gameObject.name.Contains ("Sphere") ||
						    other.gameObject.name.Contains ("Cube"))) {
							changePOV.ThirdPersonMode ();

							// The settings component is chosen by name in the order Cube, PDF,
							// Sphere, so a name containing both Cube and Sphere is handled as a
							// cube.
							if (other.gameObject.name.Contains ("Cube")) {
								other.gameObject.GetComponent<CubePictureSettings> ().pickedUp = true;
								other.gameObject.GetComponent<CubePictureSettings> ().holderID = currentPlayer;
							} else if (other.gameObject.name.Contains ("PDF")) {
								other.gameObject.GetComponent<PDFStartScript> ().pickedUp = true;
								other.gameObject.GetComponent<PDFStartScript> ().holderID = currentPlayer;
							} else if (other.gameObject.name.Contains ("Sphere")) {
								other.gameObject.GetComponent<SpherePictureSettings> ().pickedUp = true;
								other.gameObject.GetComponent<SpherePictureSettings> ().holderID = currentPlayer;
							}
							// Saves the camera's local pose, then moves it up and back and tilts
							// it 35 degrees down to frame the held item.
							thirdPersonInitialPosition = thirdPersonCamera.transform.localPosition;
							thirdPersonInitialRotation = thirdPersonCamera.transform.localRotation;
							thirdPersonCamera.transform.localPosition = new Vector3 (0, 9, -10);
							thirdPersonCamera.transform.localRotation = Quaternion.Euler (35, 0, 0);
							// A kinematic rigidbody keeps physics from moving the player while it
							// carries the item.
							gameObject.GetComponent<Rigidbody> ().isKinematic = true;
							PositionX = other.transform.position.x;
							PositionY = other.transform.position.y;
							PositionZ = other.transform.position.z;
							RotationX = other.transform.eulerAngles.x;
							RotationY = other.transform.eulerAngles.y;
							RotationZ = other.transform.eulerAngles.z;
							ScaleX = other.transform.localScale.x;
							ScaleY = other.transform.localScale.y;
							ScaleZ = other.transform.localScale.z;
							oldTransform = other.transform;


							// The item is wrapped in a new empty object under the player so it
							// follows the player; DropIt and CancelPickup detach the item and
							// destroy this wrapper.
							GameObject newOb = new GameObject ();
							newOb.transform.SetParent (this.transform);
							other.transform.SetParent (newOb.transform);
							objectInHand = true;
							itemCarried = other.gameObject;
						} else if (other.transform.parent != null) {
							if (other.transform.parent.name.Contains ("OBJ")) {
								changePOV.ThirdPersonMode ();
								gameObject.GetComponent<Rigidbody> ().isKinematic = true;
								thirdPersonInitialPosition = thirdPersonCamera.transform.localPosition;
								thirdPersonInitialRotation = thirdPersonCamera.transform.localRotation;
								thirdPersonCamera.transform.localPosition = new Vector3 (0, 9, -15);
								thirdPersonCamera.transform.localRotation = Quaternion.Euler (35, 0, 0);
								PositionX = other.transform.parent.transform.position.x;
								PositionY = other.transform.parent.transform.position.y;
								PositionZ = other.transform.parent.transform.position.z;
								RotationX = other.transform.parent.transform.eulerAngles.x;
								RotationY = other.transform.parent.transform.eulerAngles.y;
								RotationZ = other.transform.parent.transform.eulerAngles.z;
								ScaleX = other.transform.parent.transform.localScale.x;
								ScaleY = other.transform.parent.transform.localScale.y;
								ScaleZ = other.transform.parent.transform.localScale.z;
								escapeTransform = new Vector3 (PositionX, PositionY, PositionZ);
								oldTransform = other.transform.parent.transform;
								other.transform.parent.transform.SetParent (this.transform);
								other.transform.parent.GetComponent<OBJPlayerSettings> ().pickedUp = true;
								other.transform.parent.GetComponent<OBJPlayerSettings> ().holderID = currentPlayer;
								objectInHand = true;
								itemCarried = other.transform.parent.gameObject;
							}
						}

					}
				}
			}
		}



		void Update()
		{
			// Input drives only the locally owned player.
			if (gameObject.GetComponent<PhotonView> ().isMine) {
				if (sphereEntered) {
					// The sphere flag survives only while a touch or one of these keys is held.
					if (Input.touchCount > 0 || Input.GetKey (KeyCode.Space) || Input.GetKey (KeyCode.Period)
					    || Input.GetKey (KeyCode.Comma) || Input.GetKey (KeyCode.Backspace)) {
						sphereEntered = true;
					} else {
						sphereEntered = false;
					}
				}
				if (objectInHand) {
					// M moves the camera forward and tilts it up, and N moves it back and tilts it
					// down, at 10 units per second along its view. Each moves only while local z
					// is below -3.5 (M) or above -30 (N).
					if (Input.GetKey (KeyCode.M)) {
						Debug.Log (thirdPersonCamera.transform.localPosition.z);
						if (thirdPersonCamera.transform.localPosition.z < -3.5f) {
							thirdPersonCamera.transform.position = thirdPersonCamera.transform.position + thirdPersonCamera.transform.forward * 10 * Time.deltaTime;
							thirdPersonCamera.transform.Rotate (-0.5f, 0, 0);
						}
					}
					if (Input.GetKey (KeyCode.N)) {
						Debug.Log (thirdPersonCamera.transform.localPosition.z);
						if (thirdPersonCamera.transform.localPosition.z > -30) {
							thirdPersonCamera.transform.position = thirdPersonCamera.transform.position - thirdPersonCamera.transform.forward * 10 * Time.deltaTime;
							thirdPersonCamera.transform.Rotate (0.5f, 0, 0);
						}
					}
					tempObject = itemCarried.transform;
				
					if (Input.touchCount == 2) {
						// Store both touches.
						Touch firstTouch = Input.GetTouch (0);
						Touch secondTouch = Input.GetTouch (1);

						// Find the position in the previous frame of each touch.
						Vector2 touchZeroPrevPos = firstTouch.position - firstTouch.deltaPosition;
						Vector2 touchOnePrevPos = secondTouch.position - secondTouch.deltaPosition;

						// Find the magnitude of the vector (the distance) between the touches in each frame.
						float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
						float touchDeltaMag = (firstTouch.position - secondTouch.position).magnitude;

						// Find the difference in the distances between each frame.
						float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

						// deltaMagnitudeDiff is positive when the fingers close, and a hundredth
						// of it is taken off each axis: fingers 300 px apart last frame and 250
						// now give 50, shrinking each axis by 0.5. Items named Picture or PDF keep
						// their z scale, so flat items stay flat.
						if (!tempObject.name.Contains ("Picture") && !tempObject.name.Contains ("PDF")) {
							tempObject.transform.localScale -= new Vector3 (deltaMagnitudeDiff / 100f, deltaMagnitudeDiff / 100f, deltaMagnitudeDiff / 100f);
						} else {
							tempObject.transform.localScale -= new Vector3 (deltaMagnitudeDiff / 100f, deltaMagnitudeDiff / 100f, 0f);
						}
						Debug.Log ("touch");
					} else if (Input.GetKey (KeyCode.G)) {
						tempObject.transform.localScale = tempObject.transform.localScale + new Vector3 (tempObject.transform.localScale.x * 0.05f, tempObject.transform.localScale.y * 0.05f, tempObject.transform.localScale.z * 0.05f);
						Debug.Log ("G");

					} else if (Input.GetKey (KeyCode.Escape)) {
						// Puts the item back at its grab-time pose.
						CancelPickup ();
					} else if (Input.GetKey (KeyCode.S)) {
						// S shrinks each axis by 5% per frame, but only while x scale is positive.
						if (tempObject.transform.localScale.x > 0) {
							tempObject.transform.localScale = tempObject.transform.localScale - new Vector3 (tempObject.transform.localScale.x * 0.05f, tempObject.transform.localScale.y * 0.05f, tempObject.transform.localScale.z * 0.05f);
							Debug.Log ("S");
						}
					} else if (Input.GetKey (KeyCode.I)) {
						tempObject.localRotation = Quaternion.Euler (0, 0, 0);
					}
				}
			}
			// Runs on every client, not just the owner, and removes this player once its
			// PhotonView has no owner.
			if (gameObject.GetComponent<PhotonView> ().owner == null) {
				Destroy (this.gameObject);
			}

		}

		/// <summary>
		/// Posts the object's world position, Euler rotation and local scale as a form, formatting
		/// floats in invariant culture so the decimal separator is a dot. It waits a frame at a
		/// time until the request finishes. An error is logged but the reply is still checked, and
		/// only a trimmed reply of exactly True counts as success.
		/// </summary>
		IEnumerator UpdateObjectPosition(GameObject updateObject, int objectID, int fileInitialized)
		{
			// The URL is built from LoginSystem.Settings, so nothing is sent when it is null.
			if (LoginSystem.Settings == null) { yield break; }

			LoginSystem.logger.LogInfo("[Pickup ] Trying to update Object: " + objectID + "!");
			WWWForm newForm = new WWWForm ();
			newForm.AddField ("ObjectID", objectID);
			newForm.AddField ("PositionX", updateObject.transform.position.x.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("PositionY", updateObject.transform.position.y.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("PositionZ", updateObject.transform.position.z.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("RotationX", updateObject.transform.eulerAngles.x.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("RotationY", updateObject.transform.eulerAngles.y.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("RotationZ", updateObject.transform.eulerAngles.z.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("ScaleX", updateObject.transform.localScale.x.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("ScaleY", updateObject.transform.localScale.y.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("ScaleZ", updateObject.transform.localScale.z.ToString (CultureInfo.InvariantCulture));
			newForm.AddField ("FileInitialized", fileInitialized);



			WWW w = new WWW(LoginSystem.Settings.serverAddress + @"/" + LoginSystem.Settings.updateObjectPositionPHP, newForm);
			while (!w.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			if (w.error != null)
			{
				Debug.LogError(w.error);
			}

			bool res = w.text.Trim().Equals("True");

			if (res)
			{
                Debug.Log("positionupdated");
			}
			else
			{
				LoginSystem.logger.LogInfo("Failed to update room name. Result: " + w.text);
			}
		}

		/// <summary>
		/// Ends a carry and keeps the item where it now is. It saves the transform under the
		/// settings component's fileID with FileInitialized 1 and clears the picked-up flag,
		/// matching the name in the order Cube, PDF, Sphere, OBJPlayer. An item matching none of
		/// these is released unsaved.
		/// </summary>
		public void DropIt() {
            objectInHand = false;
            if (tempObject.name.Contains("Cube"))
            {
                StartCoroutine(UpdateObjectPosition(tempObject.gameObject, tempObject.GetComponent<CubePictureSettings>().fileID, 1));
                tempObject.GetComponent<CubePictureSettings>().pickedUp = false;
            }
            else if (tempObject.name.Contains("PDF"))
            {
                StartCoroutine(UpdateObjectPosition(tempObject.gameObject, tempObject.GetComponent<PDFStartScript>().fileID, 1));
                tempObject.GetComponent<PDFStartScript>().pickedUp = false;
            }
            else if (tempObject.name.Contains("Sphere"))
            {
                StartCoroutine(UpdateObjectPosition(tempObject.gameObject, tempObject.GetComponent<SpherePictureSettings>().fileID, 1));
                tempObject.GetComponent<SpherePictureSettings>().pickedUp = false;
            }
            else if (tempObject.gameObject.name.Contains("OBJPlayer"))
            {
                StartCoroutine(UpdateObjectPosition(tempObject.gameObject, tempObject.gameObject.GetComponent<OBJPlayerSettings>().fileID, 1));
                tempObject.GetComponent<OBJPlayerSettings>().pickedUp = false;
            }
            // The camera returns to a fixed close pose, not to the pose saved at grab time.
            thirdPersonCamera.transform.localPosition = new Vector3(0, 1.12f, -2f);
            thirdPersonCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
            // For wrapped items this detaches the item from its empty wrapper, which is then
            // destroyed.
            Transform wrapper = itemCarried.transform.parent;
            itemCarried.transform.SetParent(null);
            // OBJ items hang directly under the player, so the check against this.transform keeps
            // the player itself from being destroyed.
            if (wrapper != null && wrapper != this.transform) Destroy(wrapper.gameObject);
            gameObject.GetComponent<Rigidbody>().isKinematic = false;
            wantPickup = false;
        }
		/// <summary>
		/// Undoes a grab: detaches the item, destroys a Clone item's wrapper, clears its picked-up
		/// flag, restores the recorded pose, then resets the camera and frees the player.
		/// </summary>
		public void CancelPickup() {
			Transform wrapper = tempObject.parent;
			tempObject.SetParent(null);
			if (wrapper != null && wrapper != this.transform) Destroy(wrapper.gameObject);
			if (tempObject.name.Contains("Cube")) tempObject.GetComponent<CubePictureSettings>().pickedUp = false;
			else if (tempObject.name.Contains("PDF")) tempObject.GetComponent<PDFStartScript>().pickedUp = false;
			else if (tempObject.name.Contains("Sphere")) tempObject.GetComponent<SpherePictureSettings>().pickedUp = false;
			else if (tempObject.name.Contains("OBJPlayer")) tempObject.GetComponent<OBJPlayerSettings>().pickedUp = false;
			objectInHand = false;
			wantPickup = false;
			Debug.Log("crrent rotation" + tempObject.transform.eulerAngles.ToString() + "\n old position " + escapeTransform.ToString());
			// The item was detached above, so neither the wrapper nor the player changes the
			// recorded values as they are applied.
			tempObject.position = new Vector3 (PositionX,  PositionY,  PositionZ);
			tempObject.eulerAngles=new Vector3(RotationX,   RotationY,  RotationZ);
			tempObject.localScale = new Vector3(ScaleX, ScaleY, ScaleZ);
			Debug.Log("crrent position" + tempObject.transform.eulerAngles.ToString() + "\n old position " + escapeTransform.ToString());
			thirdPersonCamera.transform.localPosition = new Vector3(0, 1.12f, -2f);
			thirdPersonCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
			gameObject.GetComponent<Rigidbody>().isKinematic = false;
		}

		/// <summary>
		/// Two calls in a row toggle wantPickup only once: the first flips it and the second only
		/// resets lastKeyP.
		/// </summary>
		public void PickupChange() {
			if(!lastKeyP) {
				wantPickup = !wantPickup;
				Debug.Log("Pickup Changed");
				lastKeyP = true;
			}
			else {
				lastKeyP = false;
			}
		}
	}
}
