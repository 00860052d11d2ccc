/*
 * Tests hosting and joining a Photon room from the room card, and the connection-lost dialogs, by
 * driving the PhotonNetwork state the tests set, such as OpenRooms and CloudUnreachable. Room
 * names put a prefix in front of Key: 0. from the private button and 1. from the public one. The
 * tests then check which names are open, which scene loaded, the PlayerPrefs flags and the visit
 * rows in Db.Activities. Rival forces the retry path by taking the room name after a failed join.
 */
using System.Linq;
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
	/// <summary>Another player who creates the room just after this client failed to join it.</summary>
	public class Rival : MonoBehaviour
	{
		void OnPhotonJoinRoomFailed(object[] cause)
		{
			// Opens the room the client tried to join only while no room is open yet, so the name
			// is already taken when the client goes on to create it.
			if (PhotonNetwork.OpenRooms.Count == 0) PhotonNetwork.OpenRooms.Add(PlayerPrefs.GetString("roomIDToJoin"));
		}
	}

	public class HostingTests
	{
		Account me;
		Room lab;
		UIConnectionLostInRoom lostIn;
		UIConnectionLostOutOfRoom lostOut;

		/// <summary>
		/// Builds the usual card scene plus both connection-lost dialogs, and keeps the dialogs in
		/// fields for the tests.
		/// </summary>
		FirstScene OnCard()
		{
			return World.OnCard(out me, out lab, more: b =>
			{
				lostIn = b.Add<UIConnectionLostInRoom>("ConnectionLostInRoom");
				lostOut = b.Add<UIConnectionLostOutOfRoom>("ConnectionLostOutOfRoom");
			});
		}

		/// <summary>
		/// For example, account 1 and room 7 give 1.7.Lab, which is hosted privately as 0.1.7.Lab.
		/// </summary>
		string Key { get { return me.id + "." + lab.ID + ".Lab"; } }

		[Fact]
		public void HostingCreatesThePhotonRoomAndLoadsTheBaseRoom()
		{
			FirstScene s = OnCard();
			Click(s.Card, "startHostingPrivateButton");
			Until(() => EngineLoop.ActiveScene == "Studio" && PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			Assert.Contains("0." + Key, PhotonNetwork.OpenRooms);
			// Hosting leaves joining set to true and resets the Photos pref to Not Started.
			Assert.Equal("true", PlayerPrefs.GetString("joining"));
			Assert.Equal("Not Started", PlayerPrefs.GetString("Photos"));
			// Exactly one visit row is recorded, and myJoinRow points at its ID.
			Until(() => Db.Activities.Count == 1 && PlayerPrefs.GetInt("myJoinRow") == Db.Activities[0].ID);
			Assert.Equal(new object[] { me.id, lab.ID, "0." + Key, "Ann" }, new object[] { Db.Activities[0].AttendeeID, Db.Activities[0].RoomID, Db.Activities[0].RoomFullID, Db.Activities[0].NickNameThen });
		}

		[Fact]
		public void JoiningAnOpenRoomEntersItWithoutLoadingAScene()
		{
			FirstScene s = OnCard();
			PhotonNetwork.OpenRooms.Add("1." + Key);
			Click(s.Card, "startHostingPublicButton");
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			// An open room is joined in place: no scene is loaded, so ActiveScene stays empty.
			Assert.Equal("", EngineLoop.ActiveScene);
			Assert.Equal("1." + Key, PlayerPrefs.GetString("roomIDToJoin"));
		}

		[Fact]
		public void ARoomTakenWhileCreatingIsRetriedWithOneAppended()
		{
			FirstScene s = OnCard();
			new GameObject("Rival").AddComponent<Rival>();
			Click(s.Card, "startHostingPrivateButton");
			Until(() => EngineLoop.ActiveScene == "Studio");
			// Once Rival has taken the name, the room is created as Key with 1 appended, for
			// example 0.1.7.Lab1.
			Assert.Contains("0." + Key + "1", PhotonNetwork.OpenRooms);
		}

		[Fact]
		public void AFailedConnectReopensTheRoomCardOnTheNextTry()
		{
			FirstScene s = OnCard();
			PhotonNetwork.CloudUnreachable = true;
			LaunchLobby launch = s.Card.launch;
			launch.Launcher();
			Settle(20);
			Assert.False(PhotonNetwork.connected);
			s.Card.Close();
			int visits = Db.Activities.Count;
			launch.Launcher();
			// With the cloud still unreachable, the second launch fails at once and shows the card
			// again.
			Assert.True(Shown(s.Card));
			// The try that fails at once records no visit.
			Settle();
			Assert.Equal(visits, Db.Activities.Count);
			// Back online, the press that starts the connection may still come back to the card.
			// Once one has come up and dropped again, one press hosts the card's own room.
			PhotonNetwork.CloudUnreachable = false;
			Click(s.Card, "startHostingPrivateButton");
			// Connecting and then dropping sets up the retry case that one press must handle.
			Until(() => PhotonNetwork.connectedAndReady);
			PhotonNetwork.Disconnect();
			Click(s.Card, "startHostingPrivateButton");
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			Assert.Contains("0." + Key, PhotonNetwork.OpenRooms);
		}

		[Fact]
		public void LosingTheRoomReconnectsAndRejoinsSilently()
		{
			FirstScene s = OnCard();
			Click(s.Card, "startHostingPrivateButton");
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			lostIn.Show();
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			// The in-room dialog reconnects and rejoins by itself, sets disconnect to true and
			// stays hidden.
			Assert.Equal("true", PlayerPrefs.GetString("disconnect"));
			Assert.False(Shown(lostIn));
		}

		[Fact]
		public void TheInRoomDialogShowsOnlyAfterFiveTries()
		{
			FirstScene s = OnCard();
			PhotonNetwork.CloudUnreachable = true;
			// Against the unreachable cloud, each of the first four shows is a silent retry; the
			// fifth shows the dialog.
			for (int i = 1; i < 5; i++) { lostIn.Show(); Settle(5); Assert.False(Shown(lostIn)); }
			lostIn.Show();
			Assert.True(Shown(lostIn));
			PhotonNetwork.CloudUnreachable = false;
			PlayerPrefs.SetString("roomIDToJoin", "0." + Key);
			// The reconnect button rejoins the room named in roomIDToJoin.
			Click(lostIn, "reconnectButton");
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined && !Shown(lostIn));
		}

		[Fact]
		public void OutOfARoomTheDialogWaitsFiveTriesThenReconnectsAndRejoins()
		{
			FirstScene s = OnCard();
			PhotonNetwork.CloudUnreachable = true;
			for (int i = 1; i < 5; i++) { lostOut.Show(); Settle(5); Assert.False(Shown(lostOut)); }
			lostOut.Show();
			Assert.True(Shown(lostOut));
			lostOut.OnShow();
			PhotonNetwork.CloudUnreachable = false;
			// After OnShow, the room last tried is opened and joining is set, so the next Show
			// reconnects and rejoins.
			PhotonNetwork.OpenRooms.Add(PlayerPrefs.GetString("roomIDToJoin"));
			PlayerPrefs.SetString("joining", "true");
			lostOut.Show();
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			Assert.False(Shown(lostOut));
		}

		[Fact]
		public void RefreshSavesThePoseAndDropsTheRoomsContent()
		{
			FirstScene s = OnCard();
			Click(s.Card, "startHostingPrivateButton");
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			var avatar = new GameObject("Avatar");
			avatar.AddComponent<PhotonView>().ownerId = 2;
			avatar.AddComponent<ThirdPersonController>();
			RefreshRoom refresh = avatar.AddComponent<RefreshRoom>();
			avatar.transform.position = new Vector3(1, 2, 3);
			avatar.transform.eulerAngles = new Vector3(0, 90, 0);
			var picture = new GameObject("Picture").AddComponent<CubePictureSettings>();
			Settle(5);
			refresh.Refresh();
			Assert.False(PhotonNetwork.connected);
			Assert.Equal("true", PlayerPrefs.GetString("disconnect"));
			// Refresh stores the avatar's position and Y rotation in prefs, disconnects, and sets
			// disconnect to true.
			Assert.Equal(new[] { 1f, 2f, 3f }, new[] { PlayerPrefs.GetFloat("PositionX"), PlayerPrefs.GetFloat("PositionY"), PlayerPrefs.GetFloat("PositionZ") });
			Assert.Equal(90f, PlayerPrefs.GetFloat("RotationY"), 3);
			EngineLoop.Step();
			// One step later, the picture placed in the room has been destroyed.
			Assert.True(picture == null);
		}
	}
}
