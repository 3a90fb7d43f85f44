using UnityEngine;

public static class GlobalPlayerData
{
    // Set by the character choice, which is not among this game's files.
    public static Sprite PlayerHUDPortrait;
}
