// Stand-in for the multiplayer service's networked object (PhotonView, PunRPC, PhotonTargets, Photon.MonoBehaviour, PUN).
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public int ownerId;

    public static PhotonView Get(Component component) => component.GetComponent<PhotonView>();
    public static PhotonView Get(GameObject gameObj) => gameObj.GetComponent<PhotonView>();

    // A scene object (owner 0) belongs to the master client.
    public bool isMine => ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient);
    /// <summary>
    /// This gives null for any owner other than the local player, unlike PUN, which finds the owner
    /// by ID.
    /// </summary>
    public PhotonPlayer owner => ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
        if (PhotonNetwork.room == null) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all."); return; }
        // This client is the only one in the room, and its master.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        // Every target that includes this client runs the method at once, including the ViaServer
        // and Buffered ones. PUN sends those through the server or keeps them for players who join
        // later.
        Execute(methodName, parameters ?? new object[0]);
    }

    void Execute(string methodName, object[] args)
    {
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (Type t = mb.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    x => x.Name == methodName && x.IsDefined(typeof(PunRPC), true) && Fits(x.GetParameters(), args));
                if (m == null) continue;
                found = true;
                object[] call = args;
                if (m.GetParameters().Length > args.Length) { call = new object[args.Length + 1]; args.CopyTo(call, 0); call[args.Length] = info; }
                object result = null;
                try { result = m.Invoke(mb, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
                break;
            }
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] property that takes " + args.Length + " argument(s).");
    }

    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        int n = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? ps.Length - 1 : ps.Length;
        if (n != args.Length) return false;
        for (int i = 0; i < n; i++)
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
        return true;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;
    public PhotonMessageInfo(PhotonPlayer player, double time, PhotonView view) { sender = player; timestamp = time; photonView = view; }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => PhotonView.Get(this);
    }
}
