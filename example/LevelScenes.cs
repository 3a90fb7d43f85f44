using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

// The level scenes as Unity's scene files hold them; one builder makes Level1/Level2, offline or online ("MP").
public static class LevelScenes
{
    const float Gap = 8f; // x between wave k and wave k + 1; wave k's enemies stand at Gap * k + 5 and + 7

    public static void Register()
    {
        for (int n = 1; n <= 2; n++)
        {
            int lv = n;
            Engine.RegisterScene("Level" + lv, () => Level(lv, false));
            Engine.RegisterScene("Level" + lv + "MP", () => Level(lv, true));
        }
    }

    static Transform At(string name, Transform parent, float x, float y = 0f, float z = 0f, bool active = true)
    {
        var t = Build.Go(name, parent, active).transform;
        t.position = new Vector3(x, y, z);
        return t;
    }

    static BoxCollider Box(string name, Transform parent, Vector3 center, Vector3 size, bool trigger = false)
    {
        var b = At(name, parent, center.x, center.y, center.z).gameObject.AddComponent<BoxCollider>();
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    static Image Img(string name, Transform parent, Sprite sprite = null)
    {
        var i = Build.Add<Image>(name, parent);
        i.sprite = sprite;
        return i;
    }

    static void Level(int n, bool online)
    {
        int waves = 3, points = n == 1 ? 2 : 3, skip = n == 1 ? 2 : 1;
        var lc = Build.Add<LevelController>("LevelController");
        lc.gameObject.AddComponent<PhotonView>();
        lc.playerPrefabs = Assets.Heroes;
        lc.levelType = LevelType.LEVEL;
        lc.levelNumber = n;
        lc.previousSpawnPoints = n - 1;
        lc.secondSpawnPointWave = skip;
        lc.cameraBossHeightOffset = 3f;
        lc.distanceToTargetBoss = 12f;
        lc.bossDescriptions = new[] { "Runs the docks.\\nBlocks often, hits twice as hard." };
        lc.bossSprites = new[] { Assets.BossSprite };
        var input = Build.Add<InputManager>("InputManager");

        // The world: floor on the ground layer, the left boundary, the arena walls the boss fight pulls in.
        Box("Floor", null, new Vector3(40f, -0.5f, 0f), new Vector3(100f, 1f, 8f)).gameObject.layer = LayerMask.NameToLayer("Ground");
        Box("LeftCollider", null, new Vector3(-4f, 1f, 0f), new Vector3(1f, 4f, 8f)).gameObject.tag = "LeftCollider";
        lc.frontCollider = Box("FrontWall", null, new Vector3(40f, 1f, 4.5f), new Vector3(100f, 4f, 1f)).transform;
        lc.backCollider = Box("BackWall", null, new Vector3(40f, 1f, -4.5f), new Vector3(100f, 4f, 1f)).transform;

        // Spawn points, one a checkpoint, each at the start of the wave it resumes; offline each holds the second hero.
        SaveController.LoadData();
        var s = SaveController.currentLevelString;
        int cp = s != null && s.StartsWith("Infinite") ? 0 : Mathf.Clamp(SaveController.currentCheckPoint - lc.previousSpawnPoints, 0, points - 1);
        lc.spawnPoints = new GameObject[points];
        var heroes = new GameObject[points];
        for (int i = 0; i < points; i++)
        {
            var p = At("SpawnPoint" + i, null, Gap * i * skip, 0f, 0f, false);
            lc.spawnPoints[i] = p.gameObject;
            if (online) continue;
            heroes[i] = Object.Instantiate(Assets.Heroes[1], p);
            heroes[i].name = "Hero1";
            // The scene keeps the prefab's authored health; LevelController rescales only the prefab assets at runtime.
            var hs = heroes[i].GetComponent<HealthSystem>();
            hs.MaxHp = hs.CurrentHp = hs.DefaultMaxHp;
        }

        // The waves wait inactive; every area spans from the start to past its enemies, since the heroes stand where they spawn.
        var ws = Build.Add<EnemyWaveSystem>("EnemyWaveSystem", null, false);
        lc.enemyWaveSystem = ws;
        ws.EnemyWaves = new EnemyWave[waves];
        int count = 0;
        for (int k = 0; k < waves; k++)
        {
            var w = ws.EnemyWaves[k] = new EnemyWave();
            float end = Gap * k + 10f;
            w.AreaCollider = Box("Wave" + k + "Area", ws.transform, new Vector3((end - 6f) / 2f, 1f, 0f), new Vector3(end + 6f, 4f, 8f), true);
            for (int j = 0; j < 2; j++)
            {
                bool boss = n == 2 && k == waves - 1 && j == 1, gunman = n == 1 && k == 1 && j == 0;
                var e = Object.Instantiate(boss ? Assets.Boss : gunman ? Assets.Gunman : Assets.Enemy, new Vector3(Gap * k + 5f + 2f * j, 0f, j), Quaternion.identity, ws.transform);
                // The others keep their numbers: Level1 has Enemy1, Enemy2, Gunman1, Enemy4, ...
                count++;
                e.name = boss ? "Boss" : gunman ? "Gunman1" : "Enemy" + count;
                e.SetActive(false);
                w.EnemyList.Add(e);
            }
        }
        var inf = Build.Add<InfiniteWaveSystem>("InfiniteWaveSystem");
        inf.enabled = false;
        inf.enemyPrefabs = new[] { Assets.Enemy };
        inf.spawnPoints = new[] { At("InfiniteSpawn0", inf.transform, 7f), At("InfiniteSpawn1", inf.transform, 9f, 0f, 1f) };

        Build.Add<HealthPickup>("HealthPickup").transform.position = new Vector3(10f, 0f, 0f);
        var wp = Build.Add<WeaponPickup>("WeaponPickup");
        wp.transform.position = new Vector3(14f, 0f, 0f);
        wp.item = new StackItem { name = "Knife", icon = Assets.ItemIcon };

        // The box NPC beside the path: it runs off with its box when a hero comes within 5 units.
        var npc = At("NPC", null, 6f, 0f, 3f);
        npc.gameObject.AddComponent<Animator>();
        var no = npc.gameObject.AddComponent<NPCOutOfScene>();
        no.targetHand = At("Hand", npc, 6.3f, 1f, 3f);
        At("Grip", no.targetHand, 6.3f, 0.9f, 3.1f);
        no.box = At("Box", null, 6.6f, 0.3f, 3f);

        // The camera rig: follows the hero 2 up and 10 behind; the camera is its child 0.
        var cf = Build.Add<CameraFollow>("CameraFollow");
        cf.heightOffset = 2f;
        cf.distanceToTarget = 10f;
        if (!online) cf.target = heroes[cp].transform;
        cf.transform.position = new Vector3(online ? 0f : Gap * cp * skip, 2f, -10f);
        var cam = Build.Add<Camera>("Main Camera", cf.transform);
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<CamShake>();
        cam.gameObject.AddComponent<CamSlowMotionDelay>();
        cam.gameObject.AddComponent<AmplifyColorEffect>().BlendAmount = 1f;

        // The UI: UIManager with its menus by name (only HUD shown), the boss panel and the fader.
        var ui = Build.Add<UIManager>("Canvas");
        var c = ui.transform;
        var hud = Build.Go("HUD", c).transform;
        var score = Build.Go("ScorePanel", hud).transform;
        Build.Text("ScoreText", score, "0").gameObject.tag = "ScoreText";
        var bar = Build.Add<Slider>("PlayerHealthBar", hud);
        bar.value = 1f;
        Bar(bar.gameObject, Assets.PlayerIcons[1], Assets.PlayerIcons[0]);
        var bar2 = Build.Go("SecondaryPlayerHealthBar", hud);
        Build.Add<Slider>("Slider", bar2.transform).value = 1f;
        Bar(bar2, Assets.PlayerIcons[0], Assets.PlayerIcons[1]);
        var portrait = Img("Portrait", hud, Assets.PlayerImages[1]);
        portrait.gameObject.AddComponent<HUDPlayerPortrait>().playerPortrait = portrait;
        var inv = Build.Go("Inventory", hud).transform;
        Img("Item0", inv);
        Img("Item1", inv);
        foreach (var h in heroes)
            if (h != null)
            {
                h.GetComponent<Inventory>().inventoryImageContainer = inv;
                h.GetComponent<Inventory>().numItemSlots = 2;
            }
        lc.switchButton = Build.Button("ButtonSwitch", hud, input.OnSwitchButton);
        Build.Button("PauseButton", hud, () => ui.ShowMenu("Pause"));

        var pause = Build.Add<PauseScrn>("Pause", c, false);
        Build.Text("PauseText", pause.transform, "PAUSED");
        Build.Button("Resume", pause.transform, pause.ResumeGame);
        Build.Button("PauseMainMenu", pause.transform, pause.MainMenu);

        var over = Build.Add<GameOverScrn>("GameOver", c, false);
        var g = over.transform;
        over.canvasGroup = Hidden(over.gameObject);
        over.text = Build.Text("GameOverText", g, "GAME OVER");
        over.spGO = Build.Go("SinglePlayer", g, false);
        over.restartButton = Build.Button("GameOverRestart", over.spGO.transform, over.RestartScene).gameObject;
        Build.Button("GameOverMainMenu", g, over.MainMenu);
        over.mpGO = Build.Go("Ranking", g, false);
        var r = over.mpGO.transform;
        over.firstPlayerName = Build.Text("FirstPlayerName", r);
        over.firstPlayerScore = Build.Text("FirstPlayerScore", r);
        over.firstPlayerImage = Img("FirstPlayerImage", r);
        over.secondPlayerName = Build.Text("SecondPlayerName", r);
        over.secondPlayerScore = Build.Text("SecondPlayerScore", r);
        over.secondPlayerImage = Img("SecondPlayerImage", r);
        over.playerImages = Assets.PlayerImages;

        var sf = Build.Add<StageFinishedController>("LevelComplete", c, false);
        sf.canvasGroup = Hidden(sf.gameObject);
        Build.Text("StageText", sf.transform, "STAGE COMPLETE");
        sf.continueButton = Build.Button("Continue", sf.transform, sf.NextLevel).gameObject;
        sf.restartButton = Build.Button("StageRestart", sf.transform, sf.RestartScene).gameObject;
        Build.Button("StageMainMenu", sf.transform, sf.MainMenu);

        var wait = Build.Go("WaitForPlayer", c, false);
        Build.Text("WaitText", wait.transform, "Waiting for the other player...");
        var touch = Build.Go("TouchScreenControls", c, false);
        ui.menus = new[] { hud.gameObject, pause.gameObject, over.gameObject, sf.gameObject, wait, touch };

        // Boss panel children by index: 0 image, 1 frame, 2 name, 3 description; clickable once the intro sets blocksRaycasts.
        ui.BossPanel = Hidden(Build.Go("BossPanel", c));
        ui.BossPanel.blocksRaycasts = false;
        var bp = ui.BossPanel.transform;
        Img("BossImage", bp);
        Img("BossFrame", bp);
        Build.Text("BossName", bp);
        Build.Text("BossDescription", bp);
        Build.Button("BossFight", bp, lc.BossBattle);

        var fader = Img("Fader", c);
        fader.enabled = false;
        over.fader = fader.gameObject.AddComponent<UIFader>();
        over.fader.img = fader;

        if (!online) return;
        var mp = Build.Add<MultiplayerSpawn>("MultiplayerSpawn");
        mp.gameObject.AddComponent<PhotonView>();
        mp.playerPrefabs = Assets.Heroes;
        mp.playerSpawnPoints = new[] { At("PlayerSpawn1", mp.transform, 0f), At("PlayerSpawn2", mp.transform, -1.5f) };
        mp.levelController = lc;
        mp.enemyWaveSystem = ws.gameObject;
    }

    static CanvasGroup Hidden(GameObject go)
    {
        var g = go.AddComponent<CanvasGroup>();
        g.alpha = 0f;
        return g;
    }

    static void Bar(GameObject go, Sprite first, Sprite second)
    {
        var hb = go.AddComponent<HealthBar>();
        hb.isPlayer = true;
        hb.playerIcons = new[] { first, second };
        hb.icon = Img("Icon", go.transform, first);
    }
}
