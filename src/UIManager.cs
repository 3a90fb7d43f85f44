/*
 * Shows and hides the menus in the menus array, matched by their GameObject name.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    // Menus are found by their object's name: HUD, Pause, GameOver, LevelComplete, WaitForPlayer, TouchScreenControls.
    public GameObject[] menus;
    public CanvasGroup BossPanel;

    public void ShowMenu(string name)
    {
        ShowMenu(name, true);
    }

    /// <summary>
    /// With disableOthers set, hides non-matching menus first, then shows every menu of that name;
    /// false just opens it over what is showing.
    /// </summary>
    public void ShowMenu(string name, bool disableOthers)
    {
        foreach (var menu in menus)
        {
            if (menu.name != name && disableOthers) menu.SetActive(false);
        }
        foreach (var menu in menus)
        {
            if (menu.name == name) menu.SetActive(true);
        }
    }

    public void CloseMenu(string name)
    {
        foreach (var menu in menus)
        {
            if (menu.name == name) menu.SetActive(false);
        }
    }
}
