using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using DG.Tweening;
using ExitGames.Client.Photon;

public class UnitState : MonoBehaviourPunCallbacks, IPunObservable
{
    public UNITSTATE currentState;
	public int playerNumber;

    public void SetState(UNITSTATE state)
    {
        currentState = state;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)  //Kall foar mig
        {
            //Sync f makahnga saker.
            stream.SendNext(currentState);  //Kall foar mig
        }
        else //Kall foar dig
        {
            // Reads must mirror the writes in count, order and type, or the cast fails; only
            // currentState is synced.
            currentState = (UNITSTATE)stream.ReceiveNext();
        }
    }
}
