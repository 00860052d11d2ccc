// The app's first scene: the login system and, under "LoginHolder", the login and room-list windows.
using System.Linq;
using Jallator.LoginSystem;
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// A typed handle on every window that Load builds, so the host program can drive the login
	/// flow from code. Load sets each field once, to the component it adds to the scene.
	/// </summary>
	public class FirstScene
	{
		/// <summary>
		/// The builder behind the "LoginHolder" tree, kept after Load returns.
		/// </summary>
		public SceneBuilder Builder;
		public LoginSystem Login;
		public UIFirstScreen First;
		public UIPassword Password;
		public UIFinishInvite FinishInvite;
		public UIRegistration Registration;
		public UIChooseRoom ChooseRoom;
		public MessageBox Box;
		public UIPleaseWait Wait;
		public UIRoomZoom Card;
		public UIRoom CreateRoom;
		public UIEditRoomMenu EditMenu;
		public RoomUpdates Edits;
		public Elnonia.NativeGallery.NativeGalleryController Gallery;
		public UIChooseGuest Guests;
		public UIAddGuest AddGuest;
		public UIAddGuestPublic AddPublicGuest;
		public UIUpdateGuest UpdateGuest;
		public UIGroups Groups;
		public UIGroupEdit GroupEdit;
		public UIAddGroupGuest AddMember;
		public UIUpdateGroupMember UpdateMember;
		public UIAddRoomGroups RoomGroups;

		/// <summary>Makes the scene's objects; more adds other windows before they are wired and woken.</summary>
		public static FirstScene Load(string serverAddress, System.Action<SceneBuilder> more = null)
		{
			var scene = new FirstScene();
			var loginObject = new GameObject("LoginSystem");
			// The object stays inactive while LoginSystem is added, so LoginSystem's Awake, which
			// sets the static current and Settings, runs only at SetActive(true) after the
			// addresses below are written.
			loginObject.SetActive(false);
			loginObject.AddComponent<Jallator.DontDestroyOnLoad>();
			scene.Login = loginObject.AddComponent<LoginSystem>();
			scene.Login.settings.serverAddress = serverAddress;
			scene.Login.settings.serverDownloadAddress = serverAddress + "/files/";
			loginObject.SetActive(true);

			// Everything added below sits under the inactive "LoginHolder" root, so no window
			// wakes until b.Activate at the end.
			var b = scene.Builder = new SceneBuilder("LoginHolder");
			b.Root.AddComponent<Jallator.DontDestroyOnLoad>();
			// Windows go under a "UILogin" child, because Add uses b.Parent when no parent is
			// given.
			b.Parent = new GameObject("UILogin").transform;
			b.Parent.SetParent(b.Root.transform, false);
			scene.Wait = b.Add<UIPleaseWait>("HoldOn");
			// These window names come from the settings that were just woken; with the defaults,
			// the password window is called "Password".
			scene.Box = b.Add<MessageBox>(scene.Login.settings.messageBoxWindow);
			scene.First = b.Add<UIFirstScreen>("FirstScreen");
			scene.Password = b.Add<UIPassword>(scene.Login.settings.loginWindow);
			scene.FinishInvite = b.Add<UIFinishInvite>("FinishInvite");
			scene.Registration = b.Add<UIRegistration>("Registration");
			scene.ChooseRoom = b.Add<UIChooseRoom>(scene.Login.settings.chooseRoomWindow);
			LambdaButtons lambdas = b.Add<LambdaButtons>("Lambdas", scene.ChooseRoom.transform);
			scene.ChooseRoom.myLambdas = lambdas;
			// The room button prefab carries "Room Name Text", which SceneBuilder.Rooms reads from
			// the list entries.
			lambdas.prefabButton = b.Prefab("Room Button", "Room Name Text", "Host Text", "Public Icon", "Private Icon", "Description Text", "Room Preview Image");
			scene.Card = b.Add<UIRoomZoom>("RoomZoom");
			scene.Card.prefabButton = b.Prefab("File Button", "Info/File Name Text", "Info/Page Text", "Info/Thumb Image", "Description/Text", "Description/FileDescriptionInput", "Description/Delete Button");
			scene.Card.prefabButton.transform.Find("Description").gameObject.tag = "FileDescriptionPanel";
			// Part makes "Description/Delete Button" as a Button with an Image child; that object
			// is then renamed to "Delete".
			scene.Card.prefabButton.transform.FindDeepChild("Delete Button").gameObject.name = "Delete";
			// One contact prefab is shared by every guest window below. The group and member
			// prefabs carry the components that hold their GroupClass or GroupContactClass.
			GameObject contact = b.Prefab("Contact Button", "Info/ContactName", "Info/Permission", "Info/Email");
			GameObject group = b.Prefab("Group Button", "GroupName");
			group.AddComponent<ButtonGroup>();
			GameObject member = b.Prefab("Member Button", "ContactName", "Permission");
			member.AddComponent<ButtonGroupContact>();
			scene.Guests = b.Add<UIChooseGuest>("ChooseGuest");
			scene.Guests.prefabButton = contact;
			scene.Guests.prefabGroupButton = group;
			(scene.AddGuest = b.Add<UIAddGuest>("AddGuest")).prefabButton = contact;
			(scene.UpdateGuest = b.Add<UIUpdateGuest>("UpdateGuest")).prefabButton = contact;
			(scene.UpdateMember = b.Add<UIUpdateGroupMember>("UpdateMember")).prefabButton = contact;
			scene.AddPublicGuest = b.Add<UIAddGuestPublic>("AddPublicGuest");
			scene.AddPublicGuest.prefabButton = contact;
			scene.AddPublicGuest.emailToAdd = b.Add<InputField>("emailToAdd", scene.AddPublicGuest.transform);
			// The e-mail label is the text the input field shows.
			scene.AddPublicGuest.emailToAdd.textComponent = scene.AddPublicGuest.emailText = b.Add<Text>("emailText", scene.AddPublicGuest.emailToAdd.transform);
			(scene.Groups = b.Add<UIGroups>("Groups")).prefabButton = group;
			(scene.RoomGroups = b.Add<UIAddRoomGroups>("RoomGroups")).prefabButton = group;
			(scene.GroupEdit = b.Add<UIGroupEdit>("GroupEdit")).prefabButton = member;
			scene.AddMember = b.Add<UIAddGroupGuest>("AddMember");
			scene.CreateRoom = b.Add<UIRoom>("CreateRoom");
			scene.EditMenu = b.Add<UIEditRoomMenu>("EditRoom");
			// RoomUpdates goes onto the card's own object, beside UIRoomZoom, rather than onto a
			// new child.
			scene.Edits = b.AddTo<RoomUpdates>(scene.Card.gameObject);
			scene.Gallery = b.Add<Elnonia.NativeGallery.NativeGalleryController>("NativeGallery");
			scene.Gallery.editorGalleryMulti = b.Add<Elnonia.NativeGallery.EditorGalleryMultiUI>("EditorGalleryMulti", scene.Gallery.transform);
			// The editor's multi-select gallery is a child of the gallery controller and starts
			// inactive.
			scene.Gallery.editorGalleryMulti.gameObject.SetActive(false);
			// more runs before Wire, so windows it adds get their empty references filled in the
			// same pass and can be found by type by the other windows.
			if (more != null) more(b);
			// Wire runs first, so the fields read below, such as Password.passwordIncorrect,
			// Edits.keyWordsInput and Edits.warningOBJ, are filled in if they were empty.
			b.Wire();
			scene.Password.passwordIncorrect.text = "The password is incorrect.";
			// The room card's edit panel works on the card's own toggle, add-file button, name, host and keywords, and starts with edits off.
			scene.Edits.publicToggle = scene.Card.publicToggle.gameObject;
			scene.Edits.addFileButton = scene.Card.addFileButton;
			// Child finds the card's child named after a field, such as the "roomNameText" object
			// made by Wire, and takes its Text.
			scene.Edits.roomNameLabel = SceneBuilder.Child<Text>(scene.Card, "roomNameText");
			scene.Edits.hostedByText = SceneBuilder.Child<Text>(scene.Card, "hostNameText");
			scene.Edits.keyWordsText = SceneBuilder.Child<Text>(scene.Card, "roomDescription");
			b.AddTo<SetKeyWords>(scene.Edits.keyWordsInput.gameObject);
			// The edit controls start off, so the card opens in view mode.
			foreach (GameObject edit in new[] { scene.Edits.roomNameInput.gameObject, scene.Edits.deleteButton.gameObject, scene.Edits.baseRoom.gameObject, scene.Edits.keyWordsInput.gameObject, scene.Edits.BackButtonEdit }) edit.SetActive(false);
			// The base rooms in the order RoomUpdates.TurnOnEdits numbers them, and the permission levels.
			foreach (Dropdown rooms in new[] { scene.CreateRoom.baseRoom, scene.Edits.baseRoom }) Options(rooms, "Show Room", "The Mall", "Studio", "Ocean", "Green Field");
			// Each listed window's "guestClass" dropdown, plus AddMember's own dropdown, gets the
			// same two options: index 0 is attendee and index 1 is editor.
			var levels = new Component[] { scene.Guests, scene.AddGuest, scene.AddPublicGuest, scene.UpdateGuest, scene.UpdateMember }.Select(window => SceneBuilder.Child<Dropdown>(window, "guestClass"));
			foreach (Dropdown level in levels.Append(scene.AddMember.permissionDropDown)) Options(level, "Attendee - visits", "Editor - adds files");
			// Adds a "Warning Text" label under the warning object, which then starts hidden.
			SceneBuilder.Part(scene.Edits.warningOBJ.transform, "Warning Text");
			scene.Edits.warningOBJ.SetActive(false);
			// The first screen starts hidden: a failed login with the saved account shows it.
			b.Activate();
			// Awake has run but Start has not, so callers run frames before reading the windows,
			// as Program does with Settle.
			return scene;
		}

		/// <summary>
		/// Replaces the whole option list; five room names, for example, give options 0 to 4 in the
		/// order given.
		/// </summary>
		static void Options(Dropdown dropdown, params string[] texts)
		{
			dropdown.options = texts.Select(text => new Dropdown.OptionData(text)).ToList();
		}

		/// <summary>
		/// Acts as the user would: fills the first screen's username, ticks the terms toggle and
		/// clicks login. Which window comes next depends on the server's reply, so the caller runs
		/// frames before looking.
		/// </summary>
		public void TypeEmail(string email)
		{
			SceneBuilder.Child<InputField>(First, "username").text = email;
			SceneBuilder.Child<Toggle>(First, "termsAccepted").isOn = true;
			SceneBuilder.Child<Button>(First, "login").onClick.Invoke();
		}

		/// <summary>
		/// Program calls this only when the Password window is visible after the e-mail step.
		/// </summary>
		public void TypePassword(string password)
		{
			SceneBuilder.Child<InputField>(Password, "password").text = password;
			SceneBuilder.Child<Button>(Password, "login").onClick.Invoke();
		}
	}
}
