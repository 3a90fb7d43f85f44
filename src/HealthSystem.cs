/*
 * Holds a unit's health; damage clamps it at zero, and only the hit that reaches zero sends Death,
 * since later hits return early.
 */
using UnityEngine;

public class HealthSystem : MonoBehaviour
{
    public int MaxHp = 100;
    public int CurrentHp = 100;
    public int DefaultMaxHp = 100;

    public void SubstractHealth(int damage)
    {
        if (CurrentHp <= 0) return;
        CurrentHp = damage >= CurrentHp ? 0 : CurrentHp - damage;
        // EnemyAI.Death and PlayerCombat.Death take it from here.
        if (CurrentHp == 0) gameObject.SendMessage("Death");
    }
}
