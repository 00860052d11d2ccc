/*
 * Tests the blocking lists, reporting and in-room blocking against the Db tables. OnBlocking
 * builds the scene with one panel prefab shared by three lists (people met, visitors to my rooms
 * and anyone found by nickname) and a report window. It then seeds three accounts, two rooms,
 * visits and one relationship, and stores Ann's login so the scene signs her in before any test
 * acts. Tests open a list, call Settle, and read the spawned panels' texts and icon colours. The
 * avatar tests clone a hidden avatar prefab and wait with Until for block state to reach the
 * avatars.
 */
using System;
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
	public class BlockTests
	{
		Account me, bob, carl;
		Room lab;
		UIBockGuests met;
		UIBlockGuestsVisited visitors;
		UIBlockAnyGuests anyone;
		UIReport report;

		FirstScene OnBlocking()
		{
			GameObject panel = null;
			FirstScene s = Start(b =>
			{
				// The prefab gets one child per named part, and BlockPanelData's name label points
				// at the PlayerNameText child.
				panel = b.Prefab("Block Panel", "PlayerNameText", "LastRoomName", "InRoomPrivelageButton", "Player1PermissionButton", "Player2PermissionButton");
				panel.AddComponent<BlockPanelData>().nameOfPlayerInRelationship = panel.transform.Find("PlayerNameText").GetComponent<Text>();
				met = b.Add<UIBockGuests>("BlockMet");
				visitors = b.Add<UIBlockGuestsVisited>("BlockVisitors");
				anyone = b.Add<UIBlockAnyGuests>("BlockAnyone");
				report = b.Add<UIReport>("Report");
			});
			// All three lists clone the same prefab, so Made can count their panels together.
			met.myLambdaBlockGuests.panelPrefab = visitors.myLambdaBlockGuests.panelPrefab = anyone.myLambdaBlockGuests.panelPrefab = panel;
			// Two offense options: index 1 gives "Harassment" for the first report, and the second
			// report is expected to come back to index 0, "Spam".
			report.offenseType.options = new System.Collections.Generic.List<Dropdown.OptionData> { new Dropdown.OptionData("Spam"), new Dropdown.OptionData("Harassment") };
			me = User("ann@x.org");
			bob = User("bob@x.org", "Bob");
			carl = User("carl@x.org", "Carl");
			Room other = Room(bob, "Hall");
			lab = Room(me, "Lab");
			// Carl's visit ten days ago is left out of the default list of people met and appears
			// only once daysBack is changed.
			Visit(me, other, 0);
			Visit(bob, other, 0);
			Visit(carl, other, 10);
			Visit(bob, lab, 0);
			// Bob is already blocked from Ann's hosted rooms while BlockOnGreet is unset. The
			// first test reads this back as a green greet icon and a red Player1PermissionButton
			// icon.
			Db.Relationships.Add(new Relationship { ID = Db.NextID(), Player1 = me.id, Player2 = bob.id, BlockFromHostedRooms = 2 });
			// Stored credentials let the scene sign Ann in without typing. Until then waits for
			// the room list that follows the login.
			PlayerPrefs.SetString("accountKey", me.user);
			PlayerPrefs.SetString("password", "pw");
			Until(() => Shown(s.ChooseRoom));
			Settle();
			return s;
		}

		void Visit(Account who, Room room, int daysAgo)
		{
			// Entry and exit share one time, daysAgo days before now. The nickname and room name
			// are copied as they were at the visit; later tests rewrite these copies to check that
			// the lists show them.
			Db.Activities.Add(new Activity { ID = Db.NextID(), AttendeeID = who.id, RoomID = room.ID, HostID = room.HostID, NickNameThen = who.nickname, RoomNameThen = room.RoomName, TimeEntered = DateTime.Now.AddDays(-daysAgo), TimeExit = DateTime.Now.AddDays(-daysAgo) });
		}

		static BlockPanelData[] Panels(GameObject list) { return list.GetComponentsInChildren<BlockPanelData>(); }
		/// <summary>
		/// Counts every clone of the panel prefab in the scene. When this matches the number of
		/// panels listed, the panels from earlier refreshes are gone.
		/// </summary>
		static int Made() { return UnityEngine.Object.FindObjectsOfType<BlockPanelData>().Count(p => p.name == "Block Panel(Clone)"); }
		static string Text(BlockPanelData panel, string part) { return panel.transform.Find(part).GetComponent<Text>().text; }
		/// <summary>
		/// The first Image under a button serves as that button's block-state icon.
		/// </summary>
		static Color Icon(BlockPanelData panel, string button) { return panel.transform.Find(button).GetComponentInChildren<Image>().color; }

		[Fact]
		public void PeopleIMetAreListedWithTheirFlagsAndABlockIsSaved()
		{
			OnBlocking();
			met.Show();
			Settle();
			BlockPanelData panel = Panels(met.myLambdaBlockGuests.scrollSubPanel).Single();
			Assert.Equal(new[] { "Bob", "Last Visit In: Hall" }, new[] { Text(panel, "PlayerNameText"), Text(panel, "LastRoomName") });
			Assert.Equal(Color.green, Icon(panel, "InRoomPrivelageButton"));
			Assert.Equal(Color.red, Icon(panel, "Player1PermissionButton"));
			Assert.Single(panel.thisPanelActivity);
			// Clicking the greet button saves a greet block for Bob: BlockOnGreet becomes 2 and
			// the icon turns red.
			panel.transform.Find("InRoomPrivelageButton").GetComponent<Button>().onClick.Invoke();
			Until(() => Db.Relationships.Single().BlockOnGreet == 2);
			Assert.Equal(Color.red, Icon(panel, "InRoomPrivelageButton"));
		}

		[Fact]
		public void TheDaysBackChoiceReachesOlderVisits()
		{
			OnBlocking();
			// The list is opened twice after the days choice, and the second refresh must still
			// hold one panel per person.
			met.myLambdaBlockGuests.daysBack.value = 2;
			met.Show();
			Settle();
			met.Show();
			Settle();
			Assert.Equal(new[] { "Bob", "Carl" }, Panels(met.myLambdaBlockGuests.scrollSubPanel).Select(p => Text(p, "PlayerNameText")).OrderBy(n => n));
			Assert.All(Panels(met.myLambdaBlockGuests.scrollSubPanel), p => Assert.Equal(Text(p, "PlayerNameText"), p.thisPanelActivity.Single().NickNameThen));
			BlockPanelData fresh = Panels(met.myLambdaBlockGuests.scrollSubPanel).Single(p => Text(p, "PlayerNameText") == "Carl");
			// Ann and Carl had no relationship row, so opening the list is expected to have
			// created one with all three block flags at 1.
			Assert.Equal(new[] { me.id, carl.id, 1, 1, 1 }, new[] { fresh.theRelationship.Player1, fresh.theRelationship.Player2, fresh.theRelationship.BlockOnGreet, fresh.theRelationship.BlockFromHostedRooms, fresh.theRelationship.BlockFromOwnedRooms });
			// Carl, once called Bob too, in a room whose name holds "false": still a panel each, and the old panels are gone.
			Activity carlsVisit = Db.Activities.Single(a => a.AttendeeID == carl.id);
			carlsVisit.NickNameThen = "Bob";
			carlsVisit.RoomNameThen = "false start";
			met.Show();
			Settle();
			Assert.Equal(new[] { "Bob", "Bob" }, Panels(met.myLambdaBlockGuests.scrollSubPanel).Select(p => Text(p, "PlayerNameText")));
			// Two clones in the whole scene means the panels from the two earlier refreshes were
			// destroyed.
			Assert.Equal(2, Made());
		}

		[Fact]
		public void MyVisitorsAreListedWithoutMe()
		{
			OnBlocking();
			visitors.Show();
			Settle();
			BlockPanelData panel = Panels(visitors.myLambdaBlockGuests.scrollSubPanel).Single();
			Assert.Equal("Bob", Text(panel, "PlayerNameText"));
			Assert.Equal("Last Visit In: Lab", Text(panel, "LastRoomName"));
			// A room name holding "false" is still listed, and the refreshed list leaves no old panel behind.
			Db.Activities.Single(a => a.AttendeeID == bob.id && a.RoomID == lab.ID).RoomNameThen = "false start";
			visitors.Show();
			Settle();
			Assert.Equal("Last Visit In: false start", Text(Panels(visitors.myLambdaBlockGuests.scrollSubPanel).Single(), "LastRoomName"));
			Assert.Equal(1, Made());
		}

		[Fact]
		public void AnyoneIsFoundByNicknameAndAnEmptySearchClears()
		{
			OnBlocking();
			// Of Ann, Bob and Carl, only Bob's nickname holds "o". An empty search then lists
			// nobody rather than everyone.
			anyone.myLambdaBlockGuests.searchString.text = "o";
			anyone.Show();
			Settle();
			Assert.Equal("Bob", Text(Panels(anyone.myLambdaBlockGuests.scrollSubPanel).Single(), "PlayerNameText"));
			anyone.myLambdaBlockGuests.searchString.text = "";
			anyone.Show();
			Settle();
			Assert.Empty(Panels(anyone.myLambdaBlockGuests.scrollSubPanel));
		}

		[Fact]
		public void AMemberIsReported()
		{
			OnBlocking();
			met.Show();
			Settle();
			// The report button is made by hand; SetRelationship takes the member to report from
			// the panel given as theData.
			var button = new GameObject("Report Button").AddComponent<ReportButton>();
			button.theData = Panels(met.myLambdaBlockGuests.scrollSubPanel).Single();
			button.reportWindow = report;
			button.SetRelationship();
			// Stale text is typed first, to show that opening the window clears the description.
			report.description.text = "old";
			report.Show();
			Assert.Equal("Member to report: Bob", report.offensiveMember.text);
			Assert.Equal("", report.description.text);
			report.description.text = "shouted";
			report.offenseType.value = 1;
			report.SubmitReport();
			Until(() => Db.Reports.Count == 1);
			// The last room is Hall, the room shown for Bob on the panel of people met.
			Assert.Equal(new[] { "Harassment", "shouted", "Hall" }, new[] { Db.Reports[0].Offense, Db.Reports[0].Description, Db.Reports[0].LastRoom });
			Assert.Equal(bob.id, Db.Reports[0].ReportedID);
			// Reopening is expected to reset the offense choice, since the second report comes out
			// as Spam without setting it.
			report.Show();
			report.description.text = "again";
			report.SubmitReport();
			Until(() => Db.Reports.Count == 2);
			Assert.Equal("Spam", Db.Reports[1].Offense);
		}
	
		GameObject avatar;

		/// <summary>An avatar as the room's network spawns it from its prefab: name tag canvas, voice, body and collider.</summary>
		SyncText Avatar(string name, int owner, int view)
		{
			// The prefab is built once per test instance and left inactive. Each clone gets its
			// name, owner and view ids before the test activates it.
			if (avatar == null) avatar = Prefab();
			GameObject go = UnityEngine.Object.Instantiate(avatar);
			go.name = name;
			go.GetComponent<PhotonView>().ownerId = owner;
			go.GetComponent<PhotonView>().viewID = view;
			return go.GetComponent<SyncText>();
		}

		static GameObject Prefab()
		{
			var go = new GameObject("Avatar") { tag = "Player" };
			go.SetActive(false);
			go.AddComponent<PhotonView>();
			go.AddComponent<AudioSource>();
			go.AddComponent<PhotonVoiceRecorder>();
			go.AddComponent<PhotonVoiceSpeaker>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<CapsuleCollider>();
			var tag = new GameObject("Name Tag");
			tag.transform.SetParent(go.transform, false);
			tag.AddComponent<Canvas>();
			SyncText sync = go.AddComponent<SyncText>();
			sync.nameTag = tag.AddComponent<Text>();
			sync.thisPlayer = go;
			return go;
		}

		[Fact]
		public void InARoomABlockedAvatarIsHiddenAndMuted()
		{
			OnBlocking();
			// Bob's relationship now blocks him on greeting. His avatar is told his account id,
			// and once both avatars are active Ann's avatar should collect his id and hide and
			// mute his avatar.
			Db.Relationships[0].BlockOnGreet = 2;
			SyncText other = Avatar("Bob", 2, 20);
			other.setID(bob.id);
			SyncText mine = Avatar("Ann", 1, 10);
			other.gameObject.SetActive(true);
			mine.gameObject.SetActive(true);
			// blockCode 1 marks the blocked avatar; everything on it that shows or sounds is then
			// expected to be off.
			Until(() => other.blockCode == 1);
			Assert.Equal("Ann", mine.nameTag.text);
			Assert.Equal(new[] { bob.id }, mine.blockedIDs);
			Assert.False(other.GetComponent<MeshRenderer>().enabled || other.GetComponent<CapsuleCollider>().enabled || other.GetComponent<AudioSource>().enabled);
			Assert.False(other.GetComponent<PhotonVoiceSpeaker>().enabled || other.GetComponentInChildren<Canvas>().enabled);
			Assert.True(mine.GetComponent<MeshRenderer>().enabled);
		}

		[Fact]
		public void BlockCountsAreSyncedAndAnUnblockShowsTheAvatarAgain()
		{
			OnBlocking();
			SyncText mine = Avatar("Ann", 1, 10);
			// Same view id as Ann's own avatar under another owner: a second copy that receives
			// her synced name and block list once JoinRoom runs.
			SyncText seen = Avatar("Ann as others see her", 3, 10);
			mine.gameObject.SetActive(true);
			seen.gameObject.SetActive(true);
			JoinRoom();
			Until(() => seen.myName == "Ann");
			Assert.Equal("Ann", seen.nameTag.text);
			mine.AddBlockedID(bob.id);
			Until(() => seen.numberBlocked == 1);
			Assert.Equal(new[] { bob.id }, seen.blockedIDs);
			// The seen copy is shut down first, so finding it shown again proves that the unblock
			// restored it.
			seen.ShutDownPlayer(seen.gameObject);
			mine.DeleteBlockedID(bob.id);
			Until(() => seen.numberBlocked == 0);
			Assert.Empty(seen.blockedIDs);
			Assert.Equal(0, seen.blockCode);
			Assert.True(seen.GetComponent<MeshRenderer>().enabled);
		}
	}
}
