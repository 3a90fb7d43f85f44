// Stand-in for Photon PUN (Photon.Pun.PhotonNetwork): one client on a loopback; the example plays the server through the hooks below.
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        internal static readonly List<Player> players = new List<Player>();
        internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        internal static int lastViewID;
        public static bool IsConnected { get; private set; }
        public static bool InRoom => LocalPlayer != null;
        public static Player LocalPlayer { get; private set; }
        public static string NickName { get; set; }
        public static Player[] PlayerList => players.ToArray();
        public static bool IsMasterClient => InRoom && LocalPlayer.IsMasterClient;
        public static double Time => UnityEngine.Time.time;
        public static bool ConnectUsingSettings() => IsConnected = true;
        public static bool LeaveRoom()
        {
            players.Clear();
            LocalPlayer = null;
            return true;
        }
        public static void Disconnect()
        {
            LeaveRoom();
            IsConnected = false;
        }
        public static PhotonView GetPhotonView(int viewID) => views.TryGetValue(viewID, out var v) && v != null ? v : null;
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) =>
            InstantiateFor(InRoom ? LocalPlayer.ActorNumber : 0, prefabName, position, rotation);
        // The server's part: this client is in a room as that actor, alone.
        public static void JoinRoom(int localActor, string localNick)
        {
            IsConnected = true;
            NickName = localNick;
            players.Clear();
            players.Add(LocalPlayer = new Player(localActor, localNick));
        }
        // The server's part: another player enters.
        public static void AddPlayer(int actor, string nick)
        {
            var p = new Player(actor, nick);
            players.Add(p);
            players.Sort((a, b) => a.ActorNumber - b.ActorNumber);
            Raise(c => c.OnPlayerEnteredRoom(p));
        }
        // The server's part: another player leaves.
        public static void RemovePlayer(int actor)
        {
            var p = players.Find(x => x.ActorNumber == actor);
            if (p == null) return;
            players.Remove(p);
            Raise(c => c.OnPlayerLeftRoom(p));
        }
        // The server's part: a network Instantiate, by the other client when ownerActor is theirs.
        public static GameObject InstantiateFor(int ownerActor, string prefabName, Vector3 position, Quaternion rotation)
        {
            var prefab = Resources.Load(prefabName) as GameObject;
            var pv = prefab.GetComponent<PhotonView>();
            if (pv == null) return Object.Instantiate(prefab, position, rotation);
            // Set on the prefab for the copy, so the clone has its id and owner before anything wakes.
            int id = pv.viewID, owner = pv.ownerActor;
            pv.viewID = ++lastViewID;
            pv.ownerActor = ownerActor;
            var go = Object.Instantiate(prefab, position, rotation);
            pv.viewID = id;
            pv.ownerActor = owner;
            return go;
        }
        static void Raise(System.Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (var c in Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                if (c.enabled && c.gameObject.activeInHierarchy) call(c);
        }
    }
}
