/*
 * Checks the room list screen: what each room button shows, how public rooms and shared
 * memberships merge, search, preview thumbnails, and what selecting a room records. It also covers
 * coming back to the list from a hosted room, and the legacy join buttons. Tests log in through
 * World.LoggedIn, add rooms to the backend, refresh, and find buttons by tag and room-name text.
 * Assertions read the PlayerPrefs keys that a selection writes for later scenes.
 */
using System.IO;
using System.Linq;
using Backend;
using Host;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class RoomListTests
	{
		/// <summary>
		/// Single throws on zero or several matches, so it also asserts that each listed room name
		/// appears once.
		/// </summary>
		static GameObject Button(string room) { return GameObject.FindGameObjectsWithTag("Temporary Button").Single(b => b.transform.FindDeepChild("Room Name Text").GetComponent<Text>().text == room); }
		/// <summary>
		/// Reads activeSelf, the icon's own flag, not whether its parents are shown.
		/// </summary>
		static bool Icon(string room, string icon) { return Button(room).transform.FindDeepChild(icon).gameObject.activeSelf; }

		[Fact]
		public void TheListShowsMyRoomsWithHostAndDescription()
		{
			Account me;
			FirstScene s = LoggedIn(db => { }, out me);
			// The room is added after login, so the list needs refreshRooms to pick it up.
			Room r = Room(me, "Lab");
			r.Keywords = "weekly sync";
			s.ChooseRoom.refreshRooms();
			Until(() => SceneBuilder.Rooms().Contains("Lab"));
			// The host line prefixes the owner's nickname with "Hosted by". The room's Keywords
			// appear as its description.
			Assert.Equal("Hosted by Ann", Button("Lab").transform.FindDeepChild("Host Text").GetComponent<Text>().text);
			Assert.Equal("weekly sync", Button("Lab").transform.FindDeepChild("Description Text").GetComponent<Text>().text);
			Assert.True(Icon("Lab", "Private Icon") && !Icon("Lab", "Public Icon"));
			// Listing rooms must not connect to the network and leaves the joining flag at
			// "false".
			Assert.False(PhotonNetwork.connected);
			Assert.Equal("false", PlayerPrefs.GetString("joining"));
		}

		[Fact]
		public void NoRoomsShowsTheNoResultsObject()
		{
			Account me;
			FirstScene s = LoggedIn(db => { }, out me);
			Assert.True(s.ChooseRoom.noResults.activeSelf);
			Assert.Empty(SceneBuilder.Rooms());
			// A room list the server fails on shows the same, and lets go of the wait window.
			Db.Permissions.Add(null);
			s.ChooseRoom.refreshRooms();
			Settle();
			// After the failed refresh, the list stays shown, the wait window is released and "no
			// results" remains active.
			Assert.True(Shown(s.ChooseRoom) && !Shown(s.Wait) && s.ChooseRoom.noResults.activeSelf);
		}

		[Fact]
		public void PublicRoomsJoinTheListAndRowsOfOneRoomMerge()
		{
			Account me, bob = null;
			FirstScene s = LoggedIn(db => { }, out me);
			bob = User("bob@x.org", "Bob");
			// Hall is public with this account as Editor, Plaza is public only, and Den is private
			// to its owner. That is why two rooms are expected.
			Room(bob, "Hall", isPublic: true, level: "Editor", member: me);
			Room(bob, "Plaza", isPublic: true);
			Room(bob, "Den");
			Part<Toggle>(s.ChooseRoom, "includePublicHosts").isOn = true;
			s.ChooseRoom.refreshRooms();
			Until(() => SceneBuilder.Rooms().Count == 2);
			// A room that is both public and shared shows both icons.
			Assert.True(Icon("Hall", "Public Icon") && Icon("Hall", "Private Icon"));
			Assert.True(Icon("Plaza", "Public Icon") && !Icon("Plaza", "Private Icon"));
			Button("Hall").GetComponent<Button>().onClick.Invoke();
			Assert.Equal("Editor", PlayerPrefs.GetString("roomPermission"));
			// Hall, shown with both icons, is stored as 3.
			Assert.Equal(3, PlayerPrefs.GetInt("publicPrivate"));
		}

		[Fact]
		public void SearchFiltersOnlyAfterTheTextChanged()
		{
			Account me;
			FirstScene s = LoggedIn(db => { Room(Db.Accounts[0], "Lab"); Room(Db.Accounts[0], "Kitchen"); }, out me);
			Until(() => SceneBuilder.Rooms().Count == 2);
			// Setting the text alone is not enough: Search ignores it until SetSearch records the
			// change. Then "kit" matches "Kitchen" regardless of case.
			Type(s.ChooseRoom, "searchText", "kit");
			s.ChooseRoom.Search();
			Settle();
			Assert.Equal(2, SceneBuilder.Rooms().Count);
			s.ChooseRoom.SetSearch();
			s.ChooseRoom.Search();
			Until(() => SceneBuilder.Rooms().SequenceEqual(new[] { "Kitchen" }));
		}

		[Fact]
		public void ThumbnailsComeFromTheFileServerAndMayNotLeaveTheirFolder()
		{
			Account me;
			Room lab = null, den = null;
			FirstScene s = LoggedIn(db => { lab = Room(Db.Accounts[0], "Lab"); den = Room(Db.Accounts[0], "Den"); }, out me);
			string thumbs = Path.Combine(Files, "rooms", lab.ID.ToString(), "Photos", "Thumbnails");
			Directory.CreateDirectory(thumbs);
			// Lab's thumbnail lies inside its own Thumbnails folder. Den's "../../" name tries to
			// reach the same file from outside and must get no sprite.
			File.WriteAllBytes(Path.Combine(thumbs, "t.png"), new Texture2D(4, 4).EncodeToPNG());
			lab.thumb1 = "t.png";
			den.thumb1 = "../../t.png";
			s.ChooseRoom.refreshRooms();
			Until(() => Shown(s.ChooseRoom));
			Assert.NotNull(Button("Lab").transform.FindDeepChild("Room Preview Image").GetComponent<Image>().sprite);
			// The downloaded preview is also cached under the room's local props folder.
			Assert.True(File.Exists(LoginSystem.Settings.propsLocal + lab.ID + "/Photos/Thumbnails/t.png"));
			Assert.Null(Button("Den").transform.FindDeepChild("Room Preview Image").GetComponent<Image>().sprite);
		}

		[Fact]
		public void SelectingARoomOpensItsCard()
		{
			Account me;
			Room lab = null;
			FirstScene s = LoggedIn(db => { lab = Room(Db.Accounts[0], "Lab"); lab.BaseRoom = "Ocean"; }, out me);
			Until(() => SceneBuilder.Rooms().Count == 1);
			Button("Lab").GetComponent<Button>().onClick.Invoke();
			// The key is owner ID, room ID and room name joined by dots. For example, account 5
			// and room 6 give "5.6.Lab".
			Assert.Equal(me.id + "." + lab.ID + ".Lab", PlayerPrefs.GetString("roomIDToJoin"));
			Assert.Equal("Owner", PlayerPrefs.GetString("roomPermission"));
			Assert.Equal("Ocean", PlayerPrefs.GetString("baseRoom"));
			Assert.True(Shown(s.Card) && !Shown(s.ChooseRoom));
			Assert.Equal("Lab", Part<Text>(s.Card, "roomNameText").text);
			Assert.True(Part<Button>(s.Card, "editRoomButton").gameObject.activeSelf);
		}

		[Fact]
		public void ReturningFromAHostedRoomShowsTheListAgainAndItsCardsStillOpen()
		{
			Account me;
			FirstScene s = LoggedIn(db => Room(Db.Accounts[0], "Lab"), out me);
			// Waits for the card to report its 360 downloads finished, then settles, so each
			// opening completes before the next step.
			void OpenCard()
			{
				Until(() => SceneBuilder.Rooms().Contains("Lab"));
				Button("Lab").GetComponent<Button>().onClick.Invoke();
				Until(() => PlayerPrefs.GetString("Photos360") == "Finished Downloading");
				Settle();
			}
			OpenCard();
			s.ChooseRoom.Show();
			Button("Lab").GetComponent<Button>().onClick.Invoke();
			Click(s.Card, "startHostingPrivateButton");
			// Twenty frames let the scene change start before polling for the joined state.
			for (int i = 0; i < 20; i++) EngineLoop.Step();
			Until(() => EngineLoop.ActiveScene == "Studio" && PhotonNetwork.connectionStateDetailed == ClientState.Joined);
			Settle();
			// Loading Menu and adding SetupMainMenu brings the app back from the hosted room,
			// which must redisplay the list and clear the wait window and joining flag.
			EngineLoop.LoadScene("Menu");
			new GameObject("Setup").AddComponent<SetupMainMenu>();
			Until(() => Shown(s.ChooseRoom) && SceneBuilder.Rooms().Contains("Lab"));
			Settle();
			Assert.False(Shown(s.Wait));
			Assert.Equal("false", PlayerPrefs.GetString("joining"));
			OpenCard();
			Assert.True(Shown(s.Card));
			// After the second opening, the add-file button still sits directly under the card's
			// ParentPanel.
			Assert.Same(s.Card.ParentPanel, s.Card.addFileButton.transform.parent);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void TheLegacyJoinButtonsStoreTheirRoomKeys()
		{
			Account me;
			FirstScene s = LoggedIn(db => { }, out me);
			var join = new GameObject("Join").AddComponent<LambdaButtonsJoin>();
			var room = new RoomsClass { ID = 34, RoomName = "Lab", HostID = 12 };
			// Host 12 and room 34 with the flag true store "12.34.1-Lab". The contacts button
			// below stores "12.34-Lab".
			join.ButtonClicked(34, "Lab", 12, true, room);
			Assert.Equal("12.34.1-Lab", PlayerPrefs.GetString("roomIDToJoin"));
			new GameObject("Contacts").AddComponent<LambdaButtonsContacts>().ButtonClicked(34, 12, "Lab");
			Assert.Equal("12.34-Lab", PlayerPrefs.GetString("roomIDToJoin"));
		}
	}
}
