// Stands in for the app's backend database: the rows its scripts keep, in memory.
using System;
using System.Collections.Generic;

namespace Backend
{
	public class Account { public int id, codesSent; public string user, email, nickname, password, state; }
	public class Room { public int ID; public string RoomName, Keywords = "", BaseRoom = ""; public int RoomOwnerUserID, HostID; public bool isPublic; public string thumb1 = "", thumb2 = "", thumb3 = ""; public int thumb1type, thumb2type, thumb3type; }
	public class Permission { public int ID, RoomID, AccountID; public string Level; }
	public class FileRow
	{
		public int ID, RoomID, Type, PageNumber = 1, FileInitialized;
		public string Filename, Filepath, ThumbnailFilename, ThumbnailFilepath, FileDescription = "";
		public string PositionX = "0", PositionY = "0", PositionZ = "0", RotationX = "0", RotationY = "0", RotationZ = "0", ScaleX = "1", ScaleY = "1", ScaleZ = "1";
	}
	public class Group { public int GroupID, OwnerID; public string GroupName; }
	public class GroupContact { public int GroupContactID, GroupID, MemberID; public string Permission; }
	public class RoomGroup { public int RoomID, GroupID; }
	public class Relationship { public int ID, Player1, Player2, BlockOnGreet = 1, BlockFromHostedRooms = 1, BlockFromOwnedRooms = 1; }
	public class Activity { public int ID, AttendeeID, RoomID, HostID; public string RoomFullID, NickNameThen, RoomNameThen; public DateTime TimeEntered, TimeExit; }
	public class Report { public int ReporterID, ReportedID; public string Offense, Description, LastRoom; }

	public class Tables
	{
		public readonly List<Account> Accounts = new List<Account>();
		public readonly List<Room> Rooms = new List<Room>();
		public readonly List<Permission> Permissions = new List<Permission>();
		public readonly List<FileRow> Files = new List<FileRow>();
		public readonly List<Group> Groups = new List<Group>();
		public readonly List<GroupContact> GroupContacts = new List<GroupContact>();
		public readonly List<RoomGroup> RoomGroups = new List<RoomGroup>();
		public readonly List<Relationship> Relationships = new List<Relationship>();
		public readonly List<Activity> Activities = new List<Activity>();
		public readonly List<Report> Reports = new List<Report>();
		int next;
		public int NextID() { return ++next; }
	}
}
