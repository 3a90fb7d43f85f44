/*
 * Checks level flow and the hero switch. Each test sets SaveController state, loads a scene,
 * clicks UI through Do and moves time on. It then inspects the level controller, the waves, the
 * heroes, the health bars, the camera and the boss panel. Story saves the checkpoint before it
 * sets the story level string and loads the scene. Switch clicks ButtonSwitch and runs 1.5 s,
 * which covers the 0.3 s plus 1.2 s that the full handover takes in
 * SwitchTwiceHandsOverHealthItemsAndEnemies.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : SceneTest
{
    static HealthSystem Hp(GameObject hero) => hero.GetComponent<HealthSystem>();
    /// <summary>
    /// Formats in the invariant culture with at most two decimals, so 4.5 gives "4.5" and 3.0 gives
    /// "3", and Rig strings can be compared exactly.
    /// </summary>
    static string F(params float[] v) => string.Join(" ", v.Select(x => x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)));
    static Sprite Icon(string bar) => Go(bar).GetComponent<HealthBar>().icon.sprite;

    static void Story(string scene, int checkpoint)
    {
        SaveController.currentCheckPoint = checkpoint;
        SaveController.SaveData();
        SaveController.currentLevelString = "Story" + scene;
        Load(scene);
    }

    static void Switch()
    {
        Assert.Equal("", Do("click ButtonSwitch"));
        Engine.Run(1.5f);
    }

    [Fact]
    public void ContinueStartsAtCheckpointPastItsWaves()
    {
        SaveController.currentCheckPoint = 1;
        SaveController.nonpersonalizedads = 0;
        // The interstitial is cleared first, so the final NotNull shows that this flow created
        // one.
        SaveController.interstitial = null;
        Load("MainMenu");
        foreach (var b in new[] { "StoryButton", "ContinueButton" }) { Assert.Equal("", Do("click " + b)); Engine.Step(); }
        Engine.Step();
        var ws = Find<LevelController>().enemyWaveSystem;
        // Checkpoint 1 uses the second spawn point: the first is inactive and the hero starts at x
        // 16.
        Assert.Equal((false, true), (Find<LevelController>().spawnPoints[0].activeSelf, Go("SpawnPoint1").activeSelf));
        Assert.Equal(16f, Go("Hero1").transform.position.x);
        Assert.Equal(2, ws.currentWave);
        Assert.All(ws.EnemyWaves.Take(2), w => Assert.False(w.EnemyList.Any() || w.AreaCollider.enabled));
        Assert.Equal(new[] { "Enemy5", "Enemy6" }, Object.FindObjectsOfType<EnemyAI>().Select(e => e.name).OrderBy(n => n));
        Assert.NotNull(SaveController.interstitial);
    }

    [Fact]
    public void SwitchTwiceHandsOverHealthItemsAndEnemies()
    {
        Story("Level1", 0);
        var h1 = Go("Hero1");
        Hp(h1).CurrentHp = 150;
        // At x 14 with 150 HP, Hero1 fills the Item0 slot with the knife within 0.2 s.
        h1.transform.position = new Vector3(14f, 0f, 0f);
        Engine.Run(0.2f);
        var item = Go("Item0").GetComponent<Image>();
        Assert.Equal((true, "KnifeIcon"), (item.enabled, item.sprite?.name));
        Assert.Equal("", Do("click ButtonSwitch"));
        Engine.Run(0.3f);
        // While the switch runs, the button is disabled and no enemy has a target.
        Assert.False(Find<LevelController>().switchButton.interactable);
        Assert.NotEmpty(EnemyManager.enemyList);
        Assert.All(EnemyManager.enemyList, e => Assert.Null(e.GetComponent<EnemyAI>().target));
        Engine.Run(1.2f);
        var h0 = Go("Hero0(Clone)");
        Assert.True(h1 == null);
        Assert.Equal(new Vector3(14f, 0f, -2.6f), h0.transform.position);
        Assert.Equal((200, 200), (Hp(h0).CurrentHp, Hp(h0).MaxHp));
        // The secondary bar shows the stored Hero1: 150 / 200 = 0.75.
        Assert.Equal(0.75f, Go("SecondaryPlayerHealthBar").transform.GetChild(0).GetComponent<Slider>().value);
        Assert.Equal((Assets.PlayerIcons[0], Assets.PlayerIcons[1]), (Icon("PlayerHealthBar"), Icon("SecondaryPlayerHealthBar")));
        Assert.False(item.enabled);
        Assert.Same(h0.transform, Find<CameraFollow>().target);
        Assert.All(EnemyManager.enemyList, e => Assert.Same(h0, e.GetComponent<EnemyAI>().target));
        Assert.True(Find<LevelController>().switchButton.interactable);
        // The pickups now serve the new hero.
        Hp(h0).CurrentHp = 60;
        h0.transform.position = new Vector3(10f, 0f, 0f);
        Engine.Run(0.2f);
        // A pickup raises 60 to 110.
        Assert.Equal(110, Hp(h0).CurrentHp);
        Switch();
        var back = Go("Hero1(Clone)");
        Assert.True(h0 == null);
        // Hero1 comes back with the 150 it was stored with, and the bar now shows Hero0's 110 /
        // 200 = 0.55.
        Assert.Equal(150, Hp(back).CurrentHp);
        Assert.Equal((true, "KnifeIcon"), (item.enabled, item.sprite?.name));
        Assert.Equal(0.55f, Go("SecondaryPlayerHealthBar").transform.GetChild(0).GetComponent<Slider>().value);
        Assert.Equal(Assets.PlayerIcons[1], Icon("PlayerHealthBar"));
    }

    [Fact]
    public void BossIntroToFightToExit()
    {
        Story("Level2", 3);
        var lc = Find<LevelController>();
        var cf = Find<CameraFollow>();
        var cam = Find<Camera>();
        var boss = Go("Boss").GetComponent<EnemyAI>();
        var hero = Go("Hero1");
        // Collects the z of the front and back colliders, the camera height and distance, and the
        // field of view into one string.
        string Rig() => F(lc.frontCollider.position.z, lc.backCollider.position.z, cf.heightOffset, cf.distanceToTarget, cam.fieldOfView);
        // Checkpoint 3 starts at wave 2: both waves before it are gone.
        Assert.All(lc.enemyWaveSystem.EnemyWaves.Take(2), w => Assert.False(w.EnemyList.Any() || w.AreaCollider.enabled));
        // During the intro, hero movement and the boss are off, and BossFight refuses clicks.
        Assert.False(Find<PlayerMovement>().enabled || boss.enabled);
        Assert.Equal("BossFight is not interactable", Do("click BossFight"));
        Engine.Run(3f);
        // After 3 s the camera sits on the boss's first child.
        Assert.Equal(boss.transform.GetChild(0).position, cf.transform.position);
        var panel = Find<UIManager>().BossPanel;
        Assert.Equal(1f, panel.alpha, 3);
        Assert.Equal("Big Sal", Go("BossName").GetComponent<Text>().text);
        Assert.Equal("Runs the docks.\nBlocks often, hits twice as hard.", Go("BossDescription").GetComponent<Text>().text);
        Assert.Same(Assets.BossSprite, Go("BossImage").GetComponent<Image>().sprite);
        Assert.Equal("", Do("click BossFight"));
        // Past the 8 s mark: the fight is entered once only.
        Engine.Run(8f);
        // Framing during the fight; after the boss dies the values go back to those checked below.
        Assert.Equal("3 -3 3 12 30", Rig());
        Assert.Equal(0f, panel.alpha);
        Assert.Same(hero.transform, cf.target);
        Assert.True(hero.GetComponent<PlayerMovement>().enabled && boss.enabled);
        Assert.Equal("", Do("hit Boss 1000 unblockable"));
        Engine.Run(1.5f);
        Assert.Equal("4.5 -4.5 2 10 60", Rig());
    }

    [Fact]
    public void SwitchDuringTheBossIntroCompletesWhenTheFightBegins()
    {
        Story("Level2", 3);
        Engine.Run(3f);
        // Both clicks are sent in the same frame, and both replies must be empty.
        Assert.Equal("", Do("click ButtonSwitch") + Do("click BossFight"));
        Engine.Run(3f);
        var h0 = Go("Hero0(Clone)");
        // Only Hero0 still carries the Player tag, so Hero1 is gone.
        Assert.Equal(new[] { h0 }, GameObject.FindGameObjectsWithTag("Player"));
        Assert.Equal(UNITSTATE.IDLE, h0.GetComponent<UnitState>().currentState);
        Assert.All(EnemyManager.enemyList, e => Assert.Same(h0, e.GetComponent<EnemyAI>().target));
        Assert.True(Find<LevelController>().switchButton.interactable);
    }

    [Fact]
    public void SwitchIsRefusedWhileAttacking()
    {
        Story("Level1", 0);
        // A hero forced into ATTACK makes the switch be refused.
        Go("Hero1").GetComponent<UnitState>().currentState = UNITSTATE.ATTACK;
        Switch();
        Assert.Equal(new[] { "Hero1" }, GameObject.FindGameObjectsWithTag("Player").Select(h => h.name));
        Assert.True(Find<LevelController>().switchButton.interactable);
    }

    [Theory]
    [InlineData(2, 160)]
    public void DifficultyScalesBothHeroPrefabs(int difficulty, int hp)
    {
        SaveController.currentDifficulty = difficulty;
        Story("Level1", 0);
        // At difficulty 2 both hero prefabs have 160 of 160 HP, and so does the clone made by a
        // switch.
        Assert.All(Assets.Heroes, h => Assert.Equal((hp, hp), (Hp(h).MaxHp, Hp(h).CurrentHp)));
        Switch();
        Assert.Equal((hp, hp), (Hp(Go("Hero0(Clone)")).MaxHp, Hp(Go("Hero0(Clone)")).CurrentHp));
    }

    [Theory]
    [InlineData("Level1", null, LevelType.LEVEL, 1)]
    [InlineData("Level2", "InfiniteLevel10", LevelType.INFINITE, 10)]
    public void LevelStringChoosesStoryOrEndless(string scene, string level, LevelType type, int number)
    {
        // A null string in Level1 gives story level 1; InfiniteLevel10 gives endless level 10.
        SaveController.currentLevelString = level;
        Load(scene);
        Engine.Run(0.5f);
        var lc = Find<LevelController>();
        bool endless = type == LevelType.INFINITE;
        Assert.Equal((type, number), (lc.levelType, lc.levelNumber));
        // Endless mode shows ScorePanel, turns off the story wave object and spawns an enemy
        // clone.
        Assert.Equal((endless, !endless), (Go("ScorePanel") != null, lc.enemyWaveSystem.gameObject.activeSelf));
        Assert.Equal((endless, endless), (Find<InfiniteWaveSystem>().enabled, Go("Enemy(Clone)") != null));
        Assert.True(lc.spawnPoints[0].activeSelf);
    }
}
