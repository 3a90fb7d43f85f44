/*
 * Controls the stage-finished panel. When it is enabled, it hides buttons that don't apply, fades
 * the panel in, advances the checkpoint and saves. The button handlers then go to the main menu,
 * reload the current scene or load the next level. The next level's name comes from the current
 * scene's name.
 */
using DG.Tweening;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageFinishedController : MonoBehaviour
{
    public GameObject continueButton;
    public GameObject restartButton;

    public CanvasGroup canvasGroup;



    private void OnEnable()
    {
        // Online, no player gets a restart button, and only the master client can continue.
        if (PhotonNetwork.IsConnected)
        {
            restartButton.SetActive(false);

            if (!PhotonNetwork.IsMasterClient)
                continueButton.SetActive(false);
        }
        // The "MP" suffix is stripped and only the final character is taken as the level number. A
        // scene whose number ends in 2 gets no continue button.
        string current = SceneManager.GetActiveScene().name.Replace("MP", "");
        string nr = current.Substring(current.Length - 1);
        if (nr == "2")
        {
            continueButton.SetActive(false);
        }

        canvasGroup.DOFade(1, 1);
        // The checkpoint goes up and is saved every time the panel is enabled.
        SaveController.currentCheckPoint++;
        SaveController.SaveData();
    }

    public void MainMenu()
    {          //reload main menu
        // Time scale is reset before leaving so the main menu doesn't open paused.
        Time.timeScale = 1;
        FindObjectOfType<UIManager>().CloseMenu("GameOver");
        LO_LoadingScreen.LoadScene("MainMenu");
    }

    public void RestartScene()
    {         //reload current scene
        LO_LoadingScreen.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void NextLevel()
    {
        string current = SceneManager.GetActiveScene().name.Replace("MP", "");
        string nr = current.Substring(current.Length - 1);
        Debug.Log("LEVELNR " + nr);
        Debug.Log(current.Remove(current.Length - 1));
        if (!PhotonNetwork.IsConnected)
        {

            SaveController.currentLevelString = "StoryLevel2";
 

            // For "StoryLevel1" the last character "1" is dropped and 1 + 1 is appended, which
            // gives "StoryLevel2". Online, "StoryLevel1MP" likewise loads "StoryLevel2MP".
            LO_LoadingScreen.LoadScene(current.Remove(current.Length - 1) + ((int.Parse(nr)) + 1).ToString());
        }
        else
        {
            SaveController.currentLevelString = "StoryLevel2MP";

         
            LO_LoadingScreen.LoadScene(current.Remove(current.Length - 1) + ((int.Parse(nr)) + 1).ToString() + "MP");
        }
    }
}
