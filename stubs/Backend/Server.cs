// Stands in for the app's PHP scripts: each form post is answered byte-exact as the client parses it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace Backend
{
	public class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly string files;
		public readonly Tables Db = new Tables();
		/// <summary>Remote folder of room files under the file server, as the client's uploadLocation names it.</summary>
		public string UploadLocation = "rooms/";
		readonly Dictionary<string, Func<NameValueCollection, string>> scripts;

		public Server(string prefix, string filesFolder)
		{
			files = filesFolder;
			listener.Prefixes.Add(prefix);
			scripts = new Dictionary<string, Func<NameValueCollection, string>>(StringComparer.OrdinalIgnoreCase)
			{
				["login.php"] = Login, ["createAccount.php"] = CreateAccount, ["checkUserName.php"] = CheckUserName,
				["reSendActiveCode.php"] = ResendActiveCode, ["verify.php"] = Verify, ["updateInviteLogin.php"] = UpdateInviteLogin,
				["getNickName.php"] = f => Account(I(f, "accountID"))?.nickname ?? "",
				["updatePassword.php"] = UpdatePassword, ["updateNickName.php"] = UpdateNickName,
				["getRooms.php"] = GetRooms, ["createRoom.php"] = CreateRoom, ["deleteRoom.php"] = DeleteRoom,
				["GetRoomID.php"] = f => Db.Rooms.Where(r => r.RoomName == f["roomname"] && AccountByName(f["accountID"])?.id == r.RoomOwnerUserID).Select(r => r.ID.ToString()).FirstOrDefault() ?? "false",
				["changeToFromPublic.php"] = f => Update(RoomOf(f, "roomID"), r => r.isPublic = f["isPublic"] == "True"),
				["checkIfRoomPublic.php"] = f => RoomOf(f, "roomID")?.isPublic == true ? "true" : "false",
				["updateRoomName.php"] = f => Update(RoomOf(f, "RoomID"), r => r.RoomName = f["RoomName"]),
				["updateBaseRoom.php"] = f => Update(RoomOf(f, "RoomID"), r => r.BaseRoom = f["BaseRoom"]),
				["updateRoomKeywords.php"] = f => Update(RoomOf(f, "RoomID"), r => r.Keywords = f["Keywords"] ?? ""),
				["updateThumb1.php"] = f => Update(RoomOf(f, "roomID"), r => { r.thumb1 = f["thumbnailFilename"]; r.thumb1type = 0; }),
				["joinRoom.php"] = JoinRoom,
				["getFilesForRoom.php"] = f => List(Db.Files.Where(x => x.RoomID == I(f, "roomID"))),
				["insertFile.php"] = InsertFile, ["insertPDFPages.php"] = InsertPDFPages,
				["updateDescription.php"] = f => Update(Db.Files.FirstOrDefault(x => x.ID == I(f, "fileID")), x => x.FileDescription = f["description"] ?? ""),
				["deleteFile.php"] = f => Db.Files.RemoveAll(x => x.ID == I(f, "FileID") && x.RoomID == I(f, "RoomID")) > 0 ? "true" : "false",
				["updateObjectPosition.php"] = UpdateObjectPosition,
				["resetObjects.php"] = f => { foreach (FileRow x in Db.Files.Where(x => x.RoomID == I(f, "RoomID"))) x.FileInitialized = 0; return "True"; },
				["roomInviteContacts.php"] = RoomInviteContacts, ["invite.php"] = f => Invite(f, Level(f["Permission"])),
				["invitePublic.php"] = f => Invite(f, "Attendee"),
				["updateGuest.php"] = f => Update(Db.Permissions.FirstOrDefault(p => p.ID == I(f, "guestID")), p => p.Level = Level(f["permission"])),
				["deleteGuests.php"] = f => Db.Permissions.RemoveAll(p => p.ID == I(f, "RoomsUsersID") && p.Level != "Owner") > 0 ? "true" : "false",
				["getGroups.php"] = f => List(Db.Groups.Where(g => g.OwnerID == I(f, "OwnerID"))),
				["insertGroup.php"] = InsertGroup, ["deleteGroup.php"] = DeleteGroup,
				["updateGroupName.php"] = f => Update(Db.Groups.FirstOrDefault(g => g.GroupID == I(f, "GroupID")), g => g.GroupName = f["GroupName"]),
				["getGroupContacts.php"] = f => List(Db.GroupContacts.Where(c => c.GroupID == I(f, "GroupID"))),
				["insertGroupContacts.php"] = InsertGroupContact,
				["deleteGroupContact.php"] = f => Db.GroupContacts.RemoveAll(c => c.GroupContactID == I(f, "ContactGroupID")) > 0 ? "true" : "false",
				["updateGroupMember.php"] = f => Update(Db.GroupContacts.FirstOrDefault(c => c.GroupContactID == I(f, "guestID")), c => c.Permission = Level(f["permission"])),
				["getRoomsGroups.php"] = f => List(Db.RoomGroups.Where(l => l.RoomID == I(f, "RoomID")).Select(l => Db.Groups.FirstOrDefault(g => g.GroupID == l.GroupID)).Where(g => g != null)),
				["insertRoomGroup.php"] = InsertRoomGroup,
				["deleteGroupRoom.php"] = f => Db.RoomGroups.RemoveAll(l => l.RoomID == I(f, "RoomID") && l.GroupID == I(f, "GroupID")) > 0 ? "true" : "false",
				["selectGuestsCoVisit.php"] = SelectGuestsCoVisit, ["selectMyVisitors.php"] = SelectMyVisitors,
				["selectAnyNickName.php"] = SelectAnyNickName, ["selectPermissions.php"] = SelectPermissions,
				["selectBlockList.php"] = f => List(Db.Relationships.Where(r => r.Player1 == I(f, "user_id") && r.BlockOnGreet == 2).Select(r => new { r.Player2 })),
				["updateRelationship.php"] = UpdateRelationship, ["submitReport.php"] = SubmitReport,
			};
		}

		public void Start()
		{
			listener.Start();
			listener.BeginGetContext(Serve, null);
		}

		public void Stop() { listener.Close(); }

		void Serve(IAsyncResult result)
		{
			HttpListenerContext context;
			try { context = listener.EndGetContext(result); }
			catch (Exception) { return; }
			listener.BeginGetContext(Serve, null);
			try { Answer(context); }
			catch (Exception e) { Reply(context, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain; charset=utf-8"); }
		}

		void Answer(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
			if (path.StartsWith("files/"))
			{
				string file = Path.GetFullPath(Path.Combine(files, path.Substring(6)));
				bool inside = file.StartsWith(Path.GetFullPath(files) + Path.DirectorySeparatorChar);
				if (!inside || !File.Exists(file)) Reply(context, 404, new byte[0], "text/plain");
				else Reply(context, 200, File.ReadAllBytes(file), "application/octet-stream");
				return;
			}
			Func<NameValueCollection, string> script;
			if (!scripts.TryGetValue(Path.GetFileName(path), out script)) { Reply(context, 404, new byte[0], "text/plain"); return; }
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			// Field names are case-sensitive: some forms carry both roomID and RoomID.
			var form = new NameValueCollection(StringComparer.Ordinal);
			foreach (string pair in (body + "&" + context.Request.Url.Query.TrimStart('?')).Split('&'))
			{
				if (pair == "") continue;
				int eq = pair.IndexOf('=');
				form[HttpUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(eq + 1));
			}
			string text;
			lock (Db) text = script(form);
			Reply(context, 200, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");
		}

		static void Reply(HttpListenerContext context, int status, byte[] body, string type)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			// No idle keep-alive connections stay behind for Stop to close under a request in flight.
			context.Response.KeepAlive = false;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		static int I(NameValueCollection f, string name) { int v; return int.TryParse(f[name], out v) ? v : 0; }
		static string List<T>(IEnumerable<T> rows) { var list = rows.ToList(); return list.Count == 0 ? "false" : JsonConvert.SerializeObject(list); }
		static string Update<T>(T row, Action<T> change) where T : class { if (row == null) return "false"; change(row); return "true"; }
		/// <summary>A permission caption such as "Editor - can add files" names its level before " -".</summary>
		static string Level(string caption) { string c = (caption ?? "").Split(new[] { " -" }, StringSplitOptions.None)[0].Trim(); return c == "" ? "Attendee" : c; }

		Account Account(int id) { return Db.Accounts.FirstOrDefault(a => a.id == id); }
		Account AccountByName(string name) { return string.IsNullOrEmpty(name) ? null : Db.Accounts.FirstOrDefault(a => string.Equals(a.user, name, StringComparison.OrdinalIgnoreCase)); }
		Room RoomOf(NameValueCollection f, string field) { return Db.Rooms.FirstOrDefault(r => r.ID == I(f, field)); }

		string Login(NameValueCollection f)
		{
			Account a = AccountByName(f["name"]);
			if (a == null || a.state == "invited" || string.IsNullOrEmpty(f["password"]) || a.password != f["password"]) return "false";
			return "true::" + a.id + "::" + a.nickname;
		}

		string CreateAccount(NameValueCollection f)
		{
			if (string.IsNullOrEmpty(f["name"]) || string.IsNullOrEmpty(f["password"]) || string.IsNullOrEmpty(f["nickname"])) return "false";
			if (AccountByName(f["name"]) != null) return "exists";
			Db.Accounts.Add(new Account { id = Db.NextID(), user = f["name"], email = f["email"], nickname = f["nickname"], password = f["password"], state = "unverified" });
			return "true";
		}

		string CheckUserName(NameValueCollection f)
		{
			Account a = AccountByName(f["name"]);
			if (a == null) return "false";
			if (a.state == "invited") return "new user " + a.id;
			return (a.state == "verified" ? "true1::" : "true2::") + a.id;
		}

		string ResendActiveCode(NameValueCollection f)
		{
			Account a = AccountByName(f["name"]);
			if (a == null || a.state != "unverified") return "false";
			a.codesSent++;
			Console.WriteLine("Verification link for " + a.user + ": verify.php?name=" + Uri.EscapeDataString(a.user));
			return "true";
		}

		string Verify(NameValueCollection f) { return Update(AccountByName(f["name"]), a => { if (a.state == "unverified") a.state = "verified"; }); }

		string UpdateInviteLogin(NameValueCollection f)
		{
			Account a = Account(I(f, "accountID"));
			if (a == null || a.state != "invited" || string.IsNullOrEmpty(f["password"]) || string.IsNullOrEmpty(f["nickname"])) return "false";
			a.password = f["password"];
			a.nickname = f["nickname"];
			a.state = "verified";
			return "true";
		}

		string UpdatePassword(NameValueCollection f)
		{
			return string.IsNullOrEmpty(f["password"]) ? "false" : Update(Account(I(f, "accountID")), a => a.password = f["password"]);
		}

		string UpdateNickName(NameValueCollection f)
		{
			return string.IsNullOrEmpty(f["nickname"]) ? "false" : Update(Account(I(f, "accountID")), a => a.nickname = f["nickname"]);
		}

		object RoomRow(Room r, string permission)
		{
			return new
			{
				r.ID, r.RoomName, RoomFiles = "", r.RoomOwnerUserID, r.Keywords, r.HostID, hostName = Account(r.HostID)?.nickname ?? "",
				Permission = permission, r.BaseRoom, PageNumber = 1, r.thumb1, r.thumb2, r.thumb3, r.thumb1type, r.thumb2type, r.thumb3type
			};
		}

		string GetRooms(NameValueCollection f)
		{
			int me = I(f, "accountID");
			string search = f["searchString"] ?? "";
			Func<Room, bool> matches = r => search == "" || r.RoomName.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0 || r.Keywords.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
			var rows = new List<object>();
			foreach (Permission p in Db.Permissions.Where(p => p.AccountID == me))
			{
				Room r = Db.Rooms.FirstOrDefault(x => x.ID == p.RoomID);
				if (r != null && matches(r)) rows.Add(RoomRow(r, p.Level));
			}
			if (f["includePublic"] == "true")
				foreach (Room r in Db.Rooms.Where(r => r.isPublic && matches(r))) rows.Add(RoomRow(r, "Public"));
			return List(rows);
		}

		string CreateRoom(NameValueCollection f)
		{
			Account owner = Account(I(f, "accountID"));
			if (owner == null || string.IsNullOrEmpty(f["name"])) return "false";
			var room = new Room { ID = Db.NextID(), RoomName = f["name"], Keywords = f["description"] ?? "", BaseRoom = f["baseRoom"] ?? "", RoomOwnerUserID = owner.id, HostID = owner.id, isPublic = f["publicPrivate"] == "Public" };
			Db.Rooms.Add(room);
			Db.Permissions.Add(new Permission { ID = Db.NextID(), RoomID = room.ID, AccountID = owner.id, Level = "Owner" });
			return "true::" + room.ID;
		}

		string DeleteRoom(NameValueCollection f)
		{
			Room room = RoomOf(f, "roomID");
			if (room == null || room.RoomOwnerUserID != I(f, "accountID")) return "false";
			Db.Rooms.Remove(room);
			Db.Permissions.RemoveAll(p => p.RoomID == room.ID);
			Db.Files.RemoveAll(x => x.RoomID == room.ID);
			Db.RoomGroups.RemoveAll(l => l.RoomID == room.ID);
			string folder = Path.Combine(files, UploadLocation, room.ID.ToString());
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			return "true";
		}

		string JoinRoom(NameValueCollection f)
		{
			var row = new Activity
			{
				ID = Db.NextID(), AttendeeID = I(f, "userID"), RoomID = I(f, "roomID"), HostID = I(f, "hostID"), RoomFullID = f["roomIn"],
				NickNameThen = f["nickName"], RoomNameThen = f["roomName"], TimeEntered = DateTime.Now, TimeExit = DateTime.Now
			};
			Db.Activities.Add(row);
			return "true" + row.ID;
		}

		string InsertFile(NameValueCollection f)
		{
			if (RoomOf(f, "roomID") == null || string.IsNullOrEmpty(f["filename"])) return "false";
			Db.Files.Add(new FileRow
			{
				ID = Db.NextID(), RoomID = I(f, "roomID"), Filename = f["filename"], Filepath = f["filepath"], Type = I(f, "filetype"),
				ThumbnailFilename = f["thumbnailFilename"], ThumbnailFilepath = f["thumbnailFilepath"], PageNumber = I(f, "pagenumber"), FileDescription = f["description"] ?? ""
			});
			return "true";
		}

		/// <summary>pages holds one JSON row per page; each is stored as data, the file path from the form.</summary>
		string InsertPDFPages(NameValueCollection f)
		{
			if (RoomOf(f, "roomID") == null) return "false";
			List<FileRow> pages = JsonConvert.DeserializeObject<List<FileRow>>(f["pages"] ?? "");
			if (pages == null || pages.Count == 0) return "false";
			foreach (FileRow page in pages)
			{
				page.ID = Db.NextID();
				page.Filepath = f["filepath"];
				Db.Files.Add(page);
			}
			return "true";
		}

		string UpdateObjectPosition(NameValueCollection f)
		{
			FileRow x = Db.Files.FirstOrDefault(r => r.ID == I(f, "ObjectID"));
			if (x == null) return "False";
			x.PositionX = f["PositionX"]; x.PositionY = f["PositionY"]; x.PositionZ = f["PositionZ"];
			x.RotationX = f["RotationX"]; x.RotationY = f["RotationY"]; x.RotationZ = f["RotationZ"];
			x.ScaleX = f["ScaleX"]; x.ScaleY = f["ScaleY"]; x.ScaleZ = f["ScaleZ"];
			x.FileInitialized = I(f, "FileInitialized");
			return "True";
		}

		string RoomInviteContacts(NameValueCollection f)
		{
			int me = I(f, "accountID");
			var rows = Db.Permissions.Where(p => p.RoomID == I(f, "roomID") && p.AccountID != me).Select(p => new { p.ID, id = p.AccountID, Account(p.AccountID)?.nickname, Account(p.AccountID)?.email, Permission = p.Level });
			return List(rows);
		}

		/// <summary>Finds the guest by e-mail or nickname; an unknown e-mail gets an invited account.</summary>
		Account Guest(NameValueCollection f)
		{
			string email = f["email"], nickname = f["nickname"];
			if (!string.IsNullOrEmpty(email))
			{
				Account a = AccountByName(email);
				if (a != null) return a;
				a = new Account { id = Db.NextID(), user = email, email = email, nickname = "", state = "invited" };
				Db.Accounts.Add(a);
				return a;
			}
			return string.IsNullOrEmpty(nickname) ? null : Db.Accounts.FirstOrDefault(a => a.nickname == nickname && a.state != "invited");
		}

		string Invite(NameValueCollection f, string level)
		{
			Room room = RoomOf(f, "roomID");
			if (room == null) return "false";
			Account guest = Guest(f);
			if (guest == null) return "false";
			Permission p = Db.Permissions.FirstOrDefault(x => x.RoomID == room.ID && x.AccountID == guest.id);
			if (p == null) Db.Permissions.Add(new Permission { ID = Db.NextID(), RoomID = room.ID, AccountID = guest.id, Level = level });
			else if (p.Level != "Owner") p.Level = level;
			return "true";
		}

		string InsertGroup(NameValueCollection f)
		{
			if (Account(I(f, "OwnerID")) == null) return "false";
			var g = new Group { GroupID = Db.NextID(), OwnerID = I(f, "OwnerID"), GroupName = "New Group" };
			Db.Groups.Add(g);
			return List(new[] { g });
		}

		string DeleteGroup(NameValueCollection f)
		{
			int id = I(f, "GroupID");
			if (Db.Groups.RemoveAll(g => g.GroupID == id) == 0) return "false";
			Db.GroupContacts.RemoveAll(c => c.GroupID == id);
			Db.RoomGroups.RemoveAll(l => l.GroupID == id);
			return "true";
		}

		string InsertGroupContact(NameValueCollection f)
		{
			if (!Db.Groups.Any(g => g.GroupID == I(f, "GroupID"))) return "false";
			Account member = Guest(f);
			if (member == null || Db.GroupContacts.Any(c => c.GroupID == I(f, "GroupID") && c.MemberID == member.id)) return "false";
			Db.GroupContacts.Add(new GroupContact { GroupContactID = Db.NextID(), GroupID = I(f, "GroupID"), MemberID = member.id, Permission = Level(f["Permission"]) });
			return "true";
		}

		string InsertRoomGroup(NameValueCollection f)
		{
			if (RoomOf(f, "RoomID") == null || !Db.Groups.Any(g => g.GroupID == I(f, "GroupID"))) return "false";
			if (!Db.RoomGroups.Any(l => l.RoomID == I(f, "RoomID") && l.GroupID == I(f, "GroupID"))) Db.RoomGroups.Add(new RoomGroup { RoomID = I(f, "RoomID"), GroupID = I(f, "GroupID") });
			return "true";
		}

		static DateTime Day(string text) { return DateTime.ParseExact(text, "yyyy-M-d", CultureInfo.InvariantCulture); }

		static string Activities(IEnumerable<Activity> rows)
		{
			var list = rows.Select(a => new { a.AttendeeID, a.RoomID, TimeEntered = a.TimeEntered.ToString("yyyy-MM-dd HH:mm:ss"), TimeExit = a.TimeExit.ToString("yyyy-MM-dd HH:mm:ss"), a.ID, a.HostID, a.RoomFullID, a.NickNameThen, a.RoomNameThen });
			return List(list);
		}

		string SelectGuestsCoVisit(NameValueCollection f)
		{
			int me = I(f, "user_id");
			DateTime start = Day(f["startDate"]), end = Day(f["endDate"]);
			var mine = Db.Activities.Where(a => a.AttendeeID == me).Select(a => a.RoomID).ToList();
			return Activities(Db.Activities.Where(a => a.AttendeeID != me && mine.Contains(a.RoomID) && a.TimeEntered >= start && a.TimeEntered < end));
		}

		string SelectMyVisitors(NameValueCollection f)
		{
			int me = I(f, "user_id");
			DateTime start = Day(f["startDate"]), end = Day(f["endDate"]).AddDays(1);
			return Activities(Db.Activities.Where(a => a.HostID == me && a.AttendeeID != me && a.TimeEntered >= start && a.TimeEntered < end));
		}

		string SelectAnyNickName(NameValueCollection f)
		{
			string text = f["nickname"] ?? "";
			if (text == "") return "false";
			return List(Db.Accounts.Where(a => a.state != "invited" && a.nickname.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).Select(a => new { a.id, a.user, a.email, a.nickname }));
		}

		/// <summary>idList is a list of ids ("4, 9, 12"), parsed as numbers; every id gets a row.</summary>
		string SelectPermissions(NameValueCollection f)
		{
			int me = I(f, "user_id");
			var ids = (f["idList"] ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").Select(int.Parse);
			return List(ids.Select(id => Db.Relationships.FirstOrDefault(r => r.Player1 == me && r.Player2 == id) ?? new Relationship { Player1 = me, Player2 = id }));
		}

		string UpdateRelationship(NameValueCollection f)
		{
			int p1 = I(f, "Player1"), p2 = I(f, "Player2");
			if (Account(p1) == null || Account(p2) == null) return "false";
			Relationship r = Db.Relationships.FirstOrDefault(x => x.Player1 == p1 && x.Player2 == p2);
			if (r == null) Db.Relationships.Add(r = new Relationship { ID = Db.NextID(), Player1 = p1, Player2 = p2 });
			r.BlockOnGreet = I(f, "BlockOnGreet");
			r.BlockFromHostedRooms = I(f, "BlockFromHostedRooms");
			r.BlockFromOwnedRooms = I(f, "BlockFromOwnedRooms");
			return "true";
		}

		string SubmitReport(NameValueCollection f)
		{
			if (Account(I(f, "reporterID")) == null || Account(I(f, "reportedID")) == null) return "false";
			Db.Reports.Add(new Report { ReporterID = I(f, "reporterID"), ReportedID = I(f, "reportedID"), Offense = f["offense"], Description = f["description"], LastRoom = f["lastRoom"] });
			return "true";
		}
	}
}
