// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon): the plain types.
using System.Collections.Generic;
using Photon.Pun;
namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class PunRPC : System.Attribute { }
    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }
    public class PhotonStream
    {
        readonly List<object> data = new List<object>();
        int read;
        public PhotonStream(bool isWriting, object[] incoming = null)
        {
            IsWriting = isWriting;
            if (incoming != null) data.AddRange(incoming);
        }
        public bool IsWriting { get; }
        public bool IsReading => !IsWriting;
        public void SendNext(object obj) => data.Add(obj);
        public object ReceiveNext() => data[read++];
        public object[] ToArray() => data.ToArray();
    }
    public struct PhotonMessageInfo
    {
        public readonly Photon.Realtime.Player Sender;
        public readonly double timestamp;
        public PhotonMessageInfo(Photon.Realtime.Player sender, double timestamp) { Sender = sender; this.timestamp = timestamp; }
    }
}
namespace Photon.Realtime
{
    public class Player
    {
        internal Player(int actorNumber, string nickName) { ActorNumber = actorNumber; NickName = nickName; }
        public int ActorNumber { get; }
        public string NickName { get; set; }
        public bool IsLocal => this == PhotonNetwork.LocalPlayer;
        /// <summary>
        /// Master is the first listed player, the lowest actor after AddPlayer's sort; in Photon
        /// the server picks it and SetMasterClient can change it.
        /// </summary>
        public bool IsMasterClient => PhotonNetwork.players.Count > 0 && PhotonNetwork.players[0] == this;
    }
}
namespace ExitGames.Client.Photon
{
    // The scripts only import this namespace.
    static class Imported { }
}
