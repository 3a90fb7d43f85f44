using UnityEngine;
using Photon.Pun;

public class InfiniteWaveSystem : MonoBehaviour
{
    public GameObject[] enemyPrefabs;
    public Transform[] spawnPoints;
    public int currentWave;

    void Update()
    {
        // Online, the master client spawns for both; the others get the enemies over the network.
        if (PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient)
        {
            return;
        }
        foreach (EnemyAI enemy in FindObjectsOfType<EnemyAI>())
        {
            if (!enemy.isDead)
            {
                return;
            }
        }

        // Wave n brings n enemies, taking the prefabs and spawn points in turn.
        currentWave++;
        for (int i = 0; i < currentWave; i++)
        {
            GameObject prefab = enemyPrefabs[i % enemyPrefabs.Length];
            Vector3 position = spawnPoints[i % spawnPoints.Length].position;
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Instantiate(prefab.name, position, Quaternion.identity);
            }
            else
            {
                Instantiate(prefab, position, Quaternion.identity);
            }
        }
    }
}
