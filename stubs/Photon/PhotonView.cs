// Stand-in of Photon PUN (see README.md): PhotonView (view ids, instantiation data, ownership, RPCs run on
// this client), the Photon.MonoBehaviour / PunBehaviour bases, [PunRPC], PhotonStream and Extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.Host;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    /// <summary>The callbacks the scripts override; Photon calls them by name on every active script.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Only five callbacks are declared here, while PUN's PunBehaviour has an empty virtual
        /// method for each of its callbacks, such as OnJoinedRoom.
        /// </summary>
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

/// <summary>
/// This struct is empty, unlike PUN's PhotonMessageInfo, which carries the sender, the timestamp
/// and the photonView.
/// </summary>
public struct PhotonMessageInfo { }

public class PhotonView : Photon.MonoBehaviour
{
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static int lastViewId;
    // Set by PhotonNetwork.Instantiate around Object.Instantiate: the next copies made take an id and the data.
    internal static int pendingViews, pendingOwner;
    internal static object[] pendingData;

    [NonSerialized] int id;
    [NonSerialized] internal int ownerId;
    [NonSerialized] object[] data;
    public ViewSynchronization synchronization;
    public List<Component> ObservedComponents = new List<Component>();

    static PhotonView() { Runtime.ResetHooks += () => { views.Clear(); lastViewId = 0; pendingViews = 0; pendingData = null; }; }

    public PhotonView()
    {
        if (pendingViews <= 0) return;
        pendingViews--;
        Allocate();
        ownerId = pendingOwner;
        data = pendingData;
    }

    void Allocate()
    {
        id = ++lastViewId;
        views[id] = this;
    }

    /// <summary>A view not made by PhotonNetwork.Instantiate (a scene object or a plain copy) gets a new id when first asked.</summary>
    public int viewID { get { if (id == 0) Allocate(); return id; } }
    public object[] instantiationData { get { return data; } }
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient; } }

    public static PhotonView Find(int viewID)
    {
        PhotonView v;
        return views.TryGetValue(viewID, out v) && v ? v : null;
    }

    internal void Unregister()
    {
        PhotonView v;
        if (id != 0 && views.TryGetValue(id, out v) && ReferenceEquals(v, this)) views.Remove(id);
    }

    void OnDestroy() { Unregister(); }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!InRoom(methodName)) return;
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.MasterClient:
                // When this client is not the master, nothing happens here, whereas PUN sends the
                // call to the master client.
                if (PhotonNetwork.isMasterClient) ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                // Online the server echoes it back; offline it runs at once.
                if (PhotonNetwork.offlineMode) ExecuteRpc(methodName, parameters);
                else PhotonNetwork.Later(() => { if (this) ExecuteRpc(methodName, parameters); });
                break;
            // Others / OthersBuffered: only remote clients run it, and no remote client runs in this process.
        }
    }

    /// <summary>
    /// Only a target equal to the local player runs here; PUN would send the call to any other
    /// player, but this does nothing.
    /// </summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!InRoom(methodName)) return;
        if (targetPlayer == null) Debug.LogError("RPC - Null target player for method '" + methodName + "'.");
        else if (targetPlayer == PhotonNetwork.player) ExecuteRpc(methodName, parameters);
    }

    bool InRoom(string methodName)
    {
        if (PhotonNetwork.room != null) return true;
        Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        return false;
    }

    /// <summary>Calls the [PunRPC] method of that name (most-derived declaration, private ones of base classes
    /// included) on every script of this object, active or not, whose parameters take these arguments.</summary>
    void ExecuteRpc(string methodName, object[] args)
    {
        args = args ?? new object[0];
        bool found = false;
        foreach (UnityEngine.MonoBehaviour mb in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = FindRpc(mb.GetType(), methodName, args);
            if (m == null) continue;
            found = true;
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (result is IEnumerator routine) mb.StartCoroutine(routine);
        }
        if (!found)
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: "
                + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
    }

    static MethodInfo FindRpc(Type type, string name, object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name || !m.IsDefined(typeof(PunRPC), true)) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                bool match = true;
                for (int i = 0; i < ps.Length && match; i++)
                    match = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (match) return m;
            }
        return null;
    }
}

/// <summary>What OnPhotonSerializeView reads or writes: values in order.</summary>
public class PhotonStream
{
    readonly bool write;
    readonly List<object> data;
    int next;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get { return write; } }

    /// <summary>
    /// This stream serializes only int, bool and string, and has no SendNext or ReceiveNext, which
    /// PUN's PhotonStream provides.
    /// </summary>
    public void Serialize(ref int value) { Serialize<int>(ref value); }
    public void Serialize(ref bool value) { Serialize<bool>(ref value); }
    public void Serialize(ref string value) { Serialize<string>(ref value); }

    void Serialize<T>(ref T value)
    {
        if (write) data.Add(value);
        else if (next < data.Count) value = (T)data[next++];
    }
}

public static class Extensions
{
    /// <summary>
    /// This lacks the `this` modifier, so it cannot be called as a Vector3 extension method the way
    /// PUN's AlmostEquals can.
    /// </summary>
    public static bool AlmostEquals(Vector3 target, Vector3 second, float sqrMagnitudePrecision)
    {
        return (target - second).sqrMagnitude < sqrMagnitudePrecision;
    }
}
