/*
 * Drives the MainMenu scene through its buttons, dropdown and panels, and checks what each choice
 * leaves in SaveController's statics, in PlayerPrefs and in the panels' CanvasGroups. Each test
 * starts from the SceneTest constructor's defaults, so nonpersonalizedads is -1 and the consent
 * panel blocks the start menu unless Menu sets it to 0 before loading. Click sends a command and
 * steps one frame so the handler's effects show, while fades need a further half-second run before
 * alpha and interactable settle. The last test rebuilds the engine partway through to show that
 * values written to a prefs file are read back on a new start.
 */
using System;
using System.IO;
using GoogleMobileAds.Api;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    static CanvasGroup G(string name) => GameObject.Find(name).GetComponent<CanvasGroup>();
    static string Scene => SceneManager.GetActiveScene().name;

    // A start after the ad choice was made.
    static void Menu()
    {
        // Setting the ad choice to 0 before the load means no consent question, so the start menu
        // can be clicked at once; the first test loads with the default -1 and finds StoryButton
        // blocked.
        SaveController.nonpersonalizedads = 0;
        Load("MainMenu");
    }

    static void Click(string button)
    {
        // An empty reply means the command found and pressed the button; otherwise the reply is a
        // message such as the "is not interactable" text checked below, and the assertion shows
        // it.
        Assert.Equal("", Do("click " + button));
        // One frame lets the click's effects, such as a scene change, take hold before the caller
        // checks them.
        Engine.Step();
    }

    /// <summary>
    /// The stored value is the inverse of the answer: ConsentYes stores 0 and ConsentNo stores 1,
    /// in the static and in prefs, where the GetInt default of -1 would show a missing key.
    /// </summary>
    [Theory]
    [InlineData("ConsentYes", 0)]
    [InlineData("ConsentNo", 1)]
    public void ConsentIsAskedFirstAndStoredInverted(string button, int stored)
    {
        Load("MainMenu");
        Assert.True(G("ConsentPanel").interactable);
        Assert.Equal("StoryButton is not interactable", Do("click StoryButton"));
        Click(button);
        // Half a second lets both fades finish, leaving the consent panel at alpha 0 and the start
        // menu at alpha 1.
        Engine.Run(0.5f);
        Assert.Equal((stored, stored), (SaveController.nonpersonalizedads, PlayerPrefs.GetInt("nonpersonalizedads", -1)));
        Assert.Equal((0f, false), (G("ConsentPanel").alpha, G("ConsentPanel").interactable));
        Assert.Equal((1f, true), (G("StartMenu").alpha, G("StartMenu").interactable));
    }

    [Theory]
    [InlineData("StoryButton", "StoryPanel", "StoryBack", false)]
    [InlineData("InfiniteButton", "InfinitePanel", "InfiniteBack", false)]
    [InlineData("MultiplayerButton", "MultiplayerPanel", "MultiplayerBack", true)]
    public void PanelFadesInAndBackReturnsToStartMenu(string button, string panel, string back, bool online)
    {
        Menu();
        // Connecting first for the offline panels shows that opening them disconnects, while the
        // multiplayer panel starts from the constructor's disconnected state and must connect, so
        // IsConnected always ends equal to online.
        if (!online) PhotonNetwork.ConnectUsingSettings();
        Click(button);
        Engine.Run(0.5f);
        Assert.Equal(online, PhotonNetwork.IsConnected);
        Assert.Equal((1f, true, true), (G(panel).alpha, G(panel).interactable, G(panel).blocksRaycasts));
        Assert.Equal((0f, false), (G("StartMenu").alpha, G("StartMenu").interactable));
        Click(back);
        Engine.Run(0.5f);
        Assert.Equal((0f, false, false), (G(panel).alpha, G(panel).interactable, G(panel).blocksRaycasts));
        Assert.Equal((1f, true), (G("StartMenu").alpha, G("StartMenu").interactable));
    }

    [Fact]
    public void StartNewAsksBeforeDroppingTheCheckpoint()
    {
        // A checkpoint of 2 counts as saved progress, so StartNewButton must ask through
        // StartNewPanel before resetting it; declining closes the panel and keeps the checkpoint.
        SaveController.currentCheckPoint = 2;
        Menu();
        Click("StoryButton");
        Click("StartNewButton");
        Assert.True(G("StartNewPanel").interactable);
        Click("DeclineButton");
        Assert.False(G("StartNewPanel").interactable);
        Click("StartNewButton");
        Click("AcceptButton");
        // Accepting resets the checkpoint to 0 in memory and in prefs and starts Level1 as
        // "StoryLevel1".
        Assert.Equal((0, 0), (SaveController.currentCheckPoint, PlayerPrefs.GetInt("currentCheckPoint", -1)));
        Assert.Equal(("Level1", "StoryLevel1"), (Scene, SaveController.currentLevelString));
    }

    [Theory]
    [InlineData(1, "Level1")]
    [InlineData(2, "Level2")]
    public void ContinueChoosesLevelByCheckpoint(int checkpoint, string level)
    {
        // Checkpoint 1 continues in Level1 and 2 in Level2; the level string is the scene name
        // with "Story" in front.
        SaveController.currentCheckPoint = checkpoint;
        Menu();
        Click("StoryButton");
        Click("ContinueButton");
        Assert.Equal((level, "Story" + level), (Scene, SaveController.currentLevelString));
    }

    [Fact]
    public void EndlessButtonIsLockedByTheNextUnlockSlot()
    {
        Menu();
        Click("InfiniteButton");
        // With the default unlock array {0, 0, 1, ...}, slot 1 is 0 so the first button is open,
        // and slot 2 is 1 so the second is locked, shows its lock image and the 600 score that
        // ScreenTests shows unlocks it.
        var b = Find<MenuController>().infiniteButtons;
        Assert.Equal((true, false, ""), State(b[0]));
        Assert.Equal((false, true, "score: 600"), State(b[1]));
        Assert.Equal("Infinite2 is not interactable", Do("click Infinite2"));
    }

    // Interactable, lock image shown, score text.
    static (bool, bool, string) State(Button b) => (b.interactable, b.transform.GetChild(2).GetComponent<Image>().enabled,
        b.transform.GetChild(1).GetChild(0).GetComponent<Text>().text);

    [Theory]
    [InlineData(3, "Level1")]
    [InlineData(4, "Level2")]
    public void EndlessLevelChoosesScene(int n, string scene)
    {
        // An all-zero unlock array opens every endless button; Infinite3 plays in the Level1 scene
        // and Infinite4 in Level2, while the level string keeps the endless number.
        SaveController.infiniteLevelsUnlock = new int[11];
        Menu();
        Click("InfiniteButton");
        Click("Infinite" + n);
        Assert.Equal((scene, "InfiniteLevel" + n), (Scene, SaveController.currentLevelString));
    }

    [Fact]
    public void ControlChoiceIsSavedAndDifficultySet()
    {
        Menu();
        // Touch controls default to 1, so the dropdown opens there; choosing 0 is saved at once,
        // in the static and in prefs.
        Assert.Equal(1, Find<Dropdown>().value);
        Assert.Equal("", Do("select ControlDropdown 0"));
        Assert.Equal((0, 0), (SaveController.touchControls, PlayerPrefs.GetInt("touchControls", -1)));
        Click("Hard");
        Assert.Equal(2, SaveController.currentDifficulty);
    }

    [Fact]
    public void DisconnectNoticeAndMultiplayerPlayOpensLobby()
    {
        // With the flag set before the load, the menu opens on the disconnect notice, and OK
        // clears both the flag and the panel.
        SaveController.mpDisconnect = true;
        Menu();
        Assert.True(G("DisconnectPanel").interactable);
        Click("DisconnectOK");
        Assert.False(SaveController.mpDisconnect || G("DisconnectPanel").interactable);
        Click("MultiplayerButton");
        Click("PlayMultiplayer");
        Assert.Equal("Lobby", Scene);
    }

    [Fact]
    public void ComingBackKeepsResolutionAndOneSaveController()
    {
        Menu();
        var keeper = SaveController.saveController;
        // The first load sets the window to 1097 by 617, and a reload keeps that size and leaves
        // exactly one SaveController, the same instance the static holds.
        Assert.Equal((1097, 617), (Screen.width, Screen.height));
        Load("MainMenu");
        Assert.Equal((1097, 617), (Screen.width, Screen.height));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SaveController>());
        Assert.Same(keeper, SaveController.saveController);
    }

    [Fact]
    public void AdsStartAndInterstitialSendsStoredConsent()
    {
        // Console output is captured only around the load and is restored in finally, so a failing
        // load cannot leave later tests writing into this writer.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { Menu(); }
        finally { Console.SetOut(console); }
        Assert.Contains("[ads] initialize", log.ToString());
        SaveController.RequestInterstitial();
        // Menu stored 0, so the request carries "0" as its npa extra.
        Assert.Equal("0", SaveController.interstitial.Request.Extras["npa"]);
        // The count is read as a baseline because ShownCount keeps counting across tests.
        int shown = InterstitialAd.ShownCount;
        SaveController.ShowInterstitial();
        Assert.Equal(shown + 1, InterstitialAd.ShownCount);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    [InlineData(null)]
    public void FpsCounterFollowsGameSettings(bool? show)
    {
        // The settings asset is changed in place, so finally puts showFPSCounter back to true and
        // registers the asset again; the null row registers no asset at all.
        var settings = Resources.Load<GameSettings>("GameSettings");
        try
        {
            if (show == null) Engine.RegisterAsset("GameSettings", null);
            else settings.showFPSCounter = show.Value;
            Menu();
            Engine.Run(0.5f);
            var counter = GameObject.Find("FPSCounter");
            // Only a true setting gives a counter reading "FPS:60"; false and a missing asset both
            // expect null.
            Assert.Equal(show == true ? "FPS:60" : null, counter?.GetComponent<Text>().text);
        }
        finally
        {
            settings.showFPSCounter = true;
            Engine.RegisterAsset("GameSettings", settings);
        }
    }

    [Fact]
    public void SavedProgressSurvivesANewStart()
    {
        // Prefs are pointed at a temporary file so they outlive the engine reset; finally switches
        // back to memory with a null path and deletes the file.
        string file = Path.GetTempFileName();
        try
        {
            PlayerPrefs.FilePath = file;
            SaveController.currentCheckPoint = 2;
            Load("MainMenu");
            Click("ConsentNo");
            Do("select ControlDropdown 0");
            new MenuTests(); // the base constructor: a fresh engine and the statics' defaults
            // The constructor cleared FilePath, so it is set again before the load that reads the
            // file.
            PlayerPrefs.FilePath = file;
            Load("MainMenu");
            Assert.False(G("ConsentPanel").interactable);
            Assert.True(G("StartMenu").interactable);
            // ConsentNo gave 1, the dropdown 0, and the checkpoint 2 came back although the
            // constructor had reset it to 0, so the first run wrote it to the file.
            Assert.Equal((1, 0, 2), (SaveController.nonpersonalizedads, SaveController.touchControls, SaveController.currentCheckPoint));
            Assert.Equal(0, Find<Dropdown>().value);
        }
        finally
        {
            PlayerPrefs.FilePath = null;
            File.Delete(file);
        }
    }
}
