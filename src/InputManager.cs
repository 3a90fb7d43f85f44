/*
 * Sends combat input actions to any listener of the static onCombatInputEvent; the HUD switch
 * button sends SWITCH.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public delegate void CombatInputEventHandler(INPUTACTION action);
    public static event CombatInputEventHandler onCombatInputEvent;

    // Wired to the HUD's switch button.
    public void OnSwitchButton()
    {
        if (onCombatInputEvent != null) onCombatInputEvent(INPUTACTION.SWITCH);
    }
}
