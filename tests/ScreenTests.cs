/*
 * Plays Level1, Level2 and their online versions to check the in-game screens: pause, game over,
 * stage finished, the fader, the HUD portrait and the level's NPC. Kill ends this client's living
 * hero with exactly its current health and runs two seconds, so a first death brings the other
 * hero in and a second ends the game. Online opens a room and joins the second player without
 * checking the replies. Click steps one frame after each press, and tests that load a new scene
 * step or run again before checking it.
 */
using System.Linq;
using GoogleMobileAds.Api;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : SceneTest
{
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// GameObject.Find finds only active objects, so On is false for hidden ones.
    /// </summary>
    static bool On(string name) => GameObject.Find(name) != null;

    static void Click(string button)
    {
        Assert.Equal("", Do("click " + button));
        Engine.Step();
    }

    // Kills this client's live hero as an enemy's hit would, then lets the switch or game over play out.
    static PlayerCombat Kill()
    {
        // Only a hero not yet dead and owned by this client is picked, so a second Kill takes the
        // other local hero.
        var h = Object.FindObjectsOfType<PlayerCombat>().First(p => !p.isDead && p.GetComponent<PhotonView>().IsMine);
        h.Hit(new DamageObject(h.GetComponent<HealthSystem>().CurrentHp, null));
        Engine.Run(2f);
        return h;
    }

    static void Online(int actor, string scene, int type = 1)
    {
        Do($"room {actor} {scene} {type}");
        Do("join");
    }

    [Fact]
    public void PauseStopsTimeAndResumeBringsHudBack()
    {
        Load("Level1");
        var fx = Find<AmplifyColorEffect>();
        Click("PauseButton");
        float t = Time.time;
        Engine.Run(1.1f);
        // Time.time has not moved after 1.1 seconds, so time is stopped, and the colour blend has
        // reached 0.
        Assert.Equal((true, false, 0f, t), (On("Pause"), On("HUD"), fx.BlendAmount, Time.time));
        Click("Resume");
        Engine.Run(1.1f);
        // Resume restores timeScale and blend to 1 and brings back the HUD and touch controls.
        Assert.Equal((1f, 1f), (Time.timeScale, fx.BlendAmount));
        Assert.Equal((false, true, true), (On("Pause"), On("HUD"), On("TouchScreenControls")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PauseStopsTimeOnlyOfflineAndMainMenuLeaves(bool online)
    {
        if (online) Online(1, "Level1MP");
        else Load("Level1");
        Click("PauseButton");
        // Pausing sets timeScale to 0 offline only; leaving for the main menu brings it back to 1
        // and disconnects.
        Assert.Equal(online ? 1f : 0f, Time.timeScale);
        Click("PauseMainMenu");
        Assert.Equal(("MainMenu", 1f, false), (Scene, Time.timeScale, PhotonNetwork.IsConnected));
    }

    [Fact]
    public void DeadHeroBringsTheOtherInThenBothDeadShowGameOver()
    {
        Load("Level1");
        var first = Kill();
        var anim = first.GetComponentInChildren<Animator>();
        // Hit1 triggers are counted before one more hit on the dead hero, which must add neither a
        // Hit1 nor a second Death.
        int hits = anim.TriggerCount("Hit1");
        first.Hit(new DamageObject(10, null));
        Assert.Equal((true, 1, hits), (first.isDead, anim.TriggerCount("Death"), anim.TriggerCount("Hit1")));
        // The living hero records the fallen one as deathPlayer.
        Assert.Equal(first.transform, GameObject.Find("Hero0(Clone)").GetComponent<PlayerCombat>().deathPlayer);
        Assert.False(On("GameOver"));
        int ads = InterstitialAd.ShownCount;
        Assert.Equal(UNITSTATE.DEATH, Kill().GetComponent<UnitState>().currentState);
        // Game over fades in and shows exactly one interstitial.
        Assert.Equal((1f, ads + 1), (Find<GameOverScrn>().canvasGroup.alpha, InterstitialAd.ShownCount));
        Assert.True(On("SinglePlayer") && On("GameOverRestart") && !On("Ranking"));
        var lc = Find<LevelController>();
        Click("GameOverRestart");
        Engine.Step();
        Assert.Equal("Level1", Scene);
        // A different LevelController shows the scene was really reloaded.
        Assert.NotSame(lc, Find<LevelController>());
        Assert.False(On("GameOver"));
    }

    [Fact]
    public void OnlineGameOverHidesRestartAndMainMenuDisconnects()
    {
        Online(1, "Level1MP", 0);
        Kill();
        Assert.True(On("GameOver") && On("SinglePlayer") && !On("GameOverRestart"));
        Click("GameOverMainMenu");
        Assert.Equal(("MainMenu", false), (Scene, PhotonNetwork.IsConnected));
    }

    /// <summary>
    /// Record 500 with score 599 takes the score as record but keeps level 2 locked; record 700
    /// with score 600 keeps the record and opens the slot, so 600 is enough to unlock. Both are
    /// written to the prefs arrays as well.
    /// </summary>
    [Theory]
    [InlineData(500, 599, 599, 1)]
    [InlineData(700, 600, 700, 0)]
    public void EndlessGameOverKeepsBetterRecordAndUnlocksAtScore(int record, int score, int kept, int lockNext)
    {
        SaveController.currentLevelString = "InfiniteLevel1";
        SaveController.highScoreInfinite[1] = record;
        Load("Level1");
        Find<LevelController>().score = score;
        Kill();
        Kill();
        Assert.True(On("GameOver"));
        Assert.Equal((kept, lockNext), (SaveController.highScoreInfinite[1], SaveController.infiniteLevelsUnlock[2]));
        Assert.Equal((kept, lockNext), (PlayerPrefsX.GetIntArray("highScoreInfinite")[1], PlayerPrefsX.GetIntArray("infiniteLevelsUnlock")[2]));
    }

    [Fact]
    public void LastWaveBeatenFinishesStageAndContinueLoadsLevel2()
    {
        // Checkpoint 1 is saved first so that finishing Level1 raises it to 2, in memory and in
        // prefs.
        SaveController.currentCheckPoint = 1;
        SaveController.SaveData();
        SaveController.currentLevelString = "StoryLevel1";
        Load("Level1");
        Assert.Equal("", Do("hit Enemy5 100 unblockable"));
        Assert.Equal("", Do("hit Enemy6 100 unblockable"));
        Engine.Run(2f);
        Assert.Equal((1f, 2, 2), (Find<StageFinishedController>().canvasGroup.alpha, SaveController.currentCheckPoint, PlayerPrefs.GetInt("currentCheckPoint")));
        Assert.True(On("Continue") && On("StageRestart") && On("StageMainMenu"));
        Click("Continue");
        Assert.Equal(("Level2", "StoryLevel2"), (Scene, SaveController.currentLevelString));
    }

    [Theory]
    [InlineData("Level2", 0, false, true)]
    [InlineData("Level1MP", 2, false, false)]
    [InlineData("Level2MP", 1, false, false)]
    [InlineData("Level1MP", 1, true, false)]
    public void StageFinishedHidesContinueAndRestart(string scene, int actor, bool next, bool restart)
    {
        SaveController.currentCheckPoint = 1;
        SaveController.SaveData();
        if (actor > 0) Online(actor, scene);
        else Load(scene);
        // The menu is shown directly, and one step lets its buttons be set.
        Find<UIManager>().ShowMenu("LevelComplete");
        Engine.Step();
        Assert.Equal((next, restart), (On("Continue"), On("StageRestart")));
        if (!next) return;
        Click("Continue");
        Assert.Equal(("Level2MP", "StoryLevel2MP"), (Scene, SaveController.currentLevelString));
    }

    [Fact]
    public void FaderWaitsThenFadesOutShownAndInHidden()
    {
        Load("Level1");
        var f = Find<UIFader>();
        // With both values at 0.5, the image is still off at 0.4 seconds, mid-fade at 0.75 with
        // alpha between 0.3 and 0.7, and fully shown by 1.15; a fade in with 0 for the last value
        // ends hidden within 0.6.
        f.Fade(UIFader.FADE.FadeOut, 0.5f, 0.5f);
        Engine.Run(0.4f);
        Assert.False(f.img.enabled);
        Engine.Run(0.35f);
        Assert.InRange(f.img.color.a, 0.3f, 0.7f);
        Engine.Run(0.4f);
        Assert.Equal((1f, true), (f.img.color.a, f.img.enabled));
        f.Fade(UIFader.FADE.FadeIn, 0.5f, 0f);
        Engine.Run(0.6f);
        Assert.Equal((0f, false), (f.img.color.a, f.img.enabled));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HudPortraitShowsChosenHeroOverItsOwn(bool chosen)
    {
        // A chosen portrait becomes the override sprite while the image's own sprite stays
        // PlayerImages[1]; without one the override is that own sprite.
        if (chosen) GlobalPlayerData.PlayerHUDPortrait = Assets.PlayerImages[0];
        Load("Level1");
        var img = GameObject.Find("Portrait").GetComponent<Image>();
        Assert.Equal((Assets.PlayerImages[chosen ? 0 : 1], Assets.PlayerImages[1]), (img.overrideSprite, img.sprite));
    }

    [Fact]
    public void NpcRunsOffWithTheBoxWhenAHeroComesNear()
    {
        Load("Level1");
        var npc = GameObject.Find("NPC");
        var box = GameObject.Find("Box").transform;
        Engine.Run(1f);
        Assert.False(npc.GetComponent<Animator>().GetBool("Run"));
        // With Hero1 moved to x 4, after 1.5 seconds the NPC runs, holds the box under Hand at a
        // fixed offset and faces left.
        GameObject.Find("Hero1").transform.position = new Vector3(4f, 0f, 0f);
        Engine.Run(1.5f);
        Assert.True(npc.GetComponent<Animator>().GetBool("Run"));
        Assert.Equal(("Hand", new Vector3(0f, -0.1f, 0.1f)), (box.parent.name, box.localPosition));
        Assert.True(Vector3.Distance(Vector3.left, npc.transform.forward) < 0.01f);
    }
}
