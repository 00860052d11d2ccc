/*
 * Tests what happens inside a joined room: picking up, scaling and dropping content, the hand and
 * screenshot menus, stepping into a 360 sphere, name tags, finding players, and removing avatars.
 * Body builds an avatar while it is inactive, with its view, rigidbody, animator, voice recorder,
 * third-person camera, Pickup and controller. Avatar then wakes it and runs one engine step.
 * Content objects come from ContentTests.Content, and Touch calls Pickup's private trigger handler
 * by reflection instead of relying on a physics contact. Results are read from transforms,
 * component flags and the file rows in Db.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Backend;
using ExitGames.Demos.DemoPunVoice;
using Host;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class InRoomTests
	{
		Account me;
		Room lab;
		/// <summary>
		/// Set by Body, and each call to Body creates a new POV switch and VR viewer.
		/// </summary>
		ChangePOV pov;
		/// <summary>
		/// The avatar's third-person camera; its local position shows whether the pickup view is
		/// on.
		/// </summary>
		Camera third;

		/// <summary>In the room with my avatar: view, body, animator, controller, pickup, name tag; a VR viewer and the point-of-view switch in the scene.</summary>
		ThirdPersonController Avatar(int owner = 1)
		{
			GameObject go = Body(owner);
			go.SetActive(true);
			EngineLoop.Step();
			return go.GetComponent<ThirdPersonController>();
		}

		/// <summary>The avatar, not yet woken, and the scene's VR viewer and point-of-view switch.</summary>
		GameObject Body(int owner)
		{
			new GameObject("GvrViewer").AddComponent<GvrViewer>();
			pov = new GameObject("POV").AddComponent<ChangePOV>();
			var go = new GameObject("Avatar") { tag = "Player" };
			// The avatar stays inactive while Pickup's camera and the controller's transmitter are
			// assigned, so both are set before the components wake.
			go.SetActive(false);
			go.AddComponent<PhotonView>().ownerId = owner;
			go.AddComponent<Rigidbody>();
			go.AddComponent<Animator>();
			var recorder = go.AddComponent<PhotonVoiceRecorder>();
			new GameObject("Highlighter").transform.SetParent(go.transform, false);
			var camera = new GameObject("Third Person Camera");
			camera.transform.SetParent(go.transform, false);
			third = camera.AddComponent<Camera>();
			go.AddComponent<Pickup>().thirdPersonCamera = third;
			go.AddComponent<ThirdPersonController>().myTransmitter = recorder;
			return go;
		}

		FirstScene InRoom()
		{
			FirstScene s = OnCard(out me, out lab);
			JoinRoom();
			return s;
		}

		/// <summary>
		/// Passes the other object's Collider; GetComponent gives null when the object has none.
		/// </summary>
		static void Touch(Pickup pickup, Component other) { typeof(Pickup).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pickup, new object[] { other.GetComponent<Collider>() }); }

		CubePictureSettings Picture()
		{
			var file = new FileRow { ID = Db.NextID(), RoomID = lab.ID, Filename = "p.jpg" };
			Db.Files.Add(file);
			// The file row's ID becomes the picture's fileID, which ties the pose saved on drop to
			// this row.
			var picture = ContentTests.Content<CubePictureSettings>(1, 40, c => { c.fileID = file.ID; c.mySourceFile = "p.jpg"; });
			picture.gameObject.AddComponent<BoxCollider>();
			// The name matches the one Unity gives an instantiated copy of a CubePicture prefab.
			picture.gameObject.name = "CubePicture(Clone)";
			picture.transform.position = new Vector3(3, 2, 1);
			return picture;
		}

		[Fact]
		public void AContentObjectIsPickedUpScaledAndDroppedWithItsPoseSaved()
		{
			InRoom();
			Pickup pickup = Avatar().GetComponent<Pickup>();
			CubePictureSettings picture = Picture();
			pickup.PickupChange();
			Touch(pickup, picture);
			Assert.True(pickup.objectInHand && picture.pickedUp);
			Assert.Equal(me.id, picture.holderID);
			// Holding an object moves the third-person camera to (0, 9, -10) and makes the
			// avatar's rigidbody kinematic.
			Assert.Equal(new Vector3(0, 9, -10).ToString(), third.transform.localPosition.ToString());
			Assert.True(pickup.GetComponent<Rigidbody>().isKinematic);
			// Holding G for one step grows the held object, which is where the saved ScaleX of
			// 1.05 below comes from.
			EngineLoop.Keys.Add(KeyCode.G);
			EngineLoop.Step();
			EngineLoop.Keys.Clear();
			// A locale with a decimal comma still sends the pose with points.
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try { pickup.DropIt(); }
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
			Until(() => Db.Files[0].FileInitialized == 1);
			// The saved strings use a decimal point even under de-DE: position 3 and scale 1.05.
			Assert.Equal("3", Db.Files[0].PositionX);
			Assert.Equal("1.05", Db.Files[0].ScaleX);
			Assert.Equal(1.05f, float.Parse(Db.Files[0].ScaleX), 3);
			Assert.False(picture.pickedUp || pickup.GetComponent<Rigidbody>().isKinematic);
		}

		[Fact]
		public void EscapeRestoresThePoseAndAttendeesCannotPickUp()
		{
			InRoom();
			Pickup pickup = Avatar().GetComponent<Pickup>();
			CubePictureSettings picture = Picture();
			pickup.wantPickup = true;
			Touch(pickup, picture);
			// The avatar moves away while holding the picture, and Escape must put the picture
			// back at (3, 2, 1).
			pickup.transform.position = new Vector3(10, 0, 0);
			EngineLoop.Keys.Add(KeyCode.Escape);
			EngineLoop.Step();
			EngineLoop.Keys.Clear();
			Assert.Equal(new Vector3(3, 2, 1).ToString(), picture.transform.position.ToString());
			Assert.False(pickup.objectInHand || picture.pickedUp);
			// When an Attendee touches the picture, the hand stays empty even though pickup is
			// wanted.
			PlayerPrefs.SetString("roomPermission", "Attendee");
			pickup.wantPickup = true;
			Touch(pickup, picture);
			Assert.False(pickup.objectInHand);
		}

		[Fact]
		public void APanelPickedUpElsewhereFollowsItsHolderOnceTheHolderIsInTheRoom()
		{
			InRoom();
			var owner = ContentTests.Content<PDFStartScript>(1, 35, null, "RearQuadPDF");
			var seen = ContentTests.Content<PDFStartScript>(2, 35, null, "RearQuadPDF");
			// The owner's copy says it is held by player 99, who has no avatar in the room yet.
			owner.pickedUp = true;
			owner.holderID = 99;
			Settle(3);
			Assert.Empty(EngineLoop.Errors);
			// Without the holder present, the seen copy stays unparented and nothing is logged as
			// an error.
			Assert.Null(seen.transform.parent);
			var holder = new GameObject("Holder") { tag = "Player" };
			holder.SetActive(false);
			holder.AddComponent<PhotonView>().ownerId = 99;
			// The holder is tagged Player, and its view owner and SyncText ID are both 99,
			// matching holderID.
			holder.AddComponent<SyncText>().myID = 99;
			holder.SetActive(true);
			EngineLoop.Step();
			// The seen copy hangs from a carrier object that is a child of the holder.
			Assert.Same(holder.transform, seen.transform.parent.parent);
			Transform carrier = seen.transform.parent;
			owner.pickedUp = false;
			Settle(3);
			Assert.Null(seen.transform.parent);
			// Once the panel is dropped, the copy is unparented and the carrier is destroyed.
			Assert.True(carrier == null);
		}

		[Fact]
		public void InAHostedRoomMyAvatarTalksAndTheHandButtonPicksUpAndDrops()
		{
			FirstScene s = OnCard(out me, out lab);
			Click(s.Card, "startHostingPrivateButton");
			Until(() => EngineLoop.ActiveScene == "Studio" && PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			// The base room's scene: the spawner with its avatar prefab, which carries a talk label and bubble, and the hand button.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			// Body(0) builds the prefab avatar, which stays asleep under the inactive Prefabs
			// parent. This call also adds another VR viewer and POV switch.
			GameObject prefab = Body(0);
			prefab.transform.SetParent(prefabs.transform);
			prefab.AddComponent<Canvas>();
			var labels = new SceneBuilder("Labels");
			foreach (MonoBehaviour voice in new MonoBehaviour[] { labels.AddTo<SpeechBubble>(prefab), labels.AddTo<Highlighter>(prefab) })
			{
				// SetField fills the private thisView and recorder fields of the bubble and the
				// highlighter from the prefab's own components.
				EngineLoop.SetField(voice, "thisView", prefab.GetComponent<PhotonView>());
				EngineLoop.SetField(voice, "recorder", prefab.GetComponent<PhotonVoiceRecorder>());
			}
			labels.Wire();
			prefab.SetActive(true);
			var spawner = new GameObject("Spawner").AddComponent<CharacterInstantiation>();
			spawner.prefab = prefab;
			var hand = ContentTests.Content<TurnOnPickup>(1, 41, h => h.myInstantiator = spawner);
			// The spawner's instance o is the avatar the rest of the test drives.
			Until(() => spawner.o != null);
			ThirdPersonController avatar = spawner.o.GetComponent<ThirdPersonController>();
			// Holding LeftShift over two steps makes the avatar talk, which shows its speech
			// bubble.
			EngineLoop.Keys.Add(KeyCode.LeftShift);
			EngineLoop.Step();
			EngineLoop.Step();
			EngineLoop.Keys.Clear();
			Assert.True(avatar.GetComponent<SpeechBubble>().speechBubble.activeSelf);
			// The first press asks for pickup: the hand turns red and the want-pickup text shows.
			hand.SwitchPickup();
			Assert.Equal(Color.red, hand.handImage.color);
			Assert.True(hand.textWantPickUp.activeSelf);
			Touch(avatar.GetComponent<Pickup>(), Picture());
			EngineLoop.Step();
			Assert.True(hand.cancelButton.gameObject.activeSelf && hand.textPickedUp.activeSelf);
			// The second press drops the held picture and turns the hand white again.
			hand.SwitchPickup();
			Assert.False(avatar.GetComponent<Pickup>().objectInHand);
			Assert.Equal(Color.white, hand.handImage.color);
		}

		[Fact]
		public void WalkingIntoASphereStepsInsideAndSwitchesToFirstPerson()
		{
			InRoom();
			Pickup pickup = Avatar().GetComponent<Pickup>();
			Camera changed = null;
			ChangePOV.OnCameraChanged listener = c => changed = c;
			pov.firstPersonCamera = new GameObject("First").AddComponent<Camera>();
			// The listener is subscribed only around Touch, so this static event holds no listener
			// after the test.
			ChangePOV.CameraChanged += listener;
			var sphere = new GameObject("Sphere360");
			sphere.AddComponent<SphereCollider>();
			sphere.transform.position = new Vector3(0, 5, 0);
			Touch(pickup, sphere.transform);
			ChangePOV.CameraChanged -= listener;
			// With the sphere at (0, 5, 0), stepping inside puts the avatar at (0, 3.25, 0).
			Assert.Equal(new Vector3(0, 3.25f, 0).ToString(), pickup.transform.position.ToString());
			Assert.True(pickup.sphereEntered);
			Assert.Same(pov.firstPersonCamera, changed);
			EngineLoop.Step();
			// sphereEntered is cleared again on the next step.
			Assert.False(pickup.sphereEntered);
		}

		[Fact]
		public void ResettingPositionsClearsThePlacedFlags()
		{
			InRoom();
			// A row already placed, with FileInitialized 1, which the reset must clear to 0.
			Db.Files.Add(new FileRow { ID = Db.NextID(), RoomID = lab.ID, FileInitialized = 1 });
			var hand = ContentTests.Content<TurnOnPickup>(1, 42);
			hand.ResetPositionFunction();
			Until(() => Db.Files[0].FileInitialized == 0);
		}

		[Fact]
		public void AScreenshotBecomesTheRoomThumbnail()
		{
			InRoom();
			ThirdPersonController avatar = Avatar();
			new GameObject("Options").AddComponent<DropDownOptions>();
			avatar.TakeScreen();
			// The capture is stored in the room's Photos/Thumbnails folder, and thumb1 gets its
			// name, which starts with capture.
			Until(() => lab.thumb1.StartsWith("capture"));
			Assert.True(File.Exists(Path.Combine(Files, "rooms", lab.ID.ToString(), "Photos", "Thumbnails", lab.thumb1)));
			Assert.True(Object.FindObjectOfType<DropDownOptions>() != null);
		}

		[Fact]
		public void OnlyOwnersAndEditorsSeeThePickupMenuAndCanScreenshot()
		{
			InRoom();
			PlayerPrefs.SetString("roomPermission", "Attendee");
			var menu = ContentTests.Content<TurnOnPickupAndScreenshot>(1, 43);
			// With roomPermission set to Attendee, the submenu stays hidden and TakeScreen leaves
			// thumb1 empty.
			Assert.False(menu.submenu.activeSelf);
			Avatar().TakeScreen();
			Settle();
			Assert.Equal("", lab.thumb1);
		}

		[Fact]
		public void MyNameTagShowsMyNickname()
		{
			InRoom();
			var go = new GameObject("Avatar") { tag = "Player" };
			go.SetActive(false);
			go.AddComponent<PhotonView>().ownerId = 1;
			SyncText sync = go.AddComponent<SyncText>();
			sync.nameTag = go.AddComponent<Text>();
			go.SetActive(true);
			EngineLoop.Step();
			Assert.Equal("Ann", sync.nameTag.text);
			// Waking renames the avatar to Avatar-ID plus the account ID and sets the Photon
			// player name to that ID.
			Assert.Equal("Avatar-ID" + me.id, go.name);
			Assert.Equal(me.id.ToString(), PhotonNetwork.playerName);
		}

		[Fact]
		public void FindingPlayersNeedsSomeoneElseAndGoingToAFriendFacesThem()
		{
			FirstScene s = InRoom();
			var panel = ContentTests.Content<ShowFindPlayersPanel>(1, 44);
			panel.messageWindow = s.Box;
			panel.findPlayersPanel.SetActive(false);
			panel.ShowPanel();
			// Alone in the room, the panel puts the noPlayersInRoom text in the message box and
			// stays closed.
			Assert.Equal(s.Login.settings.noPlayersInRoom.text, Part<Text>(s.Box, "message").text);
			Assert.False(panel.findPlayersPanel.activeSelf);
			ThirdPersonController friend = Avatar(2);
			friend.transform.position = new Vector3(5, 0, 5);
			panel.ShowPanel();
			Assert.True(panel.findPlayersPanel.activeSelf);
			Assert.Equal("Lab", panel.instructions.text);
			ThirdPersonController mine = Avatar();
			var go = new GameObject("Go").AddComponent<MoveToFriend>();
			go.theTwo = new GameObject("Pair").AddComponent<myPlayerObject>();
			EngineLoop.Step();
			go.move();
			// mine lands at (6, 1, 6), one unit past the friend at (5, 0, 5) on both x and z.
			// Looking from there to the friend, x and z each change by -1, and atan2(-1, -1) is
			// -135 degrees, which is the asserted 225.
			Assert.Equal(new Vector3(6, 1, 6).ToString(), mine.transform.position.ToString());
			Assert.Equal(225f, mine.transform.eulerAngles.y, 1);
		}

		[Fact]
		public void AnAvatarWhoseOwnerLeftIsRemoved()
		{
			InRoom();
			ThirdPersonController avatar = Avatar(2);
			// After the view's owner is set to 0, one step later the avatar has been destroyed.
			avatar.GetComponent<PhotonView>().ownerId = 0;
			EngineLoop.Step();
			Assert.True(avatar == null);
		}
	}
}
