/*
 * On Android and iPhone, the locally owned player turns on the VR viewer and its camera. On other
 * platforms only the owner's camera stays active. While a touch is down or Space is held, the
 * owner moves along the child camera's forward at 10 units per second.
 */
using UnityEngine;

public class MoveForward : MonoBehaviour {

	public GvrViewer gvr;
	public Camera mainCamera;

	public PhotonView myView;

	void Start () {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (myView.isMine) {
                gvr = Resources.FindObjectsOfTypeAll<GvrViewer>()[0];
				gvr.gameObject.SetActive (true);
				mainCamera.gameObject.SetActive (true);
			} 
		} else {
			if (myView.isMine) {
				mainCamera.gameObject.SetActive (true);
			} else {
				mainCamera.gameObject.SetActive (false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (myView.isMine) {
			if (Input.touchCount > 0 || Input.GetKey (KeyCode.Space)) {
				this.transform.position +=	GetComponentInChildren<Camera> ().transform.forward * 10 * Time.deltaTime;

			}
		}
	}
}
