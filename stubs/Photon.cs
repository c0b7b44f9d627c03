// Plain stand-in for Photon PUN 1.x: no server, it joins the devices of one run in-process.
// Each Device has its own client (found by Device.Current); rooms, networked objects, RPCs and
// serialized views pass between the devices through their Inboxes, arriving Latency frames later.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView => GetComponent<PhotonView>();
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient }

public class RoomOptions {
	public bool IsVisible = true;
	public byte MaxPlayers; // 0 = no limit
}

public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();
}

// One instance per device for the whole run, handed to every device, so its team and score are seen by all.
public class PhotonPlayer {
	public string NickName;
	internal PunTeams.Team team;
	internal int score;
	internal PhotonPlayer(string nickName) { NickName = nickName; }
}

public class PunTeams {
	public enum Team : byte { none, red, blue }
}

public static class TeamExtensions {
	public static PunTeams.Team GetTeam(this PhotonPlayer player) => player.team;
	public static void SetTeam(this PhotonPlayer player, PunTeams.Team team) => player.team = team;
}

public static class ScoreExtensions {
	public static int GetScore(this PhotonPlayer player) => player.score;
	public static void SetScore(this PhotonPlayer player, int score) => player.score = score;
}

public struct PhotonMessageInfo { }

// Writing: collects what SendNext gives. Reading: hands the same values back in order.
public class PhotonStream {
	readonly List<object> values;
	int next;
	public readonly bool isWriting;
	internal PhotonStream(bool writing, List<object> values) { isWriting = writing; this.values = values; }
	public void SendNext(object value) { if (isWriting) values.Add(value); }
	public object ReceiveNext() => next < values.Count ? values[next++] : null;
}

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	internal PhotonPlayer creator; // null for a scene view
	internal Device device;       // the device this view lives on

	// Instantiated: its creator. Scene view: the room's master, or this device's player out of a room.
	public PhotonPlayer owner => creator ?? Home.Master;
	public bool isMine => owner == Home.player;
	PhotonNetwork.Client Home => PhotonNetwork.ClientOf(device ?? Device.Current);

	void Awake() {
		device = Device.Current;
		var c = PhotonNetwork.ClientOf(device);
		if (viewID == 0) {
			if (c.sceneLoads != device.SceneLoads) { c.sceneLoads = device.SceneLoads; c.sceneIds = 0; }
			viewID = ++c.sceneIds;
		}
		c.views.Add(this);
	}

	public void RPC(string method, PhotonTargets target, params object[] args) {
		var c = Home;
		var members = c.room?.members ?? new List<PhotonNetwork.Client> { c };
		foreach (var to in members)
			if (target == PhotonTargets.All || (target == PhotonTargets.Others && to != c) || (target == PhotonTargets.MasterClient && c.room != null && to == members[0]))
				PhotonNetwork.Send(c, to, viewID, method, args);
	}

	public void RPC(string method, PhotonPlayer target, params object[] args) {
		var c = Home;
		foreach (var to in c.room?.members ?? new List<PhotonNetwork.Client> { c })
			if (to.player == target) PhotonNetwork.Send(c, to, viewID, method, args);
	}
}

public static class PhotonNetwork {
	internal class Client {
		public Device dev;
		public PhotonPlayer player;
		public bool connected;
		public Room room;
		public readonly List<PhotonView> views = new List<PhotonView>();
		public int sceneLoads = -1, sceneIds;
		public PhotonPlayer Master => room != null ? room.members[0].player : player;
		public IEnumerable<PhotonView> Live() { views.RemoveAll(v => v == null); return views.ToList(); }
		public PhotonView Find(int id) => Live().FirstOrDefault(v => v.viewID == id);
	}

	internal class Room {
		public string name;
		public byte maxPlayers;
		public readonly List<Client> members = new List<Client>(); // join order; the first is master
		public readonly List<Record> records = new List<Record>(); // live Instantiate calls: what a joiner builds
	}

	internal class Record {
		public int id;
		public string prefab;
		public Vector3 pos;
		public Quaternion rot;
		public PhotonPlayer owner;
	}

	static readonly Dictionary<Device, Client> clients = new Dictionary<Device, Client>();
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
	static int nextViewId = 1000;

	static PhotonNetwork() {
		Device.Resetting += () => { clients.Clear(); rooms.Clear(); nextViewId = 1000; };
		Device.FrameEnded += Serialize;
	}

