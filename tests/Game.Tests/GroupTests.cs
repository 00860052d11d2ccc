/*
 * Exercises the first scene's group screens: the group list, the group editor, the add-member and
 * update-member dialogs, and the room's group picker. WithGroups seeds Db with two groups owned by
 * the signed-in user. Team holds Bob as Attendee and a nameless invited account as Editor, and
 * OnTeam opens the editor on Team. The screens hand the selection to one another through
 * PlayerPrefs keys such as currentGroupID, currentGroupName and returnWindowEditGroup. After each
 * press the tests read those keys and the Db rows back.
 */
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
	public class GroupTests
	{
		Account me, bob, ghost;
		Room lab;
		Group team, band;

		FirstScene WithGroups()
		{
			FirstScene s = OnCard(out me, out lab);
			bob = User("bob@x.org", "Bob");
			// An invited account with an empty nickname, which the editor is expected to leave out
			// of its member list.
			ghost = User("ghost@x.org", "", "invited", null);
			team = new Group { GroupID = Db.NextID(), GroupName = "Team", OwnerID = me.id };
			band = new Group { GroupID = Db.NextID(), GroupName = "Band", OwnerID = me.id };
			Db.Groups.AddRange(new[] { team, band });
			Db.GroupContacts.Add(new GroupContact { GroupContactID = Db.NextID(), GroupID = team.GroupID, MemberID = bob.id, Permission = "Attendee" });
			Db.GroupContacts.Add(new GroupContact { GroupContactID = Db.NextID(), GroupID = team.GroupID, MemberID = ghost.id, Permission = "Editor" });
			return s;
		}

		/// <summary>
		/// Returns every child of the panel in sibling order, one per listed row.
		/// </summary>
		static Transform[] Rows(RectTransform panel) { return Enumerable.Range(0, panel.childCount).Select(panel.GetChild).ToArray(); }
		static string Label(Transform row, string part) { return row.FindDeepChild(part).GetComponent<Text>().text; }

		/// <summary>The group editor open on Team, its members loaded.</summary>
		FirstScene OnTeam()
		{
			FirstScene s = WithGroups();
			// These prefs are set before Show so that the editor opens on Team.
			PlayerPrefs.SetInt("currentGroupID", team.GroupID);
			PlayerPrefs.SetString("currentGroupName", "Team");
			s.GroupEdit.Show();
			Settle();
			return s;
		}

		[Fact]
		public void MyGroupsAreListedAndOneIsPicked()
		{
			FirstScene s = WithGroups();
			s.Groups.Show();
			Until(() => s.Groups.mainPanel.childCount == 2);
			Assert.Equal(new[] { "Team", "Band" }, Rows(s.Groups.mainPanel).Select(r => Label(r, "GroupName")));
			Rows(s.Groups.mainPanel)[1].GetComponent<Button>().onClick.Invoke();
			// Clicking the second row, Band, stores its ID and marks the group list as the place
			// the editor returns to.
			Assert.Equal(band.GroupID, PlayerPrefs.GetInt("currentGroupID"));
			Assert.Equal("groups", PlayerPrefs.GetString("returnWindowEditGroup"));
		}

		[Fact]
		public void ANewGroupOpensInTheEditor()
		{
			FirstScene s = WithGroups();
			s.Groups.InsertGroup();
			Until(() => Shown(s.GroupEdit));
			Group made = Db.Groups.Single(g => g.GroupName == "New Group");
			Assert.Equal(made.GroupID, PlayerPrefs.GetInt("currentGroupID"));
			Assert.Equal("New Group", s.GroupEdit.groupNameInput.text);
		}

		[Fact]
		public void EditAndDeleteNeedAPickedGroup()
		{
			FirstScene s = WithGroups();
			s.Groups.Show();
			// No group has been picked yet, so edit and delete must change nothing: the editor
			// stays hidden and both groups remain.
			s.Groups.EditGroup();
			s.Groups.DeleteGroup();
			Settle();
			Assert.False(Shown(s.GroupEdit));
			Assert.Equal(2, Db.Groups.Count);
			s.Groups.SetGroup(new GroupClass { GroupID = band.GroupID, GroupName = "Band" });
			s.Groups.DeleteGroup();
			Until(() => Db.Groups.Count == 1);
			s.Groups.SetGroup(new GroupClass { GroupID = team.GroupID, GroupName = "Team" });
			s.Groups.EditGroup();
			Assert.True(Shown(s.GroupEdit) && !Shown(s.Groups));
		}

		[Fact]
		public void TheEditorListsMembersWithNicknamesAndDropsNameless()
		{
			FirstScene s = OnTeam();
			// Only Bob's row may carry a name. The null checks skip any rows Unity has already
			// destroyed.
			Transform row = Rows(s.GroupEdit.mainPanel).Single(r => r != null && r.gameObject != null && r.FindDeepChild("ContactName").GetComponent<Text>().text != "");
			Assert.Equal("Bob", Label(row, "ContactName"));
			Assert.Equal("Attendee", Label(row, "Permission"));
			// Exactly one member button exists and nothing was logged as an error, so the nameless
			// member left no button behind.
			Assert.Single(Object.FindObjectsOfType<ButtonGroupContact>());
			Assert.Empty(EngineLoop.Errors);
			row.GetComponent<Button>().onClick.Invoke();
			// Clicking a member stores the member's ID and nickname, and the update-member dialog
			// later shows that nickname.
			Assert.Equal(bob.id, PlayerPrefs.GetInt("groupContactMemerID"));
			Assert.Equal("Bob", PlayerPrefs.GetString("groupContactMemberNickName"));
		}

		[Theory]
		[InlineData("groups")]
		[InlineData("roomspecific")]
		public void RenamingAndOkReturnToWhereTheEditorWasOpened(string from)
		{
			FirstScene s = OnTeam();
			PlayerPrefs.SetString("returnWindowEditGroup", from);
			// An empty name is entered first and Crew after it; only Crew ends up in the Db row
			// and in the currentGroupName pref.
			s.GroupEdit.groupNameInput.text = "";
			s.GroupEdit.UpdateGroupName();
			s.GroupEdit.groupNameInput.text = "Crew";
			s.GroupEdit.UpdateGroupName();
			s.GroupEdit.UpdateGroup();
			Until(() => !Shown(s.GroupEdit));
			Settle();
			Assert.Equal("Crew", team.GroupName);
			Assert.Equal("Crew", PlayerPrefs.GetString("currentGroupName"));
			// returnWindowEditGroup decides the way back: groups returns to the group list, and
			// roomspecific returns to the guest list.
			Assert.True(Shown(from == "groups" ? (Component)s.Groups : s.Guests));
		}

		[Fact]
		public void OkWithAnEmptyNameDeletesTheGroup()
		{
			FirstScene s = OnTeam();
			// An empty currentGroupName at OK removes the group instead of saving it, and the
			// group list shows again.
			PlayerPrefs.SetString("currentGroupName", "");
			s.GroupEdit.UpdateGroup();
			Until(() => Shown(s.Groups));
			Assert.DoesNotContain(team, Db.Groups);
		}

		[Theory]
		[InlineData("carl@x.org")]
		[InlineData("Bob")]
		public void AMemberIsAddedByEmailOrNickname(string typed)
		{
			FirstScene s = OnTeam();
			// Bob is already in Team, so his membership is removed first to keep the add from
			// being a duplicate.
			if (typed == "Bob") Db.GroupContacts.RemoveAll(c => c.MemberID == bob.id);
			s.AddMember.Show();
			s.AddMember.emailOrNickNameInput.text = typed;
			// Dropdown value 1 is stored as Editor, as the assert below checks.
			s.AddMember.permissionDropDown.value = 1;
			s.AddMember.InsertContact();
			Until(() => Shown(s.GroupEdit) && !Shown(s.AddMember));
			Account member = Db.Accounts.Single(a => a.user == typed || a.nickname == typed);
			Assert.Equal("Editor", Db.GroupContacts.Single(c => c.MemberID == member.id).Permission);
		}

		[Fact]
		public void AMembersPermissionChangesAndTheMemberIsRemoved()
		{
			FirstScene s = OnTeam();
			// With no member picked, neither action opens the dialog or removes a contact.
			s.GroupEdit.updateMember();
			s.GroupEdit.DeleteGroupContact();
			Settle();
			Assert.False(Shown(s.UpdateMember));
			Assert.Equal(2, Db.GroupContacts.Count);
			Transform row = Rows(s.GroupEdit.mainPanel).First(r => Label(r, "ContactName") == "Bob");
			row.GetComponent<Button>().onClick.Invoke();
			s.GroupEdit.updateMember();
			Assert.True(Shown(s.UpdateMember));
			Assert.Equal("Bob", s.UpdateMember.emailToAdd.text);
			Part<Dropdown>(s.UpdateMember, "guestClass").value = 1;
			s.UpdateMember.updateGuest();
			Until(() => Shown(s.GroupEdit) && Db.GroupContacts.Single(c => c.MemberID == bob.id).Permission == "Editor");
			Settle();
			// Rows are looked up afresh after each save rather than reused.
			Rows(s.GroupEdit.mainPanel).First(r => Label(r, "ContactName") == "Bob").GetComponent<Button>().onClick.Invoke();
			s.GroupEdit.updateMember();
			// Saving again without touching the dropdown must leave the permission at Editor.
			s.UpdateMember.updateGuest();
			Until(() => Shown(s.GroupEdit) && !Shown(s.UpdateMember));
			Assert.Equal("Editor", Db.GroupContacts.Single(c => c.MemberID == bob.id).Permission);
			Settle();
			Rows(s.GroupEdit.mainPanel).First(r => Label(r, "ContactName") == "Bob").GetComponent<Button>().onClick.Invoke();
			s.GroupEdit.DeleteGroupContact();
			Until(() => !Db.GroupContacts.Any(c => c.MemberID == bob.id));
		}

		[Fact]
		public void AGroupIsAttachedToTheRoom()
		{
			FirstScene s = WithGroups();
			s.RoomGroups.Show();
			Until(() => s.RoomGroups.mainPanel.childCount == 2);
			// The first row is Team, the group the assert expects to be linked to the room.
			Rows(s.RoomGroups.mainPanel).First().GetComponent<Button>().onClick.Invoke();
			s.RoomGroups.InsertGroup();
			Until(() => Db.RoomGroups.Count == 1);
			Assert.Equal(new[] { lab.ID, team.GroupID }, new[] { Db.RoomGroups[0].RoomID, Db.RoomGroups[0].GroupID });
		}
	}
}
