/*
 * One wave: its enemies, and the area a player enters to start them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyWave
{
    public List<GameObject> EnemyList = new List<GameObject>();
    public BoxCollider AreaCollider;
}
