/*
 * Runs the waves in order: while a wave's area collider is enabled, the first player found inside
 * its bounds activates its enemies, and the wave ends when its list empties; after the last wave
 * the LevelComplete menu is shown. The lists shrink through the EnemyActions.OnUnitDestroy event,
 * subscribed only while this component is enabled.
 */
using UnityEngine;

public class EnemyWaveSystem : MonoBehaviour
{
    public EnemyWave[] EnemyWaves;
    public int currentWave;
    bool waveStarted;
    bool levelComplete;

    void OnEnable()
    {
        EnemyActions.OnUnitDestroy += OnUnitDestroy;
    }

    void OnDisable()
    {
        EnemyActions.OnUnitDestroy -= OnUnitDestroy;
    }

    void Update()
    {
        if (levelComplete)
        {
            return;
        }
        // Also true at once when EnemyWaves is empty; levelComplete keeps the menu from being
        // shown again every frame.
        if (currentWave >= EnemyWaves.Length)
        {
            levelComplete = true;
            FindObjectOfType<UIManager>().ShowMenu("LevelComplete");
            return;
        }

        // An emptied wave (all beaten, or cleared by LevelController for a checkpoint) moves on.
        EnemyWave wave = EnemyWaves[currentWave];
        if (wave.EnemyList.Count == 0)
        {
            currentWave++;
            waveStarted = false;
            return;
        }
        if (waveStarted || !wave.AreaCollider.enabled)
        {
            return;
        }

        foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (wave.AreaCollider.bounds.Contains(player.transform.position))
            {
                waveStarted = true;
                foreach (GameObject enemy in wave.EnemyList)
                {
                    enemy.SetActive(true);
                }
                EnemyManager.getActiveEnemies();
                return;
            }
        }
    }

    void OnUnitDestroy(GameObject unit)
    {
        // Checked against every wave; removing a unit a list doesn't hold changes nothing.
        foreach (EnemyWave wave in EnemyWaves)
        {
            wave.EnemyList.Remove(unit);
        }
    }
}
