// Stands in for Photon PUN v1: an in-process cloud for one client, callbacks delivered by name to every active MonoBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum ClientState { PeerCreated, ConnectingToNameServer, ConnectedToMaster, Joining, Joined, Disconnecting }
public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public class ServerSettings
{
	public string AppID = "in-process-cloud";
}

public class PhotonPlayer
{
	public readonly int ID;
	public PhotonPlayer(int id) { ID = id; }
}

public class RoomOptions
{
	public byte MaxPlayers;
}

public class TypedLobby { }

public struct PhotonMessageInfo { }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonStream
{
	readonly List<object> values;
	int next;
	public PhotonStream(bool write, List<object> values) { isWriting = write; this.values = values; }
	public bool isWriting { get; private set; }
	public void SendNext(object value) { values.Add(value); }
	public object ReceiveNext() { return values[next++]; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;
	public int ownerId;
	/// <summary>
	/// Views with ownerId 0 (scene views) are never mine here, where PUN lets the master client
	/// control them.
	/// </summary>
	public bool isMine { get { return ownerId == PhotonNetwork.LocalPlayerID; } }
	public PhotonPlayer owner { get { return ownerId == 0 ? null : new PhotonPlayer(ownerId); } }

	/// <summary>The owner writes its observed components; every other copy of the view reads them back in order.</summary>
	internal void Serialize()
	{
		var values = new List<object>();
		Observe(new PhotonStream(true, values));
		foreach (PhotonView copy in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.viewID == viewID && !v.isMine))
			copy.Observe(new PhotonStream(false, values));
	}

	void Observe(PhotonStream stream)
	{
		// Every component on the view's own object that has OnPhotonSerializeView is called, once
		// a frame through Service, where PUN calls only the view's observed components, at its
		// send rate.
		foreach (MonoBehaviour c in gameObject.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == gameObject))
		{
			var m = PhotonNetwork.Method(c, "OnPhotonSerializeView");
			if (m != null) PhotonNetwork.Call(m, c, new object[] { stream, new PhotonMessageInfo() });
		}
	}
}

public static class GameObjectExtensions
{
	public static bool GetActive(this GameObject target) { return target.activeInHierarchy; }
}

public static class PhotonNetwork
{
	internal const int LocalPlayerID = 1;
	static ClientState state = ClientState.PeerCreated;
	static string room;
	static readonly HashSet<string> rooms = new HashSet<string>();
	static readonly List<Action> pending = new List<Action>();

	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static PhotonLogLevel logLevel { get; set; }
	public static bool autoJoinLobby { get; set; }
	public static bool automaticallySyncScene { get; set; }
	public static bool autoCleanUpPlayerObjects { get; set; }
	public static string playerName { get; set; }
	public static string ServerAddress { get { return connected ? "in-process" : ""; } }

	/// <summary>While set, connecting fails as it does with no network.</summary>
	public static bool CloudUnreachable;

	public static ClientState connectionStateDetailed { get { return state; } }
	public static bool connected { get { return state != ClientState.PeerCreated && state != ClientState.ConnectingToNameServer; } }
	public static bool connecting { get { return state == ClientState.ConnectingToNameServer; } }
	public static bool connectedAndReady { get { return state == ClientState.ConnectedToMaster || state == ClientState.Joined; } }

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (state != ClientState.Joined) return new PhotonPlayer[0];
			// Players are found through view owners, so a player with no views in the scene is
			// left out, unlike PUN, which lists every player in the room.
			var ids = UnityEngine.Object.FindObjectsOfType<PhotonView>().Select(v => v.ownerId).Where(id => id != 0 && id != LocalPlayerID);
			return new[] { LocalPlayerID }.Concat(ids.Distinct()).Select(id => new PhotonPlayer(id)).ToArray();
		}
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ClientState.PeerCreated) return false;
		if (UnityEngine.Object.FindObjectOfType<PhotonHandler>() == null)
		{
			var handler = new GameObject("PhotonMono");
			handler.AddComponent<PhotonHandler>();
			UnityEngine.Object.DontDestroyOnLoad(handler);
		}
		state = ClientState.ConnectingToNameServer;
		pending.Add(() =>
		{
			if (state != ClientState.ConnectingToNameServer) return;
			// Only OnConnectedToPhoton is sent here; PUN goes on to OnConnectedToMaster, or to the
			// lobby when autoJoinLobby is set, and this stub ignores that setting.
			if (!CloudUnreachable) { state = ClientState.ConnectedToMaster; Broadcast("OnConnectedToPhoton"); return; }
			state = ClientState.PeerCreated;
			Broadcast("OnFailedToConnectToPhoton", "ExceptionOnConnect");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (state == ClientState.PeerCreated) return;
		if (room != null) rooms.Remove(room);
		room = null;
		state = ClientState.PeerCreated;
		pending.Clear();
		// The callback runs within this call, where PUN delivers it on a later service of the
		// connection.
		Broadcast("OnDisconnectedFromPhoton");
	}

	public static bool JoinRoom(string roomName)
	{
		if (!connectedAndReady || state == ClientState.Joined) return false;
		pending.Add(() =>
		{
			if (rooms.Contains(roomName)) Enter(roomName);
			else Broadcast("OnPhotonJoinRoomFailed", (short)32758, "Game does not exist");
		});
		return true;
	}

	/// <summary>
	/// MaxPlayers and the lobby are ignored, so a room here never fills.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connectedAndReady || state == ClientState.Joined) return false;
		pending.Add(() =>
		{
			if (rooms.Contains(roomName)) { Broadcast("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist."); return; }
			rooms.Add(roomName);
			Broadcast("OnCreatedRoom");
			Enter(roomName);
		});
		return true;
	}

	public static void LoadLevel(string levelName) { EngineLoop.LoadScene(levelName); }

	static void Enter(string roomName)
	{
		room = roomName;
		state = ClientState.Joined;
		Broadcast("OnJoinedRoom");
	}

	/// <summary>Rooms that other players hold open in the cloud.</summary>
	public static HashSet<string> OpenRooms { get { return rooms; } }

	internal static void Service()
	{
		var now = pending.ToList();
		pending.Clear();
		foreach (Action a in now) a();
		if (state != ClientState.Joined) return;
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.isMine)) view.Serialize();
	}

	internal static MethodInfo Method(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			if (m != null) return m;
		}
		return null;
	}

	internal static void Call(MethodInfo m, object target, object[] args)
	{
		try { m.Invoke(target, args); }
		catch (TargetInvocationException e) { EngineLoop.Errors.Add(e.InnerException.ToString()); Debug.LogError(e.InnerException); }
	}

	static void Broadcast(string callback, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			MethodInfo m = Method(b, callback);
			if (m == null || !b.isActiveAndEnabled) continue;
			int count = m.GetParameters().Length;
			Call(m, b, count == 0 ? null : args.Length == 1 ? args : new object[] { args });
		}
	}
}

/// <summary>Runs the cloud's replies and the views' serialization once a frame, as PUN's own handler object does.</summary>
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update() { PhotonNetwork.Service(); }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}
