/*
 * Holds a shared list of living enemies, rebuilt by getActiveEnemies; EnemyAI.Death takes each
 * dying enemy out of it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EnemyManager
{
    public static List<GameObject> enemyList = new List<GameObject>();

    public static void getActiveEnemies()
    {
        enemyList.Clear();
        // Finds only active enemies, so wave enemies not yet switched on stay out of the list.
        foreach (EnemyAI enemy in Object.FindObjectsOfType<EnemyAI>())
        {
            if (!enemy.isDead)
            {
                enemyList.Add(enemy.gameObject);
            }
        }
    }

    public static void setAgressive(GameObject enemy)
    {
        enemy.GetComponent<EnemyAI>().enemyTactic = ENEMYTACTIC.AGGRESSIVE;
    }
}
