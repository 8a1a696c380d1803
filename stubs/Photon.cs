// Stand-in for the Photon PUN client and its cloud server, run in process. The one client here is
// the local player; the host plays the other clients through PhotonCloud.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: a missing key reads null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; TryGetValue(key, out value); return value; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum CloudRegionCode { eu, us, asia, jp, au }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public class PunRPC : Attribute { }
public class TypedLobby { }
public class PhotonMessageInfo { }
public class ServerSettings { public CloudRegionCode PreferredRegion; }

public class PhotonPlayer
{
    public int ID;
    public string name = "";
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
    public bool isLocal { get { return this == PhotonNetwork.player; } }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable properties)
    {
        foreach (KeyValuePair<object, object> p in properties) customProperties[p.Key] = p.Value;
    }
}

public class RoomInfo
{
    public string name;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
    public byte maxPlayers;
    public bool open = true, visible = true;
    public string[] propertiesListedInLobby = new string[0];
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    public int playerCount { get { return players.Count; } }
}

public class Room : RoomInfo { }

public class RoomOptions
{
    public bool cleanupCacheOnLeave, isOpen = true, isVisible = true;
    public byte maxPlayers;
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class PhotonStream
{
    internal List<object> values = new List<object>();
    int next;
    public bool isWriting;
    public void SendNext(object value) { values.Add(value); }
    public object ReceiveNext() { return values[next++]; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;
    internal object[] sent;
    public bool isMine { get { return owner == PhotonNetwork.player; } }

    /// <summary>Runs the [PunRPC] method of that name on this object's behaviours (one client: one copy).</summary>
    public void RPC(string methodName, PhotonTargets targets, params object[] parameters)
    {
        foreach (Component c in gameObject.components.ToArray())
        {
            var m = c.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m != null && m.IsDefined(typeof(PunRPC), true)) Runtime.Call(c, methodName, parameters);
        }
    }

    internal void Serialize(PhotonStream stream)
    {
        foreach (Component c in gameObject.components.ToArray()) Runtime.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }
}

public static class PhotonNetwork
{
    public static ConnectionState connectionState = ConnectionState.Disconnected;
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static PhotonPlayer player = new PhotonPlayer { ID = 1 };
    public static Room room;
    public static bool isMessageQueueRunning = true;
    static List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

    /// <summary>A server message, handled from the next frame on.</summary>
    internal static void Later(Action message) { queue.Add(new KeyValuePair<int, Action>(Runtime.frameCount, message)); }

