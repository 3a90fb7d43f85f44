/*
 * Plays the online scenes with the second client driven by text commands: "room" opens a level as
 * a given actor with an optional level type, "join" brings the other player in, and "hit",
 * "remote-score" and "leave" act on enemies, the other score and the other player. The tests check
 * spawn points and wave targets, which kills score, the game-over ranking, the stream and RPC
 * handlers of heroes and enemies, and which buttons actor 1 and actor 2 see. Stream turns an
 * owner's writes into a reading stream so a copy can be fed directly, and Clear beats enemies in
 * order with short runs between them.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests : SceneTest
{
    /// <summary>
    /// Matches a UIManager menu by object name; First throws if no menu has that name.
    /// </summary>
    static bool Open(string menu) => Find<UIManager>().menus.First(m => m.name == menu).activeSelf;
    static EnemyAI Foe(int wave, int i) => Find<LevelController>().enemyWaveSystem.EnemyWaves[wave].EnemyList[i].GetComponent<EnemyAI>();
    /// <summary>
    /// Deals 999 damage with no attacker, which the tests treat as enough to end the hero.
    /// </summary>
    static void Kill(string hero) => Go(hero).GetComponent<PlayerCombat>().Hit(new DamageObject(999, null));

    // The room with both clients in it: ROOM is "ACTOR LEVEL [LEVELTYPE]".
    static void Play(string room)
    {
        Assert.Equal("", Do("room " + room));
        Assert.Equal("", Do("join"));
        Engine.Run(0.1f);
    }

    // Beats the first n enemies, wave by wave.
    static void Clear(int n)
    {
        for (int i = 1; i <= n; i++)
        {
            // A tenth of a second before each odd-numbered enemy, and once after the last, lets
            // the game advance between hits.
            if (i % 2 == 1) Engine.Run(0.1f);
            Assert.Equal("", Do("hit " + EnemyName(i) + " 999"));
        }
        Engine.Run(0.1f);
    }

    // What the owner writes, as the remote copy reads it.
    static PhotonStream Stream(IPunObservable owner)
    {
        // The first stream writes and the owner fills it; its bytes then become a stream in read
        // mode, the form a remote copy's OnPhotonSerializeView receives, and default fills the
        // message-info argument.
        var s = new PhotonStream(true);
        owner.OnPhotonSerializeView(s, default);
        return new PhotonStream(false, s.ToArray());
    }

    [Theory]
    [InlineData(1, "Level1MP", 0f)]
    [InlineData(2, "Infinite1", -1.5f)]
    public void HeroSpawnsAtItsPointAndTheSecondSpawnStartsTheWaves(int actor, string level, float x)
    {
        Assert.Equal("", Do($"room {actor} {level}"));
        var hero = Go("Player" + actor).transform;
        // Actor 1 spawns at x 0 and actor 2 at x -1.5, and the camera follows the hero just
        // spawned.
        Assert.Equal((x, hero), (hero.position.x, Find<CameraFollow>().target));
        Assert.Equal((true, false), (Open("WaitForPlayer"), Open("HUD")));
        Assert.Equal("", Do("join"));
        // One frame after join closes WaitForPlayer, opens the HUD and lists both heroes, ordered
        // by owner actor 1 then 2.
        Engine.Step();
        var p = Find<MultiplayerSpawn>().players;
        Assert.Equal((false, true), (Open("WaitForPlayer"), Open("HUD")));
        Assert.Contains(hero.gameObject, p);
        Assert.Equal(new[] { 1, 2 }, p.Select(h => h.GetPhotonView().OwnerActorNr));
        var ws = Find<LevelController>().enemyWaveSystem;
        // Levels named "Level..." run the wave-system object; the others enable the endless wave
        // system instead.
        bool story = level.StartsWith("Level");
        Assert.Equal((story, !story), (ws.gameObject.activeSelf, Find<InfiniteWaveSystem>().enabled));
        // The six story enemies, taken wave after wave, target the two heroes in turn: entries 0,
        // 1, 0, 1, 0, 1 of the player list.
        if (story)
            Assert.Equal(Enumerable.Range(0, 6).Select(i => p[i % 2]), ws.EnemyWaves.SelectMany(w => w.EnemyList).Select(e => e.GetComponent<EnemyAI>().target));
    }

    [Fact]
    public void MasterWaitsForTheOtherPlayerWithoutBossIntroOrPause()
    {
        Assert.Equal("", Do("room 1 Level2MP"));
        Assert.True(Open("WaitForPlayer"));
        // Adding the player closes the wait menu before the second hero exists; that hero is then
        // created for actor 2 and SpawnPlayer arrives as an RPC.
        PhotonNetwork.AddPlayer(2, "Player2");
        Assert.False(Open("WaitForPlayer"));
        PhotonNetwork.InstantiateFor(2, "Hero1", Vector3.zero, Quaternion.identity);
        Find<MultiplayerSpawn>().photonView.Receive("SpawnPlayer");
        // Only this client's health bar exists; no object named SecondaryPlayerHealthBar is found.
        Assert.Equal((true, null), (Go("PlayerHealthBar") != null, Go("SecondaryPlayerHealthBar")));
        Clear(4);
        // After four enemies the boss AI is enabled while every PlayerMovement stays enabled.
        Assert.True(Go("Boss").GetComponent<EnemyAI>().enabled);
        Assert.All(Object.FindObjectsOfType<PlayerMovement>(), m => Assert.True(m.enabled));
        Assert.Equal("", Do("click PauseButton"));
        // Online, pausing leaves timeScale at 1.
        Assert.Equal(1f, Time.timeScale);
        // Joining the two replies means both commands must return empty.
        Assert.Equal("", Do("hit Boss 999 unblockable") + Do("hit Enemy5 999"));
        Engine.Run(0.1f);
        Assert.True(Open("LevelComplete"));
        // Even actor 1 gets no Continue after Level2MP, unlike Level1MP.
        Assert.False(Find<StageFinishedController>().continueButton.activeSelf);
    }

    /// <summary>
    /// One kill gives this client 20, so a remote 30 puts Player2 first with image 1, and a 20-20
    /// tie keeps Player1 first with image 0.
    /// </summary>
    [Theory]
    [InlineData(30, "Player2 30 Player1 20", 1)]
    [InlineData(20, "Player1 20 Player2 20", 0)]
    public void GameOverRanksTheBetterScoreFirstAndATieToPlayerOne(int remote, string ranking, int image)
    {
        Play("1 Level1MP");
        Assert.Equal("", Do("hit Enemy1 999"));
        Assert.Equal("", Do("remote-score " + remote));
        var lc = Find<LevelController>();
        // As actor 1, score and firstScore both hold the local 20 and secondScore takes the remote
        // value.
        Assert.Equal((20, 20, remote), (lc.score, lc.firstScore, lc.secondScore));
        Kill("Player1");
        var g = Find<GameOverScrn>();
        Assert.True(g.mpGO.activeSelf);
        Assert.Equal(ranking, string.Join(" ", g.firstPlayerName.text, g.firstPlayerScore.text, g.secondPlayerName.text, g.secondPlayerScore.text));
        Assert.Equal((Assets.PlayerImages[image], Assets.PlayerImages[1 - image]), (g.firstPlayerImage.sprite, g.secondPlayerImage.sprite));
    }

    [Theory]
    [InlineData("Hero1(Clone)", 1)]
    [InlineData("Player1", 0)]
    public void KillScoresOnlyForTheStrikingClientInTheRankedMode(string striker, int levelType)
    {
        // The third room argument is the level type. In type 1 a kill by the other client's hero
        // scores nothing here, and in type 0 neither does this client's own hero; either way the
        // enemy dies and all three scores stay 0.
        Play("1 Level1MP " + levelType);
        var e = Foe(0, 0);
        e.Hit(new DamageObject(999, Go(striker)));
        var lc = Find<LevelController>();
        Assert.Equal((true, 0, 0, 0), (e.isDead, lc.score, lc.firstScore, lc.secondScore));
    }

    [Fact]
    public void GameOverNamesTheRemainingPlayerWhenTheOtherHasLeft()
    {
        Play("2 Level1MP");
        Assert.Equal("", Do("remote-score 30"));
        // Actor 1 is gone from the list before this client handles the leave.
        Find<LevelController>().enabled = false;
        PhotonNetwork.RemovePlayer(1);
        Kill("Player2");
        var g = Find<GameOverScrn>();
        Assert.True(g.mpGO.activeSelf);
        // With actor 1 gone its name is empty, yet its remote 30 still ranks first; Player2
        // follows with 0.
        Assert.Equal(" 30 Player2 0", string.Join(" ", g.firstPlayerName.text, g.firstPlayerScore.text, g.secondPlayerName.text, g.secondPlayerScore.text));
    }

    [Fact]
    public void StreamsReachTheRemoteCopyAndEnemyRpcsTheirMethods()
    {
        Play("2 Level1MP 0");
        var mine = Go("Player2").GetComponent<UnitState>();
        var copy = Go("Hero0(Clone)").GetComponent<UnitState>();
        mine.currentState = UNITSTATE.WALK;
        // The copy takes the owner's state from the stream.
        copy.OnPhotonSerializeView(Stream(mine), default);
        Assert.Equal(UNITSTATE.WALK, copy.currentState);
        EnemyAI e = Foe(0, 0), e2 = Foe(0, 1), e3 = Foe(1, 0);
        // The two targets start different so that the copied one can be seen.
        Assert.NotEqual(e3.target, e2.target);
        e2.OnPhotonSerializeView(Stream(e3), default);
        // Reading e3's stream gives e2 e3's target and leaves e2 inactive too.
        Assert.Equal((e3.target, false), (e2.target, e2.gameObject.activeSelf));
        e3.target = null;
        // A null target travels as well and clears e2's.
        e2.OnPhotonSerializeView(Stream(e3), default);
        Assert.Null(e2.target);
        // Each RPC is received on e's view and must leave the matching state; KnockDownPhoton
        // carries a hero's view ID and AttackPhoton an attack index.
        void Rpc(string m, UNITSTATE s, params object[] a)
        {
            e.photonView.Receive(m, a);
            Assert.Equal(s, e.enemyState);
        }
        Rpc("StunPhoton", UNITSTATE.STUN);
        Rpc("ElectrocutePhoton", UNITSTATE.ELECTROCUTE);
        Rpc("KnockDownPhoton", UNITSTATE.KNOCKDOWN, mine.photonView.ViewID);
        Rpc("AttackPhoton", UNITSTATE.ATTACK, 0);
    }

    [Fact]
    public void RemoteEnemyHitsWithTheLastAttackRebuiltFromTheStream()
    {
        Play("2 Level1MP");
        EnemyAI e1 = Foe(0, 0), e2 = Foe(0, 1);
        var hp = Go("Player2").GetComponent<HealthSystem>();
        // One unit left of e2 puts the hero within reach of its hit.
        hp.transform.position = e2.transform.position + Vector3.left;
        int before = hp.CurrentHp;
        e2.photonView.Receive("AttackPhoton", 0);
        e1.photonView.Receive("AttackPhoton", 1);
        // e2 chose attack 0 itself, but after reading e1's stream, which carries attack 1, its hit
        // takes 15 points.
        e2.OnPhotonSerializeView(Stream(e1), default);
        e2.photonView.Receive("CheckForHitPhoton");
        Assert.Equal(before - 15, hp.CurrentHp);
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(2)]
    public void AttackIndexOutsideTheListIsDropped(int index)
    {
        Play("2 Level1MP");
        var e = Foe(0, 0);
        e.photonView.Receive("AttackPhoton", index);
        Assert.Equal(UNITSTATE.IDLE, e.enemyState);
    }

    [Fact]
    public void OtherPlayerLeavingSendsToTheMenuWithTheDisconnectNotice()
    {
        Play("1 Level1MP");
        // One step and half a second cover the return to MainMenu, the disconnect and the notice
        // fading in.
        Assert.Equal("", Do("leave"));
        Engine.Step();
        Engine.Run(0.5f);
        var p = Go("DisconnectPanel").GetComponent<CanvasGroup>();
        Assert.Equal(("MainMenu", false, 1f, true), (SceneManager.GetActiveScene().name, PhotonNetwork.IsConnected, p.alpha, p.interactable));
        Assert.Equal("", Do("click DisconnectOK"));
        Assert.Equal((false, false), (SaveController.mpDisconnect, p.interactable));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void OnlineScreensHideRestartAndContinueForTheNonMaster(int actor)
    {
        // Type 0 is used; game over hides restart for both actors. After all six enemies restart
        // stays hidden, Continue shows only for actor 1, and clicking it loads Level2MP.
        Play(actor + " Level1MP 0");
        Kill("Player" + actor);
        var g = Find<GameOverScrn>();
        Assert.Equal((true, false), (g.spGO.activeSelf, g.restartButton.activeSelf));
        Clear(6);
        var s = Find<StageFinishedController>();
        Assert.Equal((false, actor == 1), (s.restartButton.activeSelf, s.continueButton.activeSelf));
        if (actor == 2) return;
        Assert.Equal("", Do("click Continue"));
        Engine.Step();
        Assert.Equal("Level2MP", SceneManager.GetActiveScene().name);
    }
}
