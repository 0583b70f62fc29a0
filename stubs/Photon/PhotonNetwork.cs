// Stand-in for the multiplayer service's client (PhotonNetwork, PUN): its offline mode and a one-client cloud.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
    enum State { Disconnected, Connecting, Connected }
    static State state;
    static bool offline;
    static int gen, lastViewId;
    static PhotonHandler handler;
    static readonly List<(float at, int gen, Action act)> queue = new List<(float, int, Action)>();

    public static NetworkingPeer networkingPeer { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }
    public static int sendRate, sendRateOnSerialize, QuickResends, MaxResendsBeforeDisconnect;

    static PhotonNetwork() { Clear(); EngineHost.Resetting += Clear; }

    static void Clear()
    {
        state = State.Disconnected; offline = false; gen++; lastViewId = 0; handler = null; queue.Clear();
        networkingPeer = new NetworkingPeer(); player = new PhotonPlayer(true); room = null;
        sendRate = 20; sendRateOnSerialize = 10; QuickResends = 0; MaxResendsBeforeDisconnect = 5;
    }

    public static bool connected => offline || state == State.Connected;
    public static bool isMasterClient => offline || room != null;
    public static double time => Time.time;
    public static string playerName { get => player.name; set => player.name = value; }
    public static PhotonPlayer[] otherPlayers => new PhotonPlayer[0];
    public static int countOfRooms => state == State.Connected && room != null ? 1 : 0;
    public static RoomInfo[] GetRoomList() => countOfRooms == 1 && room.visible ? new RoomInfo[] { room } : new RoomInfo[0];
    public static int GetPing() => 1;
    public static void SendOutgoingCommands() { }

    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            if (state != State.Disconnected) { state = State.Disconnected; gen++; }
            offline = value; room = null; player.ID = -1;
            if (value) Send("OnConnectedToMaster");
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != State.Disconnected) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state); return false; }
        if (offline) Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        offline = false; room = null; player.ID = -1; state = State.Connecting; gen++;
        Later(() => { state = State.Connected; Send("OnConnectedToMaster"); });
        return true;
    }

    public static void Disconnect()
    {
        bool wasOffline = offline;
        if (!wasOffline && state == State.Disconnected) return;
        offline = false; room = null; player.ID = -1; state = State.Disconnected; gen++;
        if (wasOffline) Send("OnDisconnectedFromPhoton"); else Later(() => Send("OnDisconnectedFromPhoton"));
    }

    public static bool CreateRoom(string roomName) => CreateRoom(roomName, null, null);
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => Enter("CreateRoom", roomName, roomOptions);
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => Enter("JoinOrCreateRoom", roomName, roomOptions);
    // Online, the only rooms are the ones this client is in, so there is nothing to join.
    public static bool JoinRoom(string roomName) => offline ? Enter("JoinRoom", roomName, null) : Fail("JoinRoom", "OnPhotonJoinRoomFailed");
    public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
        => offline ? Enter("JoinRandomRoom", null, null) : Fail("JoinRandomRoom", "OnPhotonRandomJoinFailed");

    public static bool LeaveRoom()
    {
        if (room == null) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return false; }
        room = null; player.ID = -1;
        // Online the client goes back to the master server after leaving.
        if (offline) Send("OnLeftRoom"); else Later(() => { Send("OnLeftRoom"); Later(() => Send("OnConnectedToMaster")); });
        return true;
    }

    static bool Ready(string op)
    {
        if (room == null && (offline || state == State.Connected)) return true;
        Debug.LogError(op + " failed. " + (room != null ? "Client is already in a room." : "Client is not connected to the master server."));
        return false;
    }

    static bool Enter(string op, string roomName, RoomOptions options)
    {
        if (!Ready(op)) return false;
        Action enter = () =>
        {
            room = new Room(roomName ?? Guid.NewGuid().ToString(), options ?? new RoomOptions());
            player.ID = 1;
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        };
        if (offline) enter(); else Later(enter);
        return true;
    }

    static bool Fail(string op, string callback)
    {
        if (!Ready(op)) return false;
        Later(() => Send(callback));
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (room == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null) { Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]."); return null; }
        int first = player.ID * 1000 + lastViewId + 1;
        lastViewId += Own(prefab, first);
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        Own(go, first);
        return go;
    }

    static int Own(GameObject go, int firstId)
    {
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length; i++) { views[i].viewID = firstId + i; views[i].ownerId = player.ID; }
        return views.Length;
    }

    public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

    // The service's callbacks go to every active script that has the method.
    static void Send(string callback)
    {
        var targets = new List<GameObject>();
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (mb && !targets.Contains(mb.gameObject)) targets.Add(mb.gameObject);
        foreach (GameObject go in targets)
            if (go) go.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
    }

    // Server answers arrive on a later frame, delivered by the hidden PhotonMono object.
    static void Later(Action act)
    {
        if (!handler)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
        queue.Add((Time.time, gen, act));
    }

    internal static void RunQueued()
    {
        float now = Time.time;
        var due = queue.FindAll(q => q.at < now);
        queue.RemoveAll(q => q.at < now);
        foreach (var q in due) if (q.gen == gen) q.act();
    }
}

public class NetworkingPeer
{
    public int SentCountAllowance = 5;
    public List<string> AvailableRegions;
    public string CloudRegion;
}

class PhotonHandler : MonoBehaviour
{
    void Update() => PhotonNetwork.RunQueued();
}