    public static bool connected { get { return connectionState == ConnectionState.Connected; } }
    public static string playerName { get { return player.name; } set { player.name = value; } }
    public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new PhotonPlayer[0]; } }
    public static int countOfRooms { get { return PhotonCloud.rooms.Count; } }
    public static int countOfPlayersInRooms { get { int n = 0; foreach (Room r in PhotonCloud.rooms) n += r.playerCount; return n; } }
    public static int countOfPlayers { get { return countOfPlayersInRooms + (connected && room == null ? 1 : 0); } }

    public static void ConnectUsingSettings(string gameVersion)
    {
        connectionState = ConnectionState.Connecting;
        Later(() => { connectionState = ConnectionState.Connected; Runtime.Send("OnJoinedLobby"); });
    }

    public static void Disconnect()
    {
        connectionState = ConnectionState.Disconnecting;
        Later(() => { LeaveCurrentRoom(); connectionState = ConnectionState.Disconnected; });
    }

    public static int GetPing() { return 0; }

    public static RoomInfo[] GetRoomList()
    {
        return connected ? PhotonCloud.rooms.FindAll(r => r.visible).ToArray() : new RoomInfo[0];
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        Later(() =>
        {
            Room r = PhotonCloud.rooms.Find(x => x.name == roomName);
            if (r == null)
            {
                r = new Room { name = roomName, maxPlayers = options.maxPlayers, open = options.isOpen, visible = options.isVisible };
                if (options.customRoomProperties != null) r.customProperties = options.customRoomProperties;
                if (options.customRoomPropertiesForLobby != null) r.propertiesListedInLobby = options.customRoomPropertiesForLobby;
                PhotonCloud.rooms.Add(r);
            }
            else if (!r.open || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers))
            {
                Runtime.Send("OnPhotonJoinRoomFailed");
                return;
            }
            r.players.Add(player);
            room = r;
            Runtime.Send("OnJoinedRoom");
        });
        return connected;
    }

    public static bool LeaveRoom()
    {
        Later(() => { LeaveCurrentRoom(); Runtime.Send("OnLeftRoom"); Runtime.Send("OnJoinedLobby"); });
        return room != null;
    }

    static void LeaveCurrentRoom()
    {
        if (room == null) return;
        room.players.Remove(player);
        if (room.playerCount == 0) PhotonCloud.rooms.Remove(room);
        room = null;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return PhotonCloud.Spawn(player, prefabName, position, rotation);
    }

    public static void Destroy(GameObject go) { UnityEngine.Object.Destroy(go); }

    internal static void Clear() { queue.Clear(); }

    /// <summary>Each frame: the waiting server messages, then the state of the views we own.</summary>
    internal static void Tick()
    {
        if (!isMessageQueueRunning) return;
        List<KeyValuePair<int, Action>> now = queue.FindAll(m => m.Key < Runtime.frameCount);
        queue.RemoveAll(m => m.Key < Runtime.frameCount);
        foreach (KeyValuePair<int, Action> m in now) m.Value();
        foreach (Component c in Runtime.ActiveComponents())
        {
            PhotonView view = c as PhotonView;
            if (view == null || !view.isMine) continue;
            PhotonStream stream = new PhotonStream { isWriting = true };
            view.Serialize(stream);
            view.sent = stream.values.ToArray();
        }
    }
}

/// <summary>The host's side of the cloud: the other clients, their rooms, objects and state.</summary>
public static class PhotonCloud
{
    internal static List<Room> rooms = new List<Room>();
    static int lastPlayerID = 1, lastViewID;

    public static Room AddRoom(string name, ExitGames.Client.Photon.Hashtable properties, int maxPlayers, int players)
    {
        Room r = new Room { name = name, customProperties = properties, maxPlayers = (byte)maxPlayers };
        for (int i = 0; i < players; i++) r.players.Add(new PhotonPlayer { ID = ++lastPlayerID, name = name + " player " + (i + 1) });
        rooms.Add(r);
        return r;
    }

    public static PhotonPlayer AddPlayer(string name, ExitGames.Client.Photon.Hashtable properties)
    {
        PhotonPlayer p = new PhotonPlayer { ID = ++lastPlayerID, name = name };
        p.SetCustomProperties(properties);
        PhotonNetwork.room.players.Add(p);
        return p;
    }

    public static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position)
    {
        return Spawn(owner, prefabName, position, Quaternion.identity);
    }

    internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.viewID = ++lastViewID;
        view.owner = owner;
        return go;
    }

    /// <summary>Brings another client's state for its view; it is read on the next frame.</summary>
    public static void Send(PhotonView view, params object[] values)
    {
        PhotonNetwork.Later(() =>
        {
            PhotonStream stream = new PhotonStream();
            stream.values.AddRange(values);
            if (view) view.Serialize(stream);
        });
    }

    /// <summary>The state that our view last sent.</summary>
    public static object[] Received(PhotonView view) { return view.sent; }

    public static void Reset()
    {
        rooms.Clear();
        PhotonNetwork.Clear();
        PhotonNetwork.room = null;
        PhotonNetwork.connectionState = ConnectionState.Disconnected;
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.player = new PhotonPlayer { ID = 1 };
        lastPlayerID = 1;
        lastViewID = 0;
    }
}
