using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Backend;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh world for each test: the engine emptied, a new backend stand-in with its own file server, the first scene loaded.</summary>
	public static class World
	{
		static Server server;
		public static Tables Db { get { return server.Db; } }
		public static string Files;
		public static StringWriter Trace;
		static string address;

		public static FirstScene Start(Action<SceneBuilder> more = null, Action<Tables> rows = null)
		{
			System.Threading.SpinWait.SpinUntil(() => EngineLoop.PendingRequests == 0, 5000);
			if (server != null) server.Stop();
			PhotonNetwork.Disconnect();
			PhotonNetwork.CloudUnreachable = false;
			PhotonNetwork.OpenRooms.Clear();
			EngineLoop.Reset();
			Files = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			ftp.ServerFolder = Files;
			string cache = Path.Combine(Application.persistentDataPath, "Library");
			if (Directory.Exists(cache)) Directory.Delete(cache, true);
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new Server("http://127.0.0.1:" + port + "/", Files);
			server.Start();
			if (rows != null) rows(server.Db);
			EngineLoop.Log = Trace = new StringWriter();
			return FirstScene.Load(address = "http://127.0.0.1:" + port, more);
		}

		/// <summary>Starts the app again as a new process would: the same backend, and only what PlayerPrefs saved to their file.</summary>
		public static FirstScene Restart()
		{
			System.Threading.SpinWait.SpinUntil(() => EngineLoop.PendingRequests == 0, 5000);
			string prefs = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			byte[] saved = File.ReadAllBytes(prefs);
			PhotonNetwork.Disconnect();
			EngineLoop.Reset();
			File.WriteAllBytes(prefs, saved);
			return FirstScene.Load(address);
		}

		public static Account User(string email, string nickname = "Ann", string state = "verified", string password = "pw")
		{
			var a = new Account { id = Db.NextID(), user = email, email = email, nickname = nickname, password = password, state = state };
			Db.Accounts.Add(a);
			return a;
		}

		public static Room Room(Account owner, string name, bool isPublic = false, string level = "Owner", Account member = null)
		{
			var r = new Room { ID = Db.NextID(), RoomName = name, RoomOwnerUserID = owner.id, HostID = owner.id, isPublic = isPublic, BaseRoom = "Studio" };
			Db.Rooms.Add(r);
			Db.Permissions.Add(new Permission { ID = Db.NextID(), RoomID = r.ID, AccountID = owner.id, Level = "Owner" });
			if (member != null) Db.Permissions.Add(new Permission { ID = Db.NextID(), RoomID = r.ID, AccountID = member.id, Level = level });
			return r;
		}

		/// <summary>Starts with the account's saved login, so the app opens on its room list.</summary>
		public static FirstScene LoggedIn(Action<Tables> rows, out Account me, Action<SceneBuilder> more = null)
		{
			FirstScene s = Start(more);
			me = User("ann@x.org");
			rows(Db);
			PlayerPrefs.SetString("accountKey", me.user);
			PlayerPrefs.SetString("password", "pw");
			Until(() => Shown(s.ChooseRoom) && !Shown(s.Wait));
			Settle();
			return s;
		}

		/// <summary>Logged in as Ann with the given permission on the room Lab (owned by Bob unless she is Owner), its card open and loaded.</summary>
		public static FirstScene OnCard(out Account me, out Room lab, string permission = "Owner", Action<Tables> rows = null, Action<SceneBuilder> more = null)
		{
			Room room = null;
			FirstScene s = LoggedIn(db =>
			{
				bool owner = permission == "Owner";
				room = Room(owner ? db.Accounts[0] : User("bob@x.org", "Bob"), "Lab", level: permission, member: owner ? null : db.Accounts[0]);
				if (rows != null) rows(db);
			}, out me, more);
			lab = room;
			Until(() => SceneBuilder.Rooms().Count == 1);
			GameObject.FindGameObjectWithTag("Temporary Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Until(() => PlayerPrefs.GetString("Photos360") == "Finished Downloading");
			Settle();
			return s;
		}

		/// <summary>Joins a room that other players hold open, as the network would (no scene load).</summary>
		public static void JoinRoom()
		{
			PhotonNetwork.ConnectUsingSettings("0.9");
			Until(() => PhotonNetwork.connectedAndReady);
			PhotonNetwork.OpenRooms.Add("room");
			PhotonNetwork.JoinRoom("room");
			Until(() => PhotonNetwork.connectionStateDetailed == ClientState.Joined);
		}

		/// <summary>Runs frames until done holds; fails the test if it never does.</summary>
		public static void Until(Func<bool> done, int frames = 3000)
		{
			Assert.True(EngineLoop.RunUntil(done, frames), "condition not reached; errors: " + string.Join("\n", EngineLoop.Errors) + "\nlog:\n" + Trace);
		}

		public static void Settle(int frames = 30) { SceneBuilder.Settle(frames); }

		public static bool Shown(Component window) { return SceneBuilder.Visible(window); }
		public static T Part<T>(Component window, string field) where T : Component { return SceneBuilder.Child<T>(window, field); }
		public static void Click(Component window, string button) { Part<UnityEngine.UI.Button>(window, button).onClick.Invoke(); }
		public static void Type(Component window, string field, string text) { Part<UnityEngine.UI.InputField>(window, field).text = text; }
	}
}
