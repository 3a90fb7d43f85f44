using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class GameOverScrn : MonoBehaviourPun
{
    // Reference for the game over label
    public Text text;

    // How gameover label is going to change colour after the game over
    public Gradient ColorTransition;

    // Reference for the fader
    public UIFader fader;

    private bool restartInProgress;
    public CanvasGroup canvasGroup;
    public GameObject spGO;
    public GameObject mpGO;
    public GameObject restartButton;
    public Text firstPlayerName;
    public Text firstPlayerScore;
    public Text secondPlayerName;
    public Text secondPlayerScore;
    public Image firstPlayerImage;
    public Image secondPlayerImage;
    private LevelController levelController;
    bool firstScoreArrived;
    bool secondScoreArrived;

    public float speed = 3.5f;
    public Sprite[] playerImages = new Sprite[2];
    private int firstscore = -1;
    private int secondscore = -1;

    private void OnEnable()
    {
        levelController = FindObjectOfType<LevelController>();

        // The endless game ends here: the better score is kept, and reaching the level's unlock
        // score opens the next one.
        if (levelController.levelType == LevelType.INFINITE)
        {
            int n = levelController.levelNumber;
            SaveController.highScoreInfinite[n] = Mathf.Max(SaveController.highScoreInfinite[n], levelController.score);
            if (levelController.score >= SaveController.infiniteLevelsUnlockScore[n])
                SaveController.infiniteLevelsUnlock[n + 1] = 0;
            SaveController.SaveData();
        }

        // Fade in Gameover.
        canvasGroup.DOFade(1, 1);

        // Request Ad From AppLovin
        SaveController.ShowInterstitial();

        // Ranked scores are shown only when connected and the level type is 1; every other case
        // uses the single-player panel.
        if (PhotonNetwork.IsConnected && SaveController.mpLevelType == 1)  // Multiplayer
        {
            UpdateUI();
        }
        else  // Singleplayer
        {
            spGO.SetActive(true);

            if (PhotonNetwork.IsConnected)
            {
                // Restart is hidden whenever a network connection is open.
                restartButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Also callable as an RPC. Needs levelController from OnEnable and selections within
    /// playerImages; a tie ranks player one first.
    /// </summary>
    [PunRPC]
    public void UpdateUI()
    {
        // Names go by actor number, as the scores do; a player who has left the room is no longer
        // in the list, and their name is left blank.
        string firstName = "", secondName = "";
        foreach (var player in PhotonNetwork.PlayerList)
            if (player.ActorNumber == 1) firstName = player.NickName; else secondName = player.NickName;
        if (levelController.firstScore >= levelController.secondScore)  // Player One Wins
        {
            firstPlayerScore.text = levelController.firstScore.ToString();
            firstPlayerName.text = firstName;
            firstPlayerImage.sprite = playerImages[SaveController.mpFirstPlayerSelected];

            secondPlayerScore.text = levelController.secondScore.ToString();
            secondPlayerName.text = secondName;
            secondPlayerImage.sprite = playerImages[SaveController.mpSecondPlayerSelected];
        }
        else  // Player Two Wins
        {
            firstPlayerScore.text = levelController.secondScore.ToString();
            firstPlayerName.text = secondName;
            firstPlayerImage.sprite = playerImages[SaveController.mpSecondPlayerSelected];
            
            secondPlayerScore.text = levelController.firstScore.ToString();
            secondPlayerName.text = firstName;
            secondPlayerImage.sprite = playerImages[SaveController.mpFirstPlayerSelected];
        }
        mpGO.SetActive(true);
    }

    private void OnDisable()
    {
    }


    private void InputEvent(INPUTACTION action)
    {
    }


    public void MainMenu()
    {
        // Time.timeScale carries over between scenes, so it is reset before leaving.
        Time.timeScale = 1.0f;

        FindObjectOfType<UIManager>().CloseMenu("GameOver");

        LO_LoadingScreen.LoadScene("MainMenu");

        // Only actor number 1 leaves the room explicitly; every connected client then disconnects.
        if (PhotonNetwork.IsConnected)
        {
            if (PhotonNetwork.LocalPlayer.ActorNumber == 1)
            {
                PhotonNetwork.LeaveRoom();
            }

            PhotonNetwork.Disconnect();
        }
    }

    private void RestartLevel()
    {
        // Blocks repeated presses; the flag is never cleared in this class.
        if (!restartInProgress)
        {
            restartInProgress = true;
            GlobalAudioPlayer.PlaySFX("ButtonStart");
            fader.Fade(UIFader.FADE.FadeOut, .5f, .5f);
            // The 1 s delay equals the fader's 0.5 s delay plus its 0.5 s fade, so the reload
            // starts once the screen is covered.
            Invoke("RestartScene", 1.0f);
        }
    }

    public void RestartScene()
    {
        LO_LoadingScreen.LoadScene(SceneManager.GetActiveScene().name);
    }
}
