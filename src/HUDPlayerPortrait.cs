/*
 * On start, swaps the portrait image for the globally stored HUD portrait, leaving it unchanged
 * when either is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDPlayerPortrait : MonoBehaviour
{
    public Image playerPortrait;

    private void Start()
    {
        if (playerPortrait && GlobalPlayerData.PlayerHUDPortrait)
        {
            playerPortrait.overrideSprite = GlobalPlayerData.PlayerHUDPortrait;
        }
    }
}
