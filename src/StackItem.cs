/*
 * An inventory item: its name, HUD icon and count.
 */
using UnityEngine;

[System.Serializable]
public class StackItem
{
    public string name;
    public Sprite icon;
    public int amount = 1;
}
