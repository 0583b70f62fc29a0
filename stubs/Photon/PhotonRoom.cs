// Stand-in for the multiplayer service's players, rooms, lobbies, property table, stream and transform sync (PUN, ExitGames.Client.Photon).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhotonPlayer
{
    public string name = "";
    public int ID = -1;
    public readonly bool isLocal;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
    internal PhotonPlayer(bool isLocal) { this.isLocal = isLocal; }
    /// <summary>
    /// Only the local player can ever be master here, while PUN reports a remote player as master
    /// when it holds that role in the room.
    /// </summary>
    public bool isMasterClient => isLocal && PhotonNetwork.isMasterClient;
    public override string ToString() => string.Format("#{0:00} '{1}'{2}", ID, name, isMasterClient ? "(master)" : "");
}

public class RoomInfo
{
    public string name;
    public int playerCount, maxPlayers;
    public bool open, visible;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
}

public class Room : RoomInfo
{
    internal Room(string roomName, RoomOptions options)
    {
        name = roomName; playerCount = 1; maxPlayers = options.maxPlayers; open = options.isOpen; visible = options.isVisible;
        if (options.customRoomProperties != null)
            foreach (DictionaryEntry e in options.customRoomProperties) customProperties[e.Key] = e.Value;
    }
}

public class RoomOptions
{
    public int maxPlayers;
    public bool isVisible = true, isOpen = true;
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }
public enum MatchmakingMode { FillRoom, SerialMatching, RandomMatching }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout, InvalidAuthentication }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby(null, LobbyType.Default);
    public string Name;
    public LobbyType Type;
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int next;
    public PhotonStream(bool write, object[] incomingData) { isWriting = write; if (incomingData != null) data.AddRange(incomingData); }
    public bool isWriting { get; }
    /// <summary>
    /// This stub adds the object even when the stream is reading, whereas PUN logs an error and
    /// drops the write.
    /// </summary>
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => data[next++];
}

public class PhotonTransformView : MonoBehaviour
{
    Vector3 speed;
    float turnSpeed;
    /// <summary>
    /// The values are only stored in this stub, while PUN's view uses them to extrapolate the
    /// movement of remote copies.
    /// </summary>
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed) { this.speed = speed; this.turnSpeed = turnSpeed; }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] { get => TryGetValue(key, out object v) ? v : null; set => base[key] = value; }
        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> kv in (Dictionary<object, object>)this) yield return new DictionaryEntry(kv.Key, kv.Value);
        }
    }
}
