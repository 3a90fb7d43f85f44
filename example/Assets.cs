using Photon.Pun;
using UnityEngine;

// The project's assets: the layer table, the hero and enemy prefabs (also in Resources for Photon), effects, settings, sprites.
public static class Assets
{
    public static GameObject[] Heroes = new GameObject[2];
    public static GameObject Enemy, Boss, Gunman;
    public static Sprite BossSprite, ItemIcon;
    public static Sprite[] PlayerImages = new Sprite[2], PlayerIcons = new Sprite[2];

    public static void Register()
    {
        Engine.Layers = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Enemy", "DestroyableObject", "Ground" };
        for (int i = 0; i < 2; i++)
        {
            var h = Unit("Hero" + i, "Player", 200);
            h.AddComponent<UnitState>();
            h.AddComponent<PlayerMovement>();
            h.AddComponent<PlayerCombat>();
            h.AddComponent<Inventory>();
            Gfx(h);
            Heroes[i] = h;
            PlayerImages[i] = Blank("Hero" + i + "Image");
            PlayerIcons[i] = Blank("Hero" + i + "Icon");
        }
        var names = new TextAsset("Rocco\nVinnie\nSal\nBruno\nMickey\nTony");
        names.name = "EnemyNames";
        Engine.RegisterAsset("EnemyNames", names);
        Enemy = Foe("Enemy", false, 60, 10, 15, names);
        Boss = Foe("Boss", true, 250, 20, 30, names);
        Gunman = Foe("Gunman", false, 60, 10, 15, names);
        var gun = Gunman.GetComponent<EnemyAI>();
        gun.gunMan = gun.weaponAttack = true;
        Build.Add<Renderer>("Model", gun.GFX.transform); // the firing check reads its isVisible
        // The shot comes last, as weaponAttack wants; its box spans 1.7 to 5.3 ahead, so it reaches a hero 2 to 5 units away.
        var shot = Attack(gun.animator, "Shoot", 12);
        shot.collDistance = 3.5f;
        shot.CollSize = 3.6f;
        gun.AttackList = new[] { gun.AttackList[0], gun.AttackList[1], shot };
        foreach (var e in new[] { "HitEffect", "DefendEffect", "DustEffectLand" }) Engine.RegisterAsset(e, Engine.CreatePrefab(e));
        var gs = ScriptableObject.CreateInstance<GameSettings>();
        gs.name = "GameSettings";
        gs.showFPSCounter = true;
        Engine.RegisterAsset("GameSettings", gs);
        BossSprite = Blank("BossSprite");
        ItemIcon = Blank("KnifeIcon");
    }

    static Sprite Blank(string name)
    {
        var s = new Sprite();
        s.name = name;
        return s;
    }

    // Root of a hero or enemy: tag and layer, body, capsule 2 high standing on its feet, health, network view.
    static GameObject Unit(string name, string kind, int hp)
    {
        var go = Engine.CreatePrefab(name);
        go.tag = kind;
        go.layer = LayerMask.NameToLayer(kind);
        go.AddComponent<Rigidbody>();
        var c = go.AddComponent<CapsuleCollider>();
        c.center = Vector3.up;
        c.height = 2f;
        c.radius = 0.3f;
        var hs = go.AddComponent<HealthSystem>();
        hs.MaxHp = hs.CurrentHp = hs.DefaultMaxHp = hp;
        go.AddComponent<PhotonView>();
        Engine.RegisterAsset(name, go);
        return go;
    }

    static UnitAnimator Gfx(GameObject go)
    {
        var g = Build.Go("GFX", go.transform);
        g.AddComponent<Animator>();
        return g.AddComponent<UnitAnimator>();
    }

    // Two punches of different damage, each landing 0.2 s into its animation; the box reaches a hero within attackRangeDistance.
    static GameObject Foe(string name, bool boss, int hp, int punch1, int punch2, TextAsset names)
    {
        var go = Unit(name, "Enemy", hp);
        if (boss) Build.Go("CameraPoint", go.transform).transform.localPosition = new Vector3(0f, 1.6f, -4f);
        var ai = go.AddComponent<EnemyAI>();
        ai.animator = Gfx(go);
        ai.GFX = ai.animator.gameObject;
        ai.rb = go.GetComponent<Rigidbody>();
        ai.capsule = go.GetComponent<CapsuleCollider>();
        ai.AttackList = new[] { Attack(ai.animator, "Punch1", punch1), Attack(ai.animator, "Punch2", punch2) };
        ai.CollisionLayer = 1 << LayerMask.NameToLayer("Ground");
        ai.sightDistance = 30f;
        ai.KnockdownTimeout = 1f;
        ai.xp = boss ? 100 : 20;
        ai.enemyNamesList = names;
        ai.pickARandomName = !boss;
        ai.isBoss = boss;
        if (boss) ai.enemyName = "Big Sal";
        // The boss blocks plain hits while idle or walking, and strikes back after some blocks.
        ai.defend = ai.attackAfterDefend = boss;
        ai.attackAfterDefendChance = boss ? 40 : 0;
        return go;
    }

    static DamageObject Attack(UnitAnimator gfx, string trigger, int damage)
    {
        gfx.GetComponent<Animator>().AddEvent(trigger, new AnimationEvent { functionName = "CheckForHit", time = 0.2f });
        return new DamageObject(damage, null) { animTrigger = trigger, duration = 0.8f, CollSize = 1.4f, collDistance = 1f, collHeight = 1f };
    }
}
