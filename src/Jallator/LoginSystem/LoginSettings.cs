using System;
using UnityEngine;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem
{
	/// <summary>
	/// Everything the login system and its windows look up: PlayerPrefs keys, server scripts,
	/// folders, window names and messages.
	/// </summary>
	[Serializable]
	public class LoginSettings
	{
		[Header("Server")]
		public string serverAddress = "http://127.0.0.1:5080";
		/// <summary>
		/// FirstScene.Load overwrites both addresses and keeps the download address equal to the
		/// server address plus "/files/".
		/// </summary>
		public string serverDownloadAddress = "http://127.0.0.1:5080/files/";
		public string uploadLocation = "rooms/";
		public string ftpAddress = "ftp://127.0.0.1";
		public string ftpUser = "uploader";
		public string ftpPassword = string.Empty;
		public ftp ftpClient;

		public LoginSettings() { ftpClient = NewFtpClient(); }

		/// <summary>
		/// A client of its own, logged in with the address, user and password above.
		/// </summary>
		public ftp NewFtpClient() { return new ftp(ftpAddress, ftpUser, ftpPassword); }

		/// <summary>
		/// Each string here is the key a value is saved under, not the value itself. For example,
		/// LoginSystem stores the account id as an int under "accountID" and the nickname as a
		/// string under "nickName". Renaming a key leaves values saved under the old key unread.
		/// </summary>
		[Header("PlayerPrefs keys")]
		public string accountID = "accountID";
		public string accountKey = "accountKey";
		public string password = "password";
		public string nickName = "nickName";
		public string baseRoom = "baseRoom";
		public string currentGroupID = "currentGroupID";
		public string currentGroupName = "currentGroupName";
		public string currentKeywords = "currentKeywords";
		public string groupContactGroupID = "groupContactGroupID";
		public string groupContactID = "groupContactID";
		public string groupContactMemberNickName = "groupContactMemberNickName";
		public string groupContactMemerID = "groupContactMemerID";
		public string groupContactPermission = "groupContactPermission";
		public string hostID = "hostID";
		public string hostName = "hostName";
		public string includePublicRoomsForHosting = "includePublicRoomsForHosting";
		public string myJoinRow = "myJoinRow";
		public string ownerID = "ownerID";
		public string publicPrivate = "publicPrivate";
		public string returnWindowEditGroup = "returnWindowEditGroup";
		public string roomIDToJoin = "roomIDToJoin";
		public string roomID = "roomID";
		public string roomName = "roomName";
		public string roomPermission = "roomPermission";
		public string thumb1 = "thumb1";
		public string thumb2 = "thumb2";
		public string thumb3 = "thumb3";
		public string windowName = "windowName";

		/// <summary>
		/// File names of server scripts; Post appends each one to serverAddress after a slash, so
		/// each must name a script the server actually serves.
		/// </summary>
		[Header("Server scripts")]
		public string loginPHP = "login.php";
		public string createAccountPHP = "createAccount.php";
		public string createRoomPHP = "createRoom.php";
		public string deleteRoomPHP = "deleteRoom.php";
		public string updatePasswordPHP = "updatePassword.php";
		public string updateNickNamePHP = "updateNickName.php";
		public string ResetObjectsPHP = "resetObjects.php";
		public string changeToFromPublic = "changeToFromPublic.php";
		public string checkIfRoomPublic = "checkIfRoomPublic.php";
		public string checkUserNamePHP = "checkUserName.php";
		public string deleteFilePHP = "deleteFile.php";
		public string deleteGroupContactPHP = "deleteGroupContact.php";
		public string deleteGroupPHP = "deleteGroup.php";
		public string deleteGroupRoomPHP = "deleteGroupRoom.php";
		public string deleteGuestsPHP = "deleteGuests.php";
		public string getFilesForRoomPHP = "getFilesForRoom.php";
		public string getGroupContactsPHP = "getGroupContacts.php";
		public string getGroupsPHP = "getGroups.php";
		public string getNickNamePHP = "getNickName.php";
		public string getRoomsGroupsPHP = "getRoomsGroups.php";
		public string getRooms = "getRooms.php";
		public string insertFilePHP = "insertFile.php";
		public string insertGroupContactsPHP = "insertGroupContacts.php";
		public string insertGroupPHP = "insertGroup.php";
		public string insertPDFPages = "insertPDFPages.php";
		public string insertRoomGroupPHP = "insertRoomGroup.php";
		public string invitePHP = "invite.php";
		public string invitePublicPHP = "invitePublic.php";
		public string joinRoomPHP = "joinRoom.php";
		public string reSendActiveCodePHP = "reSendActiveCode.php";
		public string roomInviteContactsPHP = "roomInviteContacts.php";
		public string selectAnyNickName = "selectAnyNickName.php";
		public string selectBlockListPHP = "selectBlockList.php";
		public string selectGuestsCoVisit = "selectGuestsCoVisit.php";
		public string selectMyVisitors = "selectMyVisitors.php";
		public string selectPermissions = "selectPermissions.php";
		public string updateBaseRoomPHP = "updateBaseRoom.php";
		public string updateDescriptionPHP = "updateDescription.php";
		public string updateGroupMemberPHP = "updateGroupMember.php";
		public string updateGroupName = "updateGroupName.php";
		public string updateGuestPHP = "updateGuest.php";
		public string updateInviteLogin = "updateInviteLogin.php";
		public string updateObjectPositionPHP = "updateObjectPosition.php";
		public string updateRoomKeywords = "updateRoomKeywords.php";
		public string updateRoomNamePHP = "updateRoomName.php";
		public string updateThumb1 = "updateThumb1.php";
		public string updateRelationshipPHP = "updateRelationship.php";
		public string submitReportPHP = "submitReport.php";

		/// <summary>
		/// Each thumbnail folder is its parent folder plus "/Thumbnails", e.g. "PDFs" and
		/// "PDFs/Thumbnails". thumbNailDirectoryName ends in a slash so it can be joined directly.
		/// </summary>
		[Header("Folders")]
		public string photosLocal = "Photos";
		public string photos360MonoLocal = "Photos360";
		public string pdfsLocal = "PDFs";
		public string objLocal = "OBJs";
		public string thumbNailDirectoryName = "Thumbnails/";
		public string photosLocalThumbnails = "Photos/Thumbnails";
		public string photos360MonoLocalThumbnails = "Photos360/Thumbnails";
		public string pdfsLocalThumbnails = "PDFs/Thumbnails";
		public string objLocalThumbnails = "OBJs/Thumbnails";

		/// <summary>
		/// The local cache of room files; room ids are appended without a separator.
		/// </summary>
		public string propsLocal {
			// The path is built on every read, so it follows Application.persistentDataPath. Room
			// 12, for example, gives ".../Library/Caches/12".
			get { return Application.persistentDataPath + "/Library/Caches/"; }
		}

		/// <summary>
		/// FirstScene names its message box, password and choose-room windows with these strings,
		/// so a change here renames those objects.
		/// </summary>
		[Header("Window names")]
		public string chooseRoomWindow = "Choose Room";
		public string loginWindow = "Password";
		public string messageBoxWindow = "MessageBox";
		public string updateOptionsWindow = "UpdateOptions";
		public string updatePasswordWindow = "UpdatePassword";

		[Header("Messages")]
		public MessageOptions accountExists = new MessageOptions("Account exists", "An account with this e-mail already exists.");
		public MessageOptions accountUpdateFailed = new MessageOptions("Update failed", "Your account could not be updated.");
		public MessageOptions accountUpdated = new MessageOptions("Account updated", "Your account has been updated.");
		public MessageOptions createRoomFailed = new MessageOptions("Create room failed", "The room could not be created.");
		public MessageOptions emptyField = new MessageOptions("Empty field", "Please fill in every field.");
		public MessageOptions nickNameCheck = new MessageOptions("Nickname", "Please enter a nickname.");
		public MessageOptions noPlayersInRoom = new MessageOptions("No players", "There is nobody else in this room.");
		public MessageOptions passwordMatch = new MessageOptions("Password", "The passwords do not match.");
		public MessageOptions passwordUpdated = new MessageOptions("Password updated", "Your password has been changed.");
		public MessageOptions userExists = new MessageOptions("Password", "Your password could not be changed.");
	}
}
