/*
 * Adds its item to the hero's inventory and redraws the HUD slots.
 */
using UnityEngine;

public class WeaponPickup : Pickup
{
    public StackItem item;

    protected override void Give(GameObject hero)
    {
        var inventory = hero.GetComponent<Inventory>();
        inventory.items.Add(item);
        inventory.Reinitialize();
    }
}
