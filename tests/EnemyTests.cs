/*
 * Drives enemy behaviour through loaded scenes. Each test sets save state, loads a level, sends
 * text commands through Do (where it expects an empty reply), and moves game time on with
 * Engine.Step, Engine.Run or Until. It then checks enemy states, health, animator trigger counts
 * and layer collision flags. Story loads Level1 with a story level string and returns the first
 * hero. The helpers search by name on every call, so they also find clones that appear later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : SceneTest
{
    /// <summary>
    /// First throws when no enemy has that name.
    /// </summary>
    static EnemyAI E(string name) => Object.FindObjectsOfType<EnemyAI>().First(e => e.name == name);
    static int Hp(Component c) => c.GetComponent<HealthSystem>().CurrentHp;
    static int Alive() => Object.FindObjectsOfType<EnemyAI>().Count(e => !e.isDead);
    /// <summary>
    /// The count comes from the Animator on the object that e.animator refers to.
    /// </summary>
    static int Count(EnemyAI e, string trigger) => e.animator.GetComponent<Animator>().TriggerCount(trigger);

    // Runs frames until c holds (at most 10 s); returns the game time that took.
    static float Until(Func<bool> c)
    {
        // Time.time is read before and after, so the result is game time rather than frames; the
        // Assert fails the test if 10 s pass without c holding.
        float t0 = Time.time;
        while (!c() && Time.time - t0 < 10f) Engine.Step();
        Assert.True(c());
        return Time.time - t0;
    }

    static Transform Story()
    {
        // Set before Load so that the level reads it when it starts.
        SaveController.currentLevelString = "StoryLevel1";
        Load("Level1");
        return GameObject.Find("Hero1").transform;
    }

    [Fact]
    public void EnemyWalksUpAndLandsEachPlayedAttack()
    {
        var hero = Story();
        var e = E("Enemy1");
        // A 60 hit kills a story enemy (one hit of 5 elsewhere leaves 55), so only Enemy1 is left
        // to attack.
        Assert.Equal("", Do("hit Enemy2 60"));
        var drops = new List<int>();
        int hp = Hp(hero);
        // Each pass waits for the next change in the hero's HP and records the drop, so two landed
        // attacks give two entries.
        while (drops.Count < 2)
        {
            Until(() => Hp(hero) != hp);
            drops.Add(hp - Hp(hero));
            hp = Hp(hero);
        }
        Assert.Equal(new[] { 10, 15 }, drops);
        Assert.Equal((1, 1), (Count(e, "Punch1"), Count(e, "Punch2")));
        // The enemy stopped within its attack range, but no nearer than 0.4 in x.
        Assert.InRange(e.transform.position.x, 0.4f, e.attackRangeDistance);
    }

    [Fact]
    public void BossBlocksAndStrikesBackUnlessUnblockableThenHitRecovers()
    {
        // Checkpoint 3 of StoryLevel2 starts at the boss wave.
        SaveController.currentCheckPoint = 3;
        SaveController.currentLevelString = "StoryLevel2";
        Load("Level2");
        var e = E("Boss");
        int blocks = 0;
        // Each block may end in a counter; the counter's attack comes 0.1 s after the block.
        do
        {
            Do("hit Boss 20");
            // A plain 20 hit is blocked, so HP stays at 250; the loop goes on until, 0.15 s later,
            // the boss has left DEFEND, with a cap of 20 tries.
            Assert.Equal((UNITSTATE.DEFEND, 250), (e.enemyState, Hp(e)));
            Engine.Run(0.15f);
        }
        while (e.enemyState == UNITSTATE.DEFEND && ++blocks < 20);
        Assert.Equal(UNITSTATE.ATTACK, e.enemyState);
        // The test needs at least one block, and a counter before the cap.
        Assert.InRange(blocks, 1, 19);
        Assert.NotNull(GameObject.Find("DefendEffect(Clone)"));
        Do("hit Boss 20 unblockable");
        // The unblockable hit costs 20 (250 → 230) and fires one of the two hit triggers.
        Assert.Equal((UNITSTATE.HIT, 230, 1), (e.enemyState, Hp(e), Count(e, "Hit1") + Count(e, "Hit2")));
        Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
        Assert.InRange(Until(() => e.enemyState != UNITSTATE.HIT), 0.39f, 0.42f);
        Assert.True(e.transform.position.x > 23.3f, "knocked back, away from the hero");
    }

    [Fact]
    public void GunmanInTheLaneShootsTheHeroFromRange()
    {
        var hero = Story();
        // The two Steps after clearing Enemy1 and Enemy2 let the next wave appear, so the hit on
        // Enemy4 finds it.
        Do("hit Enemy1 60");
        Do("hit Enemy2 60");
        Engine.Step();
        Engine.Step();
        Assert.Equal("", Do("hit Enemy4 60"));
        var g = E("Gunman1");
        int hp = Hp(hero);
        Until(() => Hp(hero) != hp);
        // A 12 drop with no punch trigger means the damage came from a shot, and the gunman stayed
        // more than 2 units away.
        Assert.Equal((12, 0, 0), (hp - Hp(hero), Count(g, "Punch1"), Count(g, "Punch2")));
        Assert.True(Vector3.Distance(g.transform.position, hero.position) > 2f);
    }

    [Fact]
    public void AttackCutByStunMissesAndStunWearsOff()
    {
        var hero = Story();
        var e = E("Enemy1");
        Until(() => e.enemyState == UNITSTATE.ATTACK);
        Do("hit Enemy1 5 stun");
        Engine.Run(0.5f);
        // After 0.5 s the hero still has 200 HP, so the attack that the stun cut off missed; the
        // enemy has 60 − 5 = 55.
        Assert.Equal((200, 55, UNITSTATE.STUN), (Hp(hero), Hp(e), e.enemyState));
        Assert.InRange(Until(() => e.enemyState != UNITSTATE.STUN), 4.05f, 4.15f);
        Assert.Equal(1, Count(e, "Stun"));
    }

    [Fact]
    public void KnockDownIgnoresNonGroundHitsAndStandsUp()
    {
        Story();
        var e = E("Enemy1");
        Do("hit Enemy1 5 knockdown");
        Assert.Equal(UNITSTATE.KNOCKDOWN, e.enemyState);
        Until(() => e.enemyState == UNITSTATE.KNOCKDOWNGROUNDED);
        Do("hit Enemy1 5");
        // HP stays at 55, so a plain hit on a grounded enemy does no damage.
        Assert.Equal((UNITSTATE.KNOCKDOWNGROUNDED, 55), (e.enemyState, Hp(e)));
        float down = Until(() => e.enemyState == UNITSTATE.STANDUP);
        // Measured from KNOCKDOWNGROUNDED, the enemy gets up about 0.5 s after KnockdownTimeout.
        Assert.InRange(down, e.KnockdownTimeout + 0.4f, e.KnockdownTimeout + 0.6f);
        Assert.InRange(Until(() => e.enemyState == UNITSTATE.IDLE), e.standUpTime - 0.02f, e.standUpTime + 0.02f);
        Assert.True(e.transform.position.x > 6f);
    }

    [Theory]
    [InlineData("stun", UNITSTATE.STUN, "")]
    [InlineData("knockdown", UNITSTATE.KNOCKDOWNGROUNDED, "ground")]
    public void HitCuttingAStunOrKnockdownGivesEnemyCollisionsBack(string effect, UNITSTATE state, string hit)
    {
        Story();
        var e = E("Enemy1");
        int layer = LayerMask.NameToLayer("Enemy");
        Do("hit Enemy1 5 " + effect);
        Until(() => e.enemyState == state);
        // While stunned or down, Enemy-layer colliders ignore each other; the cutting hit turns
        // that off again. A grounded enemy needs a "ground" hit, because plain hits do nothing to
        // it.
        Assert.True(Physics.GetIgnoreLayerCollision(layer, layer));
        Do("hit Enemy1 5 " + hit);
        Assert.False(Physics.GetIgnoreLayerCollision(layer, layer));
    }

    [Fact]
    public void SixthHitOnMayKnockDown()
    {
        Story();
        var e = E("Enemy1");
        int hits = 0;
        // hits counts the hits after the first, so if the sixth hit knocks the enemy down, the
        // loop ends with hits at 5.
        do Do("hit Enemy1 1"); while (e.enemyState == UNITSTATE.HIT && ++hits < 30);
        Assert.Equal(UNITSTATE.KNOCKDOWN, e.enemyState);
        Assert.InRange(hits, 5, 29);
    }

    [Fact]
    public void WavesWakeInTurnAndTheLastFinishesTheStage()
    {
        Story();
        Assert.Equal(new[] { "Enemy1", "Enemy2" }, Object.FindObjectsOfType<EnemyAI>().Select(e => e.name).OrderBy(n => n));
        for (int n = 1; n <= 6; n++)
        {
            Assert.Equal("", Do("hit " + EnemyName(n) + " 60"));
            Engine.Step();
            Engine.Step();
            // The number left alive after each kill; the sixth kill leaves none.
            Assert.Equal(new[] { 1, 2, 1, 2, 1, 0 }[n - 1], Alive());
            Assert.False(GameObject.Find("LevelComplete") != null && n < 6);
        }
        Assert.Equal((false, true), (GameObject.Find("HUD") != null, GameObject.Find("LevelComplete") != null));
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 1)]
    [InlineData(2, 0)]
    public void EndlessKillScoresOnceAndTheNextWaveComes(int actor, int spawned)
    {
        // Actor 0 loads the endless level alone, while actors 1 and 2 use the room and join
        // commands; with actor 2 no enemy appears, so the test stops after the count.
        if (actor == 0)
        {
            SaveController.currentLevelString = "InfiniteLevel1";
            Load("Level1");
        }
        else
        {
            Do("room " + actor + " Infinite1");
            Do("join");
        }
        Engine.Step();
        Assert.Equal(spawned, Alive());
        if (spawned == 0) return;
        Assert.Equal("", Do("hit Enemy(Clone) 60"));
        Engine.Step();
        // One kill adds 20 to the score, and the next step already shows two enemies.
        Assert.Equal((20, 2), (Find<LevelController>().score, Alive()));
        Engine.Run(1.1f);
        Assert.Equal(2, Object.FindObjectsOfType<EnemyAI>().Length);
    }

    [Fact]
    public void EnemyGetsARandomNameAndDifficultyHealth()
    {
        SaveController.currentDifficulty = 2;
        Story();
        var names = new[] { "Rocco", "Vinnie", "Sal", "Bruno", "Mickey", "Tony" };
        foreach (var e in Object.FindObjectsOfType<EnemyAI>())
        {
            Assert.Contains(e.enemyName, names);
            // At difficulty 2 every enemy has 78 of 78 HP.
            Assert.Equal((78, 78), (Hp(e), e.GetComponent<HealthSystem>().MaxHp));
        }
    }
}
