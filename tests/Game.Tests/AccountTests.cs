/*
 * Drives the account screens of a logged-in player through their UI parts: a hub window, an
 * options window for the nickname and a password window. Each test builds its scene through
 * World.LoggedIn, which also returns the stored account as ann. It then types into and clicks
 * named parts, and where a request is made it waits with Until for the message box. It checks the
 * account record, PlayerPrefs and which window is shown afterwards.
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
	public class AccountTests
	{
		UIUpdateAccount hub;
		UIUpdateOptions options;
		UIUpdatePassword change;
		Account ann;

		/// <summary>
		/// Each call reassigns the window fields, so a test acts on the windows of the scene it
		/// just built. The options window's input field and label are set through
		/// EngineLoop.SetField rather than left to the window to find.
		/// </summary>
		FirstScene LoggedIn()
		{
			return World.LoggedIn(db => { }, out ann, b =>
			{
				hub = b.Add<UIUpdateAccount>("UpdateAccount");
				options = b.Add<UIUpdateOptions>("UpdateOptions");
				change = b.Add<UIUpdatePassword>("UpdatePassword");
				// The nickname label is the text the input field shows.
				InputField input = b.Add<InputField>("nicknameInputField", options.transform);
				input.textComponent = b.Add<Text>("nickname", input.transform);
				EngineLoop.SetField(options, "nicknameInputField", input);
				EngineLoop.SetField(options, "nickname", input.textComponent);
			});
		}

		[Fact]
		public void TheHubOpensTheOptionsAndThePasswordWindows()
		{
			LoggedIn();
			hub.Show();
			hub.LoginUpdateOptions();
			Assert.True(Shown(options) && !Shown(hub));
			// Opening the options window is expected to fill the field with the current nickname.
			Assert.Equal("Ann", Part<InputField>(options, "nicknameInputField").text);
			hub.Show();
			hub.LoginUpdatePassword();
			Assert.True(Shown(change) && !Shown(hub));
		}

		[Fact]
		public void ChangingTheNicknameSavesItAndReturnsToTheHub()
		{
			FirstScene s = LoggedIn();
			hub.LoginUpdateOptions();
			Type(options, "nicknameInputField", "Annie");
			Click(options, "register");
			Until(() => Shown(s.Box));
			Assert.Equal("Annie", ann.nickname);
			Assert.Equal("Annie", PlayerPrefs.GetString("nickName"));
			// The message is compared with the text held in this scene's login settings, so the
			// test does not depend on the wording.
			Assert.Equal(s.Login.settings.accountUpdated.text, Part<Text>(s.Box, "message").text);
			s.Box.Click();
			Assert.True(Shown(hub));
		}

		[Fact]
		public void AnEmptyNicknameIsRefused()
		{
			FirstScene s = LoggedIn();
			hub.LoginUpdateOptions();
			Type(options, "nicknameInputField", "");
			Click(options, "register");
			// An empty nickname gets the nickNameCheck message instead of a save.
			Assert.Equal(s.Login.settings.nickNameCheck.text, Part<Text>(s.Box, "message").text);
			s.Box.Click();
			Assert.True(Shown(options));
			Assert.Equal("Ann", ann.nickname);
		}

		[Fact]
		public void ChangingThePasswordSavesItAndReturnsToTheRoomList()
		{
			FirstScene s = LoggedIn();
			hub.LoginUpdatePassword();
			Type(change, "password", "new");
			Type(change, "confirmPassword", "new");
			Click(change, "register");
			Until(() => Shown(s.Box));
			Assert.Equal("new", ann.password);
			Assert.Equal("new", PlayerPrefs.GetString("password"));
			// The room list is closed first, so finding it shown afterwards proves that dismissing
			// the box reopened it.
			s.ChooseRoom.Close();
			s.Box.Click();
			Assert.True(Shown(s.ChooseRoom));
		}

		[Theory]
		[InlineData("a", "b", "passwordMatch")]
		[InlineData("", "", "emptyField")]
		public void BadNewPasswordsAreRefused(string password, string confirm, string message)
		{
			FirstScene s = LoggedIn();
			hub.LoginUpdatePassword();
			Type(change, "password", password);
			Type(change, "confirmPassword", confirm);
			Click(change, "register");
			// The third argument names a LoginSettings field, read by reflection from this scene's
			// settings. For example, "passwordMatch" gives the message expected when the two
			// entries differ.
			var expected = (Jallator.UIWidgets.MessageOptions)typeof(LoginSettings).GetField(message).GetValue(s.Login.settings);
			Assert.Equal(expected.text, Part<Text>(s.Box, "message").text);
			Assert.Equal("pw", ann.password);
		}
	}
}
