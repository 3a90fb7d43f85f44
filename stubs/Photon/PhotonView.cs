// Stand-in for Photon PUN (Photon.Pun): PhotonView with RPCs run by reflection, and the Pun base classes.
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        // Serialized so that InstantiateFor can hand them to a clone before it wakes.
        [SerializeField] internal int viewID, ownerActor;
        public int ViewID => viewID;
        public int OwnerActorNr => ownerActor;
        // Owner 0 is a scene object, owned by the master client; offline every view is mine.
        public bool IsMine => !PhotonNetwork.IsConnected || (ownerActor == 0 ? PhotonNetwork.IsMasterClient
            : PhotonNetwork.InRoom && PhotonNetwork.LocalPlayer.ActorNumber == ownerActor);
        void Awake()
        {
            if (viewID == 0) viewID = ++PhotonNetwork.lastViewID;
            PhotonNetwork.views[viewID] = this;
        }
        void OnDestroy()
        {
            if (PhotonNetwork.views.TryGetValue(viewID, out var v) && (object)v == this) PhotonNetwork.views.Remove(viewID);
        }
        // Loopback: delivered at once when the target includes this client (always when offline).
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered
                || target == RpcTarget.MasterClient && PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient) return;
            Receive(methodName, parameters);
        }
        // The server's part: an RPC arriving from the other client, whatever its target.
        public void Receive(string methodName, params object[] args)
        {
            foreach (var c in GetComponents<MonoBehaviour>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == methodName && m.IsDefined(typeof(PunRPC), true))
                        m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }
    public static class PunExtensions
    {
        public static PhotonView GetPhotonView(this GameObject go) => go != null ? go.GetComponent<PhotonView>() : null;
    }
}
