/*
 * Drives the main menu: it loads saved settings, sets up the start menu and its story, infinite
 * and multiplayer sub-panels, and starts scene loads. Panels are CanvasGroups shown or hidden by a
 * 0.4 second DOTween fade together with their interactable and blocksRaycasts flags, while Start
 * hides most of them at once without a tween. Every setting read or written goes through static
 * SaveController fields, so Start must call LoadData before reading any of them. Opening story or
 * infinite mode disconnects from Photon and opening multiplayer connects, so the connection state
 * follows the chosen mode.
 */
using DG.Tweening;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    public CanvasGroup storyPanel;
    public CanvasGroup infinitePanel;
    public CanvasGroup multiplayerPanel;
    public CanvasGroup startMenuCanvasGroup;
    public CanvasGroup startNewCanvasGroup;
    public CanvasGroup consentPanel;
    public CanvasGroup mpDisconnectPanel;

    public Dropdown dropdown;
    public Button []infiniteButtons;

    private void Awake()
    {
        // The flag is static and set right after the change, so while it stays true later loads of
        // the menu skip this and the size is not shrunk again; for example a 1920x1080 screen
        // becomes 1097x617 fullscreen.
        if (SaveController.resChanged == false)
        {
            int width = (int) (Screen.width / 1.75f);
            int height = (int) (Screen.height / 1.75f);

            Screen.SetResolution(width, height, true);
            SaveController.resChanged = true;
        }
    }

    private void Start()
    {
        SaveController.LoadData();
        //Disable Infinitiy mode buttons
        for (int i = 0; i < infiniteButtons.Length; i++)
        {
            // Button i is matched with unlock entry i + 1 but with score entry i; when that unlock
            // entry is 1 the button stops taking input, its third child's image is shown and its
            // second child's text shows the stored score.
            if (SaveController.infiniteLevelsUnlock[i + 1] == 1)
            {
                infiniteButtons[i].interactable = false;
                infiniteButtons[i].transform.GetChild(2).GetComponent<Image>().enabled = true;
                infiniteButtons[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "score: " + SaveController.infiniteLevelsUnlockScore[i];
            }
        }
        // mpDisconnectPanel is not among the panels reset below, so it stays shown until
        // DisconnectOKButton clears the flag.
        if(SaveController.mpDisconnect)
        {
            ActivatePanel(mpDisconnectPanel);

        }

        dropdown.value = SaveController.touchControls;

        // These are direct assignments rather than tweens, so the sub-panels are hidden from the
        // first frame.
        storyPanel.interactable = false;
        storyPanel.blocksRaycasts = false;
        storyPanel.alpha = 0;

        infinitePanel.interactable = false;
        infinitePanel.blocksRaycasts = false;
        infinitePanel.alpha = 0;

        multiplayerPanel.interactable = false;
        multiplayerPanel.blocksRaycasts = false;
        multiplayerPanel.alpha = 0;

        startNewCanvasGroup.interactable = false;
        startNewCanvasGroup.blocksRaycasts = false;
        startNewCanvasGroup.alpha = 0;

        consentPanel.interactable = false;
        consentPanel.blocksRaycasts = false;
        consentPanel.alpha = 0;

        // SetConsent only ever writes 0 or 1, so this panel shows until a choice is saved; it must
        // come after the resets above, which would otherwise clear its interactable and raycast
        // flags.
        if (SaveController.nonpersonalizedads == -1)
        {
            ActivatePanel(consentPanel);
            DeactivatePanel(startMenuCanvasGroup);
        }

    }

    /// <summary>
    /// Clearing the flag keeps the disconnect panel from showing on the next Start of this menu.
    /// </summary>
    public void DisconnectOKButton()
    {
        SaveController.mpDisconnect = false;
    }

    /// <summary>
    /// Each mode button fades the start menu out, gives input only to its own sub-panel and sets
    /// the Photon connection for that mode.
    /// </summary>
    public void StoryButton()
    {
        // Activate and deactivate menus
        startMenuCanvasGroup.DOFade(0f, 0.4f);
        storyPanel.DOFade(1f, 0.4f);

        //Activate and deactivate canvasgroups properly
        storyPanel.interactable = true;
        storyPanel.blocksRaycasts = true;

        multiplayerPanel.interactable = false;
        multiplayerPanel.blocksRaycasts = false;

        infinitePanel.interactable = false;
        infinitePanel.blocksRaycasts = false;

        startMenuCanvasGroup.interactable = false;

        PhotonNetwork.Disconnect();

    }

    public void InfiniteButton()
    {
        // Activate and deactivate menus
        startMenuCanvasGroup.DOFade(0f, 0.4f);
        infinitePanel.DOFade(1f, 0.4f);

        //Activate and deactivate canvasgroups properly
        storyPanel.interactable = false;
        storyPanel.blocksRaycasts = false;

        multiplayerPanel.interactable = false;
        multiplayerPanel.blocksRaycasts = false;

        infinitePanel.interactable = true;
        infinitePanel.blocksRaycasts = true;

        startMenuCanvasGroup.interactable = false;

        PhotonNetwork.Disconnect();
    }

    public void MultiplayerButton()
    {
        // Activate and deactivate menus
        startMenuCanvasGroup.DOFade(0f, 0.4f);
        multiplayerPanel.DOFade(1f, 0.4f);

        //Activate and deactivate canvasgroups properly
        infinitePanel.interactable = false;
        infinitePanel.blocksRaycasts = false;

        storyPanel.interactable = false;
        storyPanel.blocksRaycasts = false;

        multiplayerPanel.interactable = true;
        multiplayerPanel.blocksRaycasts = true;

        startMenuCanvasGroup.interactable = false;

        // The connection starts as soon as the multiplayer panel opens; PlayMultiplayerButton
        // later loads the lobby without disconnecting.
        PhotonNetwork.ConnectUsingSettings();
    }

    /// <summary>
    /// The panel to close comes from the calling button, so one method serves every sub-panel.
    /// </summary>
    public void BackButton(CanvasGroup panel)
    {
        //Activate and deactivate menus
        panel.DOFade(0f, 0.4f);
        panel.interactable = false;
        panel.blocksRaycasts = false;
        startMenuCanvasGroup.DOFade(1f, 0.4f);
        startMenuCanvasGroup.interactable = true;
        startMenuCanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Values other than 0 and 1 leave touchControls unchanged, but the settings are still saved.
    /// </summary>
    public void ControlSchemeChange(int nr)
    {
        switch (nr)
        {
            case 0:
                SaveController.touchControls = 0;
                break;
            case 1:
                SaveController.touchControls = 1;
                break;
        }

        SaveController.SaveData();
    }

    /// <summary>
    /// Values outside 0 to 2 leave the difficulty unchanged, and unlike ControlSchemeChange this
    /// sets the value in memory without calling SaveData.
    /// </summary>
    public void DifficultyChange(int nr)
    {
        switch (nr)
        {
            case 0:
                SaveController.currentDifficulty = 0;
                break;
            case 1:
                SaveController.currentDifficulty = 1;
                break;
            case 2:
                SaveController.currentDifficulty = 2;
                break;
        }

    }

    public void StartNewStoryButton()
    {
        // With a saved checkpoint above 0 the overwrite confirmation panel is shown instead of
        // starting at once; AcceptOverride and DeclineOverride answer it.
        if (SaveController.currentCheckPoint > 0)
        {
            ActivatePanel(startNewCanvasGroup);
        }
        else
        {
            PlayStoryButton();
        }

    }

    public void ActivatePanel(CanvasGroup canvasGroup)
    {
        canvasGroup.DOFade(1f, 0.4f);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void DeactivatePanel(CanvasGroup canvasGroup)
    {
        canvasGroup.DOFade(0f, 0.4f);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public void DeclineOverride()
    {
        startNewCanvasGroup.DOFade(0f, 0.4f);
        startNewCanvasGroup.interactable = false;
        startNewCanvasGroup.blocksRaycasts = false;
    }

    public void AcceptOverride()
    {
        // Resetting and saving the checkpoint first makes PlayStoryButton pick level 1.
        SaveController.currentCheckPoint = 0;
        SaveController.SaveData();
        PlayStoryButton();

    }

    public void SetConsent(bool consent)
    {
        // Consent is stored as 0 and refusal as 1, which replaces the -1 that Start checks for.
        if (consent)
            SaveController.nonpersonalizedads = 0;
        else
            SaveController.nonpersonalizedads = 1;

        SaveController.SaveData();
        DeactivatePanel(consentPanel);
        ActivatePanel(startMenuCanvasGroup);
    }

    public void PlayStoryButton()
    {
        int levelNr;

        // Checkpoints 0 and 1 map to level 1 and any checkpoint of 2 or more to level 2; for
        // example checkpoint 3 sets StoryLevel2 and loads scene Level2.
        if (SaveController.currentCheckPoint >= 2)
        {
            levelNr = 2;

        }
        else
        {
            levelNr = 1;
        }

        SaveController.currentLevelString = "StoryLevel" + levelNr.ToString();
        LO_LoadingScreen.LoadScene("Level" + levelNr.ToString());

        PhotonNetwork.Disconnect();
    }

    public void PlayInfiniteButton(int lvl)
    {
        SaveController.currentLevelString = "InfiniteLevel" + lvl.ToString();
        // Levels 1 to 3 share scene Level1 and higher numbers use Level2, with the exact level
        // kept in the string; for example lvl 5 sets InfiniteLevel5 and loads Level2.
        if (lvl <= 3)
        {
            LO_LoadingScreen.LoadScene("Level1");
        }
        else
        {
            LO_LoadingScreen.LoadScene("Level2");
        }

        PhotonNetwork.Disconnect();
    }

    public void PlayMultiplayerButton()
    {
        LO_LoadingScreen.LoadScene("Lobby");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
