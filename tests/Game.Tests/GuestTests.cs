/*
 * Covers the room's guest list and its invite dialogs. OnGuestList gives Bob a permission on the
 * room at a chosen level and links one group to the room. It then opens the list from the room
 * card and waits for the group button. Contact rows are found by their ContactName label across
 * the temporary and invited contact tags. After each action the tests check the permission,
 * room-group and account rows in Db.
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
	public class GuestTests
	{
		Account me, bob;
		Room lab;

		FirstScene OnGuestList(string bobLevel = "Attendee")
		{
			FirstScene s = OnCard(out me, out lab);
			bob = User("bob@x.org", "Bob");
			Db.Permissions.Add(new Permission { ID = Db.NextID(), RoomID = lab.ID, AccountID = bob.id, Level = bobLevel });
			var team = new Group { GroupID = Db.NextID(), GroupName = "Team", OwnerID = me.id };
			Db.Groups.Add(team);
			Db.RoomGroups.Add(new RoomGroup { RoomID = lab.ID, GroupID = team.GroupID });
			s.Card.LoginInviteWindow();
			Until(() => Groups().Length == 1);
			return s;
		}

		static GameObject[] Groups() { return Object.FindObjectsOfType<ButtonGroup>().Select(b => b.gameObject).ToArray(); }
		static string Label(GameObject row, string part) { return row.transform.FindDeepChild(part).GetComponent<Text>().text; }
		static GameObject Contact(string nickname)
		{
			// Single throws unless exactly one contact row, of either tag, carries that nickname.
			return GameObject.FindGameObjectsWithTag("Temporary Contact Button").Concat(GameObject.FindGameObjectsWithTag("Invited Contact Button")).Single(r => Label(r, "ContactName") == nickname);
		}

		[Fact]
		public void TheGuestListShowsTheRoomsContactsAndGroups()
		{
			FirstScene s = OnGuestList();
			Assert.True(Shown(s.Guests), string.Join(",", SceneBuilder.Screen()));
			Assert.False(Shown(s.Card));
			Assert.Equal(new[] { "Bob", "Attendee", "bob@x.org" }, new[] { "ContactName", "Permission", "Email" }.Select(p => Label(Contact("Bob"), p)));
			Assert.Equal("Team", Label(Groups().Single(), "GroupName"));
			// Opening the list from the room card marks the guest list as the place the group
			// editor returns to.
			Assert.Equal("roomspecific", PlayerPrefs.GetString("returnWindowEditGroup"));
			s.Guests.LoginCancelGuest();
			Assert.True(Shown(s.Card) && !Shown(s.Guests));
			// A contact list the server fails on lists nobody; the groups still load and the wait window closes.
			Db.Permissions.Add(null);
			s.Card.LoginInviteWindow();
			Settle();
			Assert.True(Shown(s.Guests) && !Shown(s.Wait));
			// After the failed contact load, the group button still lands under the list's
			// ParentPanel.
			Assert.Same(s.Guests.ParentPanel, Groups().Single().transform.parent);
			Assert.Empty(GameObject.FindGameObjectsWithTag("Temporary Contact Button"));
		}

		[Fact]
		public void EditingWithNothingSelectedDoesNothingAndAGroupOpensItsEditor()
		{
			FirstScene s = OnGuestList();
			// Nothing is picked, so edit and delete leave the list showing and the update dialog
			// hidden.
			s.Guests.EditGuestOrRoom();
			s.Guests.deleteGuestOrRoom();
			Assert.True(Shown(s.Guests) && !Shown(s.UpdateGuest));
			Groups().Single().GetComponent<Button>().onClick.Invoke();
			// Clicking the group row stores its name, and edit then opens the group editor instead
			// of the guest dialog.
			Assert.Equal("Team", PlayerPrefs.GetString("currentGroupName"));
			s.Guests.EditGuestOrRoom();
			Assert.True(Shown(s.GroupEdit) && !Shown(s.Guests));
		}

		[Fact]
		public void AGuestsPermissionIsChanged()
		{
			// Bob starts as Editor, so pressing OK without changing the dropdown must keep Editor.
			FirstScene s = OnGuestList("Editor");
			Contact("Bob").GetComponent<Button>().onClick.Invoke();
			s.Guests.EditGuestOrRoom();
			Assert.True(Shown(s.UpdateGuest));
			Click(s.UpdateGuest, "okButton");
			Until(() => Shown(s.Guests) && !Shown(s.UpdateGuest));
			Settle();
			Assert.Equal("Editor", Db.Permissions.Single(p => p.AccountID == bob.id).Level);
			Contact("Bob").GetComponent<Button>().onClick.Invoke();
			s.Guests.EditGuestOrRoom();
			// Dropdown value 0 is saved as Attendee.
			Part<Dropdown>(s.UpdateGuest, "guestClass").value = 0;
			Click(s.UpdateGuest, "okButton");
			Until(() => Shown(s.Guests) && Db.Permissions.Single(p => p.AccountID == bob.id).Level == "Attendee");
		}

		[Fact]
		public void AGuestAndAGroupAreRemovedFromTheRoom()
		{
			FirstScene s = OnGuestList();
			Contact("Bob").GetComponent<Button>().onClick.Invoke();
			s.Guests.deleteGuestOrRoom();
			Until(() => !Db.Permissions.Any(p => p.AccountID == bob.id));
			// The group must still be listed after Bob is removed, before it can be picked.
			Until(() => Groups().Length == 1);
			Groups().Single().GetComponent<Button>().onClick.Invoke();
			s.Guests.deleteGuestOrRoom();
			Until(() => Db.RoomGroups.Count == 0);
		}

		[Theory]
		[InlineData("carl@x.org", 1, "Editor")]
		[InlineData("Bob", 0, "Attendee")]
		public void AGuestIsInvitedByEmailOrNickname(string typed, int choice, string level)
		{
			FirstScene s = OnGuestList();
			// Bob already holds a permission here, so it is removed first to make the invite new.
			if (typed == "Bob") Db.Permissions.RemoveAll(p => p.AccountID == bob.id);
			s.AddGuest.Show();
			Part<InputField>(s.AddGuest, "emailToAdd").text = typed;
			Part<Dropdown>(s.AddGuest, "guestClass").value = choice;
			Click(s.AddGuest, "okButton");
			Until(() => Shown(s.Guests) && !Shown(s.AddGuest));
			Account guest = Db.Accounts.Single(a => a.user == typed || a.nickname == typed);
			Assert.Equal(level, Db.Permissions.Single(p => p.AccountID == guest.id && p.RoomID == lab.ID).Level);
			// A new email creates an account in the invited state; inviting Bob by nickname keeps
			// his verified account.
			Assert.Equal(typed == "Bob" ? "verified" : "invited", guest.state);
		}

		[Fact]
		public void AGuestIsInvitedToAPublicRoom()
		{
			FirstScene s = OnGuestList();
			s.AddPublicGuest.Show();
			s.AddPublicGuest.emailToAdd.text = "dora@x.org";
			s.AddPublicGuest.inviteGuest();
			// The dialog closes and its field clears at once, back on the room card; the account
			// appears only later.
			Assert.True(Shown(s.Card) && !Shown(s.AddPublicGuest));
			Assert.Equal("", s.AddPublicGuest.emailToAdd.text);
			Until(() => Db.Accounts.Any(a => a.user == "dora@x.org"));
		}

		[Fact]
		public void ALocalInviteRowIsAddedWithoutSending()
		{
			FirstScene s = OnGuestList();
			s.Guests.emailToAdd.text = "eve@x.org";
			Part<Dropdown>(s.Guests, "guestClass").value = 1;
			s.Guests.inviteGuest();
			// The row uses the typed email as its contact name, and the dropdown value 1 shows as
			// Editor.
			Assert.Equal("Editor", Label(Contact("eve@x.org"), "Permission"));
			Assert.Equal("", s.Guests.emailToAdd.text);
			Settle();
			// Even after Settle no account exists for the email, so adding the local row sent
			// nothing.
			Assert.DoesNotContain(Db.Accounts, a => a.user == "eve@x.org");
		}

		[Fact]
		public void TheLegacyInviteSendsAndLoadsTheFirstScene()
		{
			FirstScene s = OnGuestList();
			new GameObject("Invite").AddComponent<Invite>().InviteCall(me.id, me.user, lab.ID, "fay@x.org", "");
			// The invite ends by loading scene 1 and has created the account.
			Until(() => EngineLoop.ActiveScene == "1");
			Assert.Contains(Db.Accounts, a => a.user == "fay@x.org");
		}
	}
}
