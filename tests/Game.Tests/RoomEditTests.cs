/*
 * Tests room creation, field checks, edit mode, saving edits, the permission-gated public toggle
 * and deletion for a logged-in account. LoggedIn or OnCard seeds the data and fills the me and lab
 * fields through out parameters. The tests then act on the create form, the room card and its edit
 * controls, and wait for the Db records and PlayerPrefs keys to change.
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
	public class RoomEditTests
	{
		/// <summary>
		/// Set per test by LoggedIn or OnCard. xUnit makes a new instance for each test, so they
		/// don't carry over between tests.
		/// </summary>
		Account me;
		Room lab;

		/// <summary>Logged in with the room Lab (given permission) open on its card.</summary>
		FirstScene OnCard(string permission = "Owner")
		{
			FirstScene s = World.OnCard(out me, out lab, permission, db => db.Rooms[0].Keywords = "weekly");
			Assert.True(Shown(s.Card) && !Shown(s.ChooseRoom));
			return s;
		}

		static void Fill(UIRoom form, string name, string description)
		{
			Type(form, "roomname", name);
			Type(form, "roomDescription", description);
		}

		[Fact]
		public void CreatingARoomOpensItsCard()
		{
			FirstScene s = LoggedIn(db => { }, out me);
			Click(s.ChooseRoom, "createNewRoomButton");
			Assert.True(Shown(s.CreateRoom) && !Shown(s.ChooseRoom));
			Fill(s.CreateRoom, "Studio A", "for rehearsals");
			Part<Toggle>(s.CreateRoom, "isPublic").isOn = true;
			Click(s.CreateRoom, "register");
			Until(() => Shown(s.Card));
			Room made = Db.Rooms.Single();
			// The description is saved as the room's keywords, and the base room defaults to "Show
			// Room".
			Assert.Equal(new object[] { "Studio A", "for rehearsals", "Show Room", true }, new object[] { made.RoomName, made.Keywords, made.BaseRoom, made.isPublic });
			Assert.Equal(made.ID, PlayerPrefs.GetInt("roomID"));
			// The join key is account id, room id and name joined by dots. With account 5 and room
			// 7 it reads "5.7.Studio A".
			Assert.Equal(me.id + "." + made.ID + ".Studio A", PlayerPrefs.GetString("roomIDToJoin"));
			Assert.Equal("Studio A", Part<Text>(s.Card, "roomNameText").text);
			Assert.False(Shown(s.CreateRoom));
		}

		/// <summary>
		/// An empty name, or one containing "**", puts the name message in the placeholder and
		/// keeps the description. An empty description leaves the placeholder empty and writes its
		/// message into the description field itself.
		/// </summary>
		[Theory]
		[InlineData("", "d", "Please try another room name", "d")]
		[InlineData("a**b", "d", "Please try another room name", "d")]
		[InlineData("Lab", "", "", "Please try another description")]
		public void BadRoomFieldsAreNotSent(string name, string description, string placeholder, string descriptionAfter)
		{
			FirstScene s = LoggedIn(db => { }, out me);
			s.CreateRoom.Show();
			Fill(s.CreateRoom, name, description);
			Click(s.CreateRoom, "register");
			Settle();
			Assert.Equal(placeholder, s.CreateRoom.placeholderText.text);
			Assert.Equal(descriptionAfter, Part<InputField>(s.CreateRoom, "roomDescription").text);
			Assert.Empty(Db.Rooms);
		}

		[Fact]
		public void AFailedCreateShowsTheMessageAndReopensTheForm()
		{
			FirstScene s = LoggedIn(db => { }, out me);
			// Replacing the saved account id with 999 makes the create request fail.
			PlayerPrefs.SetInt("accountID", 999);
			s.CreateRoom.Show();
			Fill(s.CreateRoom, "Lab", "d");
			Click(s.CreateRoom, "register");
			Until(() => Shown(s.Box));
			Assert.Equal(s.Login.settings.createRoomFailed.text, Part<Text>(s.Box, "message").text);
			// Clicking the box dismisses it and reopens the form.
			s.Box.Click();
			Assert.True(Shown(s.CreateRoom));
		}

		[Fact]
		public void EditModeSwapsLabelsForInputsAndBack()
		{
			FirstScene s = OnCard();
			Assert.False(s.Edits.roomNameInput.gameObject.activeSelf || s.Edits.deleteButton.gameObject.activeSelf || s.Edits.keyWordsInput.gameObject.activeSelf);
			s.Card.LoginEditRoom();
			// Opening edit from the card hides the card and titles the menu with the room name.
			Assert.Equal("ME 3\nEdit Room: Lab", Part<Text>(s.EditMenu, "title").text);
			Assert.False(Shown(s.Card));
			s.Card.Show();
			// EditMode toggles: the first call shows the inputs, with the dropdown at 2 for the
			// seeded base room and the seeded keywords, and hides the card labels. The second call
			// restores the labels.
			s.Edits.EditMode();
			Assert.True(s.Edits.roomNameInput.gameObject.activeSelf && s.Edits.deleteButton.gameObject.activeSelf);
			Assert.Equal(2, s.Edits.baseRoom.value);
			Assert.Equal("weekly", s.Edits.keyWordsInput.text);
			Assert.False(s.Card.addFileButton.activeSelf || Part<Text>(s.Card, "roomNameText").gameObject.activeSelf || Part<Text>(s.Card, "hostNameText").gameObject.activeSelf);
			s.Edits.EditMode();
			Assert.False(s.Edits.roomNameInput.gameObject.activeSelf);
			Assert.True(Part<Text>(s.Card, "roomNameText").gameObject.activeSelf && Part<Text>(s.Card, "roomDescription").gameObject.activeSelf && Shown(s.Card));
		}

		[Fact]
		public void RenameBaseRoomAndDescriptionAreSaved()
		{
			FirstScene s = OnCard();
			s.Edits.roomNameInput.text = "Lab 2";
			s.Edits.UpdateRoomName();
			// Dropdown value 4 saves as "Green Field".
			s.Edits.baseRoom.value = 4;
			s.Edits.UpdateBaseRoom();
			s.Edits.keyWordsInput.text = "monthly";
			s.Edits.UpdateKeywords();
			// The three updates go out without waiting on each other, so the test waits for all of
			// them on the room record.
			Until(() => lab.RoomName == "Lab 2" && lab.BaseRoom == "Green Field" && lab.Keywords == "monthly");
			Assert.Equal("Lab 2", PlayerPrefs.GetString("roomName"));
			Assert.Equal("Green Field", PlayerPrefs.GetString("baseRoom"));
			Assert.Equal("monthly", PlayerPrefs.GetString("currentKeywords"));
		}

		[Theory]
		[InlineData("Owner", true)]
		[InlineData("Editor", true)]
		[InlineData("Attendee", false)]
		public void OnlyOwnersAndEditorsMakeARoomPublic(string permission, bool changes)
		{
			FirstScene s = OnCard(permission);
			s.Card.publicToggle.isOn = true;
			s.Edits.updatePublic();
			Settle();
			// Only Owner and Editor change the room. publicPrivate reads 3 after a change and
			// stays 2 for an Attendee.
			Assert.Equal(changes, lab.isPublic);
			Assert.Equal(changes ? 3 : 2, PlayerPrefs.GetInt("publicPrivate"));
		}

		[Fact]
		public void DeletingARoomRemovesItAndItsLocalFolder()
		{
			FirstScene s = OnCard();
			string local = Path.Combine(LoginSystem.Settings.propsLocal, lab.ID.ToString());
			Directory.CreateDirectory(local);
			s.Edits.DeleteRoom();
			// The local folder is gone as soon as DeleteRoom returns. The room and its permissions
			// leave the Db later, so the test waits for those.
			Assert.False(Directory.Exists(local));
			Until(() => Db.Rooms.Count == 0);
			Assert.Empty(Db.Permissions);
		}
	}
}
