/*
 * Spawns the local player for a two-player Photon match and starts the level once both clients
 * have spawned. Each client instantiates its own networked player, points the camera at it and
 * sends a buffered SpawnPlayer RPC through the server. Every client counts these calls, and the
 * second one closes the waiting menu, shows the HUD and collects both players by owner actor
 * number. It then either enables the infinite wave system or activates the enemy wave system and
 * splits its EnemyAI targets between the two players.
 */
using UnityEngine;
using Photon.Pun;

public class MultiplayerSpawn : MonoBehaviourPunCallbacks
{
    public GameObject[] playerPrefabs;
    public Transform[] playerSpawnPoints;

    public GameObject[] players = new GameObject[2];

    /// <summary>
    /// Counts SpawnPlayer calls received on this client, its own included.
    /// </summary>
    private int playersSpawned = 0;

    public LevelController levelController;

    public GameObject enemyWaveSystem;




    // Start is called before the first frame update
    void Start()
    {
        UIManager UIManager = FindObjectOfType<UIManager>();
        // The prefab is looked up by the name of the saved selection, and actor numbers start at
        // 1, so actor 1 spawns at point 0 and actor 2 at point 1.
        UIManager.ShowMenu("WaitForPlayer");
        //Spawn Player
        GameObject playerObj = PhotonNetwork.Instantiate(playerPrefabs[SaveController.mpPlayerSelected].name,
            playerSpawnPoints[PhotonNetwork.LocalPlayer.ActorNumber-1].position, Quaternion.identity);

        playerObj.name = PhotonNetwork.NickName;
        CameraFollow camera = FindObjectOfType<CameraFollow>();
        camera.target = playerObj.transform;
        // AllBufferedViaServer runs the call on every client, this one included, and keeps it for
        // clients that join later, so the client that joins second still counts the first call.
        photonView.RPC("SpawnPlayer", RpcTarget.AllBufferedViaServer);


    }

    [PunRPC]
    void SpawnPlayer()
    {
        playersSpawned++;


        // The test is == 2, so any later call does not rerun the setup.
        if (playersSpawned == 2)
        {

            UIManager UIManager = FindObjectOfType<UIManager>();
            UIManager.CloseMenu("WaitForPlayer");
            UIManager.ShowMenu("HUD");

            GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");


            foreach(GameObject playerObj in playerObjects)
            {
                // Only networked player objects are collected, each at its owner's actor number,
                // so players[0] is actor 1's hero on both clients whatever the scene search order.
                if (playerObj.GetPhotonView() != null)
                {
                    players[playerObj.GetPhotonView().OwnerActorNr - 1] = playerObj;
                }
            }

            //Start InfiniteWaveSystem
            if (levelController.levelType == LevelType.INFINITE)
            {
                InfiniteWaveSystem infiniteWaveSystem = FindObjectOfType<InfiniteWaveSystem>();
                infiniteWaveSystem.enabled = true;
            }
            else
            {
                enemyWaveSystem.SetActive(true);


                // The count runs over every wave in list order: even counts target players[0] and
                // odd ones players[1], so the first and third EnemyAI chase player one and the
                // second chases player two; enemies without EnemyAI are skipped and do not advance
                // it.
                SaveController.storyMPPlayers = 0;
                EnemyWaveSystem eWaveSystem = enemyWaveSystem.GetComponent<EnemyWaveSystem>();

                for (int i = 0; i < eWaveSystem.EnemyWaves.Length; i++)
                {
                    foreach (GameObject enemy in eWaveSystem.EnemyWaves[i].EnemyList)
                    {
                        if (enemy.GetComponent<EnemyAI>() != null)
                        {
                            if (SaveController.storyMPPlayers % 2 == 0)
                            {
                                enemy.GetComponent<EnemyAI>().target = players[0];
                            }
                            else
                            {
                                enemy.GetComponent<EnemyAI>().target = players[1];
                            }
                            SaveController.storyMPPlayers++;
                        }
                    }
                }

            }



        }
    }

}