	internal static Client ClientOf(Device d) {
		if (!clients.TryGetValue(d, out var c))
			clients[d] = c = new Client { dev = d, player = new PhotonPlayer(d.Name) };
		return c;
	}

	static Client Me => ClientOf(Device.Current);

	public static PhotonPlayer player => Me.player;
	public static bool connected => Me.connected;
	public static bool isMasterClient => Me.room != null && Me.room.members[0] == Me;
	public static int countOfPlayers => clients.Values.Count(c => c.connected);
	public static PhotonPlayer[] playerList => Me.room?.members.Select(c => c.player).ToArray() ?? new[] { Me.player };

	public static bool ConnectUsingSettings(string version) { Me.connected = true; return true; }

	public static void Disconnect() {
		Leave(Me);
		Me.connected = false;
	}

	public static bool LeaveRoom() {
		if (Me.room == null) return false;
		Leave(Me);
		return true;
	}

	// Takes effect at the start of this device's next frame, as an answer from a server would.
	public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby lobby) {
		var c = Me;
		if (!c.connected || c.room != null) {
			Debug.LogError("JoinOrCreateRoom failed: " + (c.connected ? "already in a room" : "not connected"));
			return false;
		}
		c.dev.Inbox.Add(() => Join(c, roomName, options ?? new RoomOptions()));
		return true;
	}

	static void Join(Client c, string name, RoomOptions options) {
		if (!c.connected || c.room != null) return;
		if (!rooms.TryGetValue(name, out var room))
			rooms[name] = room = new Room { name = name, maxPlayers = options.MaxPlayers };
		if (room.maxPlayers > 0 && room.members.Count >= room.maxPlayers) {
			Device.Log("room " + name + " is full");
			return;
		}
		room.members.Add(c);
		c.room = room;
		Device.Log("joined room " + name + (room.members[0] == c ? " as master" : ""));
		foreach (var r in room.records.ToList()) Build(c, r);
		foreach (var o in room.members.Where(o => o != c))
			Post(o, () => {
				if (o.room != room) return;
				Device.Log("player " + c.player.NickName + " joined");
				o.dev.Broadcast("OnPhotonPlayerConnected", c.player);
			});
		c.dev.Broadcast("OnJoinedRoom");
	}

	// The leaver's objects go on every device; the leaver also drops the others' (it no longer sees the room).
	static void Leave(Client c) {
		var room = c.room;
		if (room == null) return;
		var all = room.records.Select(r => r.id).ToHashSet();
		RemoveEverywhere(c, room.records.Where(r => r.owner == c.player).Select(r => r.id).ToHashSet());
		room.members.Remove(c);
		c.room = null;
		if (room.members.Count == 0) rooms.Remove(room.name);
		Device.Log("left room " + room.name);
		RemoveViews(c, all);
		foreach (var o in room.members)
			Post(o, () => {
				if (o.room != room) return;
				Device.Log("player " + c.player.NickName + " left");
				o.dev.Broadcast("OnPhotonPlayerDisconnected", c.player);
			});
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) {
		var c = Me;
		var room = c.room;
		if (room == null) {
			Debug.LogError("Failed to instantiate " + prefabName + ": not in a room");
			return null;
		}
		var r = new Record { id = nextViewId++, prefab = prefabName, pos = position, rot = rotation, owner = c.player };
		room.records.Add(r);
		foreach (var o in room.members.Where(o => o != c))
			Post(o, () => { if (o.room == room && room.records.Contains(r)) Build(o, r); });
		return Build(c, r);
	}

	static GameObject Build(Client c, Record r) => c.dev.Instantiate(r.prefab, r.pos, r.rot, root => {
		var view = root.GetComponent<PhotonView>();
		if (view != null) { view.viewID = r.id; view.creator = r.owner; }
	});

	public static void Destroy(GameObject go) {
		if (go == null) return;
		var view = go.GetComponent<PhotonView>();
		if (view == null || !(view.isMine || isMasterClient)) {
			Debug.LogError("Failed to destroy " + go.name + ": " + (view == null ? "no PhotonView" : "not owned by this client and not master"));
			return;
		}
		UnityEngine.Object.Destroy(go);
		RemoveEverywhere(Me, new HashSet<int> { view.viewID });
	}

	public static void DestroyPlayerObjects(PhotonPlayer target) {
		var c = Me;
		var ids = c.Live().Where(v => v.creator == target).Select(v => v.viewID).ToHashSet();
		if (c.room != null) ids.UnionWith(c.room.records.Where(r => r.owner == target).Select(r => r.id));
		RemoveViews(c, ids);
		RemoveEverywhere(c, ids);
	}

	// No RPC is ever sent buffered (src uses no *Buffered target), so the room holds no buffered
	// RPCs of that player to clear; its Instantiate records go with DestroyPlayerObjects.
	public static void RemoveRPCs(PhotonPlayer target) { }

	static void RemoveEverywhere(Client c, HashSet<int> ids) {
		var room = c.room;
		if (room == null || ids.Count == 0) return;
		room.records.RemoveAll(r => ids.Contains(r.id));
		foreach (var o in room.members.Where(o => o != c))
			Post(o, () => { if (o.room == room) RemoveViews(o, ids); });
	}

	// Runs on c's device (Current = c.dev).
	static void RemoveViews(Client c, HashSet<int> ids) {
		foreach (var v in c.Live().Where(v => ids.Contains(v.viewID))) UnityEngine.Object.Destroy(v.gameObject);
	}

	// What one device sends another arrives this many frames later (0.1 s), in the order it was sent.
	const int Latency = 3;

	static void Post(Client to, Action a) => Post(to.dev, a, Latency);
	static void Post(Device d, Action a, int frames) => d.Inbox.Add(frames <= 1 ? a : () => Post(d, a, frames - 1));

	internal static void Send(Client from, Client to, int viewID, string method, object[] args) {
		if (to == from) { Call(to, viewID, method, args); return; }
		var room = from.room;
		Post(to, () => { if (to.room == room) Call(to, viewID, method, args); });
	}

	static void Call(Client c, int viewID, string method, object[] args) {
		var view = c.Find(viewID);
		if (view == null) return;
		bool found = false;
		foreach (var comp in view.gameObject.Components) {
			var m = MethodOf(comp.GetType(), method);
			if (m == null) continue;
			found = true;
			var ps = m.GetParameters();
			if (ps.Length != args.Length) {
				Debug.LogError("RPC " + method + " on view " + viewID + " takes " + ps.Length + " arguments, got " + args.Length);
				continue;
			}
			var a = new object[ps.Length];
			for (int i = 0; i < a.Length; i++) a[i] = Fit(args[i], ps[i].ParameterType);
			m.Invoke(comp, BindingFlags.DoNotWrapExceptions, null, a, null);
		}
		if (!found) Debug.LogError("PhotonView " + viewID + " has no method " + method + " for an RPC");
	}

	static object Fit(object value, Type t) =>
		value == null || t.IsInstanceOfType(value) ? value : t.IsEnum ? Enum.ToObject(t, value) : Convert.ChangeType(value, t);

	static MethodInfo MethodOf(Type type, string name) {
		if (methods.TryGetValue((type, name), out var m)) return m;
		for (var t = type; t != null && m == null; t = t.BaseType)
			m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(x => x.Name == name);
		return methods[(type, name)] = m;
	}

	// End of a device's frame: its own views write their state; the copies on the other devices read it next frame.
	static void Serialize() {
		if (!clients.TryGetValue(Device.Current, out var c) || c.room == null) return;
		var room = c.room;
		foreach (var view in c.Live()) {
			if (view == null || !view.isMine || !view.gameObject.activeInHierarchy) continue;
			var values = new List<object>();
			var info = new PhotonMessageInfo();
			if (!SerializeView(view, new PhotonStream(true, values), info) || values.Count == 0) continue;
			int id = view.viewID;
			foreach (var o in room.members.Where(o => o != c))
				Post(o, () => {
					var copy = o.room == room ? o.Find(id) : null;
					if (copy != null) SerializeView(copy, new PhotonStream(false, values), info);
				});
		}
	}

	// A script that has not started yet (built this frame) is left out: it has nothing set up to write or read with.
	static bool SerializeView(PhotonView view, PhotonStream stream, PhotonMessageInfo info) {
		bool any = false;
		foreach (var comp in view.gameObject.Components) {
			var m = MethodOf(comp.GetType(), "OnPhotonSerializeView");
			if (m == null || m.GetParameters().Length != 2 || comp is UnityEngine.MonoBehaviour b && !b.started) continue;
			m.Invoke(comp, BindingFlags.DoNotWrapExceptions, null, new object[] { stream, info }, null);
			any = true;
		}
		return any;
	}
}
