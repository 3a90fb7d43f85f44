/*
 * Restores amount health, capped at MaxHp: 90 health plus 50 gives 100.
 */
using UnityEngine;

public class HealthPickup : Pickup
{
    public int amount = 50;

    protected override void Give(GameObject hero)
    {
        var hs = hero.GetComponent<HealthSystem>();
        hs.CurrentHp = Mathf.Min(hs.MaxHp, hs.CurrentHp + amount);
    }
}
