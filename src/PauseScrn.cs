/*
 * Pauses the game on enable by tweening the AmplifyColor blend to 0 and freezing time only when
 * not connected to Photon. ResumeGame and MainMenu both restore time, except when MainMenu leaves
 * an online match.
 */
using DG.Tweening;
using Photon.Pun;
using UnityEngine;

public class PauseScrn : MonoBehaviour
{
    private AmplifyColorEffect amplifyColor;

    private void OnEnable()
    {
        amplifyColor = FindObjectOfType<AmplifyColorEffect>();

        // SetUpdate(true) runs the tween on unscaled time, so it still plays after timeScale is
        // set to 0 below.
        DG.Tweening.DOTween.To(() => amplifyColor.BlendAmount, x => amplifyColor.BlendAmount = x, 0f, 1f).SetUpdate(true);

        if (!PhotonNetwork.IsConnected)
            Time.timeScale = 0f;
    }


    public void ResumeGame()
    {
        Time.timeScale = 1f;
        DG.Tweening.DOTween.To(() => amplifyColor.BlendAmount, x => amplifyColor.BlendAmount = x, 1f, 1f);
        UIManager uIManager = FindObjectOfType<UIManager>();
        uIManager.ShowMenu("HUD");
        uIManager.ShowMenu("TouchScreenControls", false);

    }

    public void MainMenu()
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Disconnect();
            LO_LoadingScreen.LoadScene("MainMenu");
        }
        else
        {
            // timeScale keeps its value across scene loads, so it is reset before the menu loads.
            Time.timeScale = 1f;
            FindObjectOfType<UIManager>().CloseMenu("Pause");
            LO_LoadingScreen.LoadScene("MainMenu");
        }


    }

    void ResetTimescale()
    {

    }
}
