/*
 * Tests that drive the first scene through login, sign-up and invite completion, typing into its
 * windows and checking which window ends up shown. Each test seeds accounts or rooms with User and
 * Room, lets the scene settle, then types an address and waits on a condition. Results are read
 * back from the scene's windows, from the Db account records and from the PlayerPrefs keys the
 * login code writes: accountKey, accountID and nickName.
 */
using Backend;
using Host;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class LoginTests
	{
		/// <summary>
		/// Reads the text of the message box's "message" child, so a test can compare it with a
		/// message from the login settings.
		/// </summary>
		static string Message(FirstScene s) { return Part<Text>(s.Box, "message").text; }

		[Fact]
		public void FreshStartLandsOnTheEmailScreen()
		{
			FirstScene s = Start();
			// With no saved login the screen shows at once, with no login sent.
			EngineLoop.Step();
			Assert.True(Shown(s.First));
			// Checking again after settling shows the email screen is not a passing state on the
			// way to another window.
			Settle();
			Assert.True(Shown(s.First));
			Assert.False(Shown(s.Password) || Shown(s.ChooseRoom));
		}

		[Fact]
		public void ALoginSavedByAnEarlierStartGoesStraightToTheRoomList()
		{
			// Ann logs in once by email and the password "pw" that the seeded account accepts.
			// Restart then has to reach the room list from the saved login alone, without any
			// typing.
			FirstScene s = Start();
			Account ann = User("ann@x.org");
			Room(ann, "Lab");
			Settle();
			s.TypeEmail(ann.user);
			Until(() => Shown(s.Password));
			s.TypePassword("pw");
			Until(() => SceneBuilder.Rooms().Contains("Lab"));
			// Restart returns a new scene, so s is replaced before the next checks.
			s = Restart();
			Until(() => SceneBuilder.Rooms().Contains("Lab"));
			Assert.True(Shown(s.ChooseRoom));
			// The saved id and nickname must match the seeded account; the nickname "Ann" comes
			// from the account User seeded.
			Assert.Equal(ann.id, PlayerPrefs.GetInt("accountID"));
			Assert.Equal("Ann", PlayerPrefs.GetString("nickName"));
		}

		/// <summary>
		/// A null state seeds no account, so the address is unknown and Registration opens. Invited
		/// accounts go to FinishInvite, and both other states go to Password.
		/// </summary>
		[Theory]
		[InlineData(null, "Registration")]
		[InlineData("invited", "FinishInvite")]
		[InlineData("unverified", "Password")]
		[InlineData("verified", "Password")]
		public void TheEmailCheckRoutesEachKindOfUser(string state, string window)
		{
			FirstScene s = Start();
			if (state != null) User("bob@x.org", state: state);
			Settle();
			s.TypeEmail("bob@x.org");
			Until(() => !Shown(s.First));
			// The expected window is found by name anywhere under the builder root.
			Assert.True(Shown(s.Builder.Root.transform.FindDeepChild(window)));
			// The typed address is saved as accountKey in all four cases, including when no
			// account exists.
			Assert.Equal("bob@x.org", PlayerPrefs.GetString("accountKey"));
			// Only the unverified account's password window shows text starting "Please confirm";
			// for the other three cases this must be false.
			Assert.Equal(state == "unverified", s.Password.passwordIncorrect.text.StartsWith("Please confirm"));
		}

		[Fact]
		public void TheTermsMustBeAccepted()
		{
			FirstScene s = Start();
			Settle();
			// The address is typed and login clicked directly, without the terms being accepted.
			// The email screen must stay, with the terms message shown.
			Type(s.First, "username", "bob@x.org");
			Click(s.First, "login");
			Settle();
			Assert.True(Shown(s.First));
			Assert.Equal("Please accept terms of use to continue.", Part<Text>(s.First, "termsText").text);
		}

		[Fact]
		public void SignUpCreatesTheAccountAndLogsItIn()
		{
			FirstScene s = Start();
			Settle();
			s.TypeEmail("new@x.org");
			Until(() => Shown(s.Registration));
			// The address typed on the email screen is carried into the registration form's email
			// field.
			Assert.Equal("new@x.org", Part<InputField>(s.Registration, "email").text);
			Type(s.Registration, "nickname", "Neo");
			Type(s.Registration, "password", "secret");
			Type(s.Registration, "confirmPassword", "secret");
			Click(s.Registration, "register");
			// The wait ends only when the room list is up and the Wait window has gone, so the
			// account exists by then.
			Until(() => Shown(s.ChooseRoom) && !Shown(s.Wait));
			Account made = Db.Accounts.Find(a => a.user == "new@x.org");
			Assert.Equal("Neo", made.nickname);
			Assert.Equal(made.id, PlayerPrefs.GetInt("accountID"));
		}

		/// <summary>
		/// Each row breaks one rule and expects its own message in the completeAllFields text:
		/// mismatched passwords, an address that is not an email, and empty passwords.
		/// </summary>
		[Theory]
		[InlineData("new@x.org", "a", "b", "Passwords do not match.")]
		[InlineData("not-an-email", "a", "a", "Please enter a valid email.")]
		[InlineData("new@x.org", "", "", "Please complete all fields.")]
		public void SignUpRefusesBadFields(string email, string password, string confirm, string shown)
		{
			FirstScene s = Start();
			Settle();
			// The form is opened directly, so no email check runs before it.
			s.Registration.Show();
			Type(s.Registration, "email", email);
			Type(s.Registration, "nickname", "Neo");
			Type(s.Registration, "password", password);
			Type(s.Registration, "confirmPassword", confirm);
			Click(s.Registration, "register");
			Settle();
			Assert.Equal(shown, Part<Text>(s.Registration, "completeAllFields").text);
			// An empty account table shows that no sign-up request reached the backend.
			Assert.Empty(Db.Accounts);
		}

		[Fact]
		public void SignUpOfATakenAddressShowsAccountExists()
		{
			FirstScene s = Start();
			// The seeded account takes the address, so registering it again must be refused.
			User("old@x.org");
			Settle();
			s.Registration.Show();
			Type(s.Registration, "email", "old@x.org");
			Type(s.Registration, "nickname", "Neo");
			Type(s.Registration, "password", "a");
			Type(s.Registration, "confirmPassword", "a");
			Click(s.Registration, "register");
			Until(() => Shown(s.Box));
			Assert.Equal(s.Login.settings.accountExists.text, Message(s));
			// Clicking the box dismisses it and returns to the registration form.
			s.Box.Click();
			Assert.True(Shown(s.Registration));
		}

		[Fact]
		public void PasswordLoginOpensTheRoomListAndAWrongOneIsRefused()
		{
			FirstScene s = Start();
			Room(User("ann@x.org"), "Lab");
			Settle();
			s.TypeEmail("ann@x.org");
			Until(() => Shown(s.Password));
			s.TypePassword("nope");
			// A wrong password turns on the passwordIncorrect text and keeps the room list closed.
			Until(() => s.Password.passwordIncorrect.enabled);
			Assert.False(Shown(s.ChooseRoom));
			s.TypePassword("pw");
			Until(() => SceneBuilder.Rooms().Contains("Lab"));
			// After the correct password the password window is hidden.
			Assert.False(Shown(s.Password));
		}

		[Fact]
		public void ResendSendsTheVerificationMailOfTheEnteredAddress()
		{
			FirstScene s = Start();
			Account bob = User("bob@x.org", state: "unverified");
			Settle();
			s.TypeEmail("bob@x.org");
			Until(() => Shown(s.Password));
			s.Password.ResendActiveCode();
			// The counter on the seeded account shows that exactly one code went to the entered
			// address.
			Until(() => bob.codesSent == 1);
		}

		[Fact]
		public void AnInvitedUserFinishesTheAccount()
		{
			FirstScene s = Start();
			// An invited account starts with an empty nickname and no password.
			Account guest = User("guest@x.org", nickname: "", state: "invited", password: null);
			Settle();
			s.TypeEmail("guest@x.org");
			Until(() => Shown(s.FinishInvite));
			Type(s.FinishInvite, "nickname", "Gus");
			Type(s.FinishInvite, "password", "a");
			Type(s.FinishInvite, "confirmPassword", "b");
			Click(s.FinishInvite, "register");
			Settle();
			// A mismatched confirmation is refused before anything is sent, and the form stays
			// open for a retry.
			Assert.Equal("Passwords do not match.", Part<Text>(s.FinishInvite, "completeAllFields").text);
			Type(s.FinishInvite, "confirmPassword", "a");
			Click(s.FinishInvite, "register");
			Until(() => Shown(s.ChooseRoom));
			Assert.Equal("Gus", guest.nickname);
			// Finishing the invite stores the new nickname and marks the account verified.
			Assert.Equal("verified", guest.state);
		}
	}
}
