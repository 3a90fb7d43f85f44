/*
 * Runs one level scene. It sets the level's kind and number, scales hero health to the difficulty
 * and, offline, sets the starting checkpoint and waves. It then drives the camera and UI through
 * boss intros and fights, tracks score, and swaps between two hero prefabs. Awake and Start fill
 * the shared references (camera, UI, sliders, saved offsets) that later calls rely on, so the boss
 * and switch paths assume both have run. A boss fight runs FocusTarget, FocusCoroutine,
 * BossBattle, then EnterBossBattle, and ExitBossBattle undoes its camera and wall changes; a
 * switch runs from the SWITCH input through SwitchPlayerCoroutine into ContinueSwitch. Online,
 * Photon callbacks and RPCs handle the wait screen, score sharing and leaving when the other
 * player goes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using NorroLix.TutorialMaster;

/// <summary>
/// Deriving from MonoBehaviourPunCallbacks makes Photon call the room callbacks below and gives
/// access to photonView for the RPCs.
/// </summary>
public class LevelController : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Two hero prefabs alternated by switching; Awake scales their health, and currentPlayer picks
    /// which one the next switch instantiates.
    /// </summary>
    public GameObject[] playerPrefabs;
    public Button switchButton;
    /// <summary>
    /// Index of the prefab the next switch spawns; each switch flips it between 0 and 1.
    /// </summary>
    private int currentPlayer = 0;
    /// <summary>
    /// Hit points of the hero off stage; Start seeds it offline from the first prefab's HP, and
    /// each switch trades it with the outgoing hero's HP.
    /// </summary>
    public int previousHealth;
    /// <summary>
    /// Inventory component added to this object in Start; it holds the off-stage hero's slot count,
    /// items and image container between switches.
    /// </summary>
    private Inventory previousPlayerInventory; 
    public LevelType levelType;
    public int levelNumber;
    public int score = 0;
    private Text scoreText;
    private CameraFollow cameraFollow;
    private Camera currentCamera;
    private Transform target;
    /// <summary>
    /// Camera position and Euler rotation saved by FocusCoroutine before the boss close-up;
    /// EnterBossBattle tweens the camera back to them.
    /// </summary>
    private Vector3 position;
    private Vector3 rotation;
    private UIManager uIManager;
    private PlayerMovement playerMovement;
    private GameObject bossEnemy;
    private float fov;
    /// <summary>
    /// Read offline in Start; both the boss fight entry and exit tween the camera back to this FOV.
    /// </summary>
    private float initialFov;
    public float bossFOV = 30f;
    private EnemyAI enemyAI;
    private Coroutine focusCoroutine;

    /// <summary>
    /// Normal CameraFollow offsets read in Start and restored by ExitBossBattle; the matching Boss
    /// fields are the values EnterBossBattle tweens to.
    /// </summary>
    private float cameraHeightOffset;
    public float cameraBossHeightOffset;
    
    private float distanceToTarget;
    public float distanceToTargetBoss;

    /// <summary>
    /// Arena walls that EnterBossBattle pulls 1.5 units toward each other on z and ExitBossBattle
    /// moves back.
    /// </summary>
    public Transform frontCollider;
    public Transform backCollider;

    public GameObject[] spawnPoints;
    /// <summary>
    /// Subtracted from the saved checkpoint to get the spawnPoints index; secondSpawnPointWave is
    /// how many waves each index step skips.
    /// </summary>
    public int previousSpawnPoints;
    public int secondSpawnPointWave;

    public EnemyWaveSystem enemyWaveSystem;

    /// <summary>
    /// Indexed by EnemyAI.bossNumber, as bossSprites is; a literal backslash-n in the text becomes
    /// a line break on the panel.
    /// </summary>
    [TextArea]
    public string[] bossDescriptions;

    public Sprite[] bossSprites;

    private Slider primaryPlayerHealthBarSlider;
    private Slider secondaryPlayerHealthBarSlider;

    public bool firstPlayerDead;
    public bool secondPlayerDead;

    /// <summary>
    /// Written by SyncScore: actor 1's score goes to firstScore and any other actor's goes to
    /// secondScore.
    /// </summary>
    public int firstScore;
    public int secondScore;

    private TutorialMasterManager tmManager;

    /// <summary>
    /// Hero states from which a SWITCH input may start a switch; SWITCHING is absent, so input on a
    /// hero that is mid-switch is ignored.
    /// </summary>
    private List<UNITSTATE> SwitchStates = new List<UNITSTATE>()
    {
       UNITSTATE.IDLE,
       UNITSTATE.DEFEND,
       UNITSTATE.WALK
    };


    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static input event from calling
    /// into a disabled or destroyed controller.
    /// </summary>
    private void OnEnable()
    {
        InputManager.onCombatInputEvent += CombatInputEvent;
    }

    private void OnDisable()
    {
        InputManager.onCombatInputEvent -= CombatInputEvent;
    }

    void Awake()
    {
        SaveController.LoadData();
        // The menu names the level in currentLevelString ("StoryLevel2", "InfiniteLevel5"); unset,
        // the scene's own values stay.
        if (!string.IsNullOrEmpty(SaveController.currentLevelString))
        {
            // Any name not starting with "Infinite" is a story level; the number is the first run
            // of digits, and a name with no digits makes int.Parse throw.
            levelType = SaveController.currentLevelString.StartsWith("Infinite") ? LevelType.INFINITE : LevelType.LEVEL;
            levelNumber = int.Parse(System.Text.RegularExpressions.Regex.Match(SaveController.currentLevelString, @"\d+").Value);
        }
        // For example, DefaultMaxHp 100 with multiplier 1.5 gives 150; the int cast drops any
        // fraction, and current HP is filled to the new maximum.
        foreach (var player in playerPrefabs)
        {
            var playerhs = player.GetComponent<HealthSystem>();
            
            playerhs.MaxHp = (int)(playerhs.DefaultMaxHp * SaveController.difficultyPlayerMultipliers[SaveController.currentDifficulty]);
            playerhs.CurrentHp = playerhs.MaxHp;
        }
      
        currentPlayer = 0;
        firstPlayerDead = false;
        secondPlayerDead = false;

        if (!PhotonNetwork.IsConnected && levelType == LevelType.LEVEL)
        {
            Debug.Log(SaveController.currentCheckPoint.ToString());
            spawnPoints[SaveController.currentCheckPoint - previousSpawnPoints].SetActive(true);
            // With checkpoint 3, previousSpawnPoints 2 and secondSpawnPointWave 4, spawnPoints[1]
            // is activated and the wave system starts at wave 4, so waves 0 to 3 are cleared
            // below.
            enemyWaveSystem.currentWave = (SaveController.currentCheckPoint - previousSpawnPoints) * secondSpawnPointWave;
            enemyWaveSystem.gameObject.SetActive(true);
            if (SaveController.currentCheckPoint - previousSpawnPoints > 0)
            {
                // Every wave before the start wave is cleared, however many checkpoints are skipped.
                for (var wave = 0; wave < enemyWaveSystem.currentWave; wave++)
                {
                    foreach (var enemy in enemyWaveSystem.EnemyWaves[wave].EnemyList)
                    {
                        Destroy(enemy);
                    }
                    enemyWaveSystem.EnemyWaves[wave].AreaCollider.enabled = false;

                    enemyWaveSystem.EnemyWaves[wave].EnemyList.Clear();
                }
            }
        }
        else if (!PhotonNetwork.IsConnected)
        {
            // Offline, an endless level starts its hero and its endless waves, as MultiplayerSpawn
            // does online.
            spawnPoints[0].SetActive(true);
            FindObjectOfType<InfiniteWaveSystem>().enabled = true;
        }
    }

    void Start()
    {
        // The score panel is hidden on story levels, so the score only shows in endless mode.
        scoreText = GameObject.FindGameObjectWithTag("ScoreText").GetComponent<Text>();
        if(levelType == LevelType.LEVEL)
        {
            scoreText.transform.parent.gameObject.SetActive(false);
        }
        SaveController.RequestInterstitial();

        primaryPlayerHealthBarSlider = GameObject.Find("PlayerHealthBar").GetComponent<Slider>();
        secondaryPlayerHealthBarSlider = GameObject.Find("SecondaryPlayerHealthBar").transform.GetChild(0).GetComponent<Slider>();

        cameraFollow = FindObjectOfType<CameraFollow>();

        // Added at runtime so the off-stage hero's inventory has a component to live on; it starts
        // with Inventory's defaults, which the first switch hands to the incoming hero.
        previousPlayerInventory = gameObject.AddComponent<Inventory>();
        
        if (!PhotonNetwork.IsConnected)
        {
            // Offline only; online these fields stay unset, while FocusTarget, BossBattle and the
            // SWITCH input return early when connected.
            previousHealth = playerPrefabs[0].GetComponent<HealthSystem>().CurrentHp;
            currentCamera = cameraFollow.transform.GetChild(0).GetComponent<Camera>();
            initialFov = currentCamera.fieldOfView;
        }
        else
        {
            secondaryPlayerHealthBarSlider.transform.parent.gameObject.SetActive(false);
        }

        uIManager = FindObjectOfType<UIManager>();
        Debug.Log("**********************************"+PhotonNetwork.IsConnected);
        if (PhotonNetwork.IsConnected)
        {
            // Stays up until DisableWaitScreen closes it when the other player joins.
            uIManager.ShowMenu("WaitForPlayer");
         }

        cameraHeightOffset = cameraFollow.heightOffset;
        distanceToTarget = cameraFollow.distanceToTarget;
    }

    public override void OnPlayerEnteredRoom(Player other)
    {
        // Only a non-master joiner triggers the RPC, and it targets the master, so the host's wait
        // screen closes when the second player arrives.
        if(other.IsMasterClient == false)
        {
            photonView.RPC("DisableWaitScreen",RpcTarget.MasterClient);
        }
    }

    [PunRPC]
    void DisableWaitScreen()
    {
        uIManager.CloseMenu("WaitForPlayer");
    }

    public override void OnPlayerLeftRoom(Player other)
    {
        // The match dropped: the main menu shows its disconnect notice.
        SaveController.mpDisconnect = true;
        // Either player leaving ends the session for the one who stays.
        PhotonNetwork.Disconnect();
        LO_LoadingScreen.LoadScene("MainMenu");
    }

    public void UpdateScore(int xp)
    {
        score = score + xp;
        scoreText.text = score.ToString();
        // Each client's score reaches both clients, as actor 1's firstScore or actor 2's secondScore.
        if (PhotonNetwork.IsConnected)
            photonView.RPC("SyncScore", RpcTarget.All, PhotonNetwork.LocalPlayer.ActorNumber, score);
    }

    [PunRPC]
    void SyncScore(int actorNumber, int actorScore)
    {
        if (actorNumber == 1) firstScore = actorScore; else secondScore = actorScore;
    }

   
    public void FocusTarget(GameObject enemy)
    {
        // Boss intros run only offline on story levels; elsewhere the boss is not frozen and no
        // panel appears.
        if (PhotonNetwork.IsConnected)
            return;
        if (levelType == LevelType.INFINITE)
            return;

        // Kept so BossBattle can stop the intro when the panel is dismissed early.
        focusCoroutine = StartCoroutine(FocusCoroutine(enemy));
    }

    IEnumerator FocusCoroutine(GameObject enemy)
    {
        enemyAI = enemy.GetComponent<EnemyAI>();
        bossEnemy = enemy;
        // The camera's follow target is saved and then cleared before the tweens, and
        // EnterBossBattle hands it back.
        target = cameraFollow.target;

        // The hero is frozen with movement disabled, velocity zeroed and the run animation
        // stopped; EnterBossBattle re-enables movement.
        playerMovement = FindObjectOfType<PlayerMovement>();
        playerMovement.enabled = false;
        playerMovement.rb.velocity = Vector3.zero;
        playerMovement.animator.SetAnimatorFloat("MovementSpeed", 0f);

        // Panel children by index: child 2 is the name, 3 the description and 0 the portrait;
        // bossNumber must be a valid index into both arrays.
        uIManager.BossPanel.transform.GetChild(2).GetComponent<Text>().text = enemyAI.enemyName;

        uIManager.BossPanel.transform.GetChild(3).GetComponent<Text>().text = bossDescriptions[enemyAI.bossNumber].Replace("\\n", "\n");

        uIManager.BossPanel.transform.GetChild(0).GetComponent<Image>().sprite = bossSprites[enemyAI.bossNumber];

        position = cameraFollow.transform.position;
        rotation = cameraFollow.transform.rotation.eulerAngles;
        fov = currentCamera.fieldOfView;

        cameraFollow.target = null;

        // The camera flies to the enemy's first child, used as the close-up pose, and the FOV goes
        // to 60 degrees over one second.
        cameraFollow.transform.DOMove(enemy.transform.GetChild(0).position, 1f);
        cameraFollow.transform.DORotate(enemy.transform.GetChild(0).rotation.eulerAngles, 1f);
        currentCamera.DOFieldOfView(60f, 1f);

        // Timeline: the AI freezes now, the panel fades in from 2 s to 3 s and takes clicks from 3
        // s, and at 8 s the fight starts on its own unless BossBattle ran first.
        enemy.GetComponent<EnemyAI>().enabled = false;
        yield return new WaitForSeconds(2f);
        uIManager.BossPanel.DOFade(1f, 1f);
        yield return new WaitForSeconds(1f);
        uIManager.BossPanel.blocksRaycasts = true;
        yield return new WaitForSeconds(5f);

        BossBattle();
    }

    public void BossBattle()
    {
        if (PhotonNetwork.IsConnected || levelType == LevelType.INFINITE)
            return;
        // Stopping FocusCoroutine ends the intro if the panel is dismissed early; a hero switch
        // running beside it goes on.
        StopCoroutine(focusCoroutine);

        StartCoroutine(EnterBossBattle());
    }

    public IEnumerator EnterBossBattle()
    {
        // Clicks on the panel stop at once; after a second the camera returns to its saved pose
        // while the panel fades out.
        uIManager.BossPanel.blocksRaycasts = false;
        yield return new WaitForSeconds(1f);
        currentCamera.DOFieldOfView(initialFov, 1f);
        cameraFollow.transform.DOMove(position, 1f);
        cameraFollow.transform.DORotate(rotation, 1f);
        uIManager.BossPanel.DOFade(0f, 1f);

        yield return new WaitForSeconds(1f);

        // The follow offsets tween to the boss values as the saved target is restored, and the FOV
        // narrows to bossFOV over two seconds.
        DOTween.To(() => { return cameraFollow.heightOffset; }, x => { cameraFollow.heightOffset = x; }, cameraBossHeightOffset, 1f);
        DOTween.To(() => { return cameraFollow.distanceToTarget; }, x => { cameraFollow.distanceToTarget = x; }, distanceToTargetBoss, 1f);

        cameraFollow.target = target;
        currentCamera.DOFieldOfView(bossFOV, 2f);
        // The front wall moves 1.5 toward negative z and the back wall 1.5 toward positive z,
        // narrowing the arena by 3 units.
        frontCollider.DOMove(frontCollider.position + new Vector3(0, 0, -1.5f), 1f);
        backCollider.DOMove(backCollider.position + new Vector3(0, 0, 1.5f), 1f);
        yield return new WaitForSeconds(1f);

        // One second later the boss AI and hero movement resume; bossEnemy's EnemyAI is the same
        // component that enemyAI holds.
        bossEnemy.GetComponent<EnemyAI>().enabled = true;
        enemyAI.enabled = true;
        playerMovement.enabled = true;
    }

    /// <summary>
    /// Returns early only on endless levels, not when connected, and can run without a prior
    /// EnterBossBattle; each call shifts the walls again.
    /// </summary>
    public void ExitBossBattle()
    {
        if (levelType == LevelType.INFINITE)
            return;

        currentCamera.DOFieldOfView(initialFov, 1f);


        DOTween.To(() => { return cameraFollow.heightOffset; }, x => { cameraFollow.heightOffset = x; }, cameraHeightOffset, 1f);
        DOTween.To(() => { return cameraFollow.distanceToTarget; }, x => { cameraFollow.distanceToTarget = x; }, distanceToTarget, 1f);

        // Subtracting the same vectors reverses the entry shift (front +1.5 z, back -1.5 z), and
        // each move starts from the wall's current position.
        frontCollider.DOMove(frontCollider.position - new Vector3(0, 0, -1.5f), 1f);
        backCollider.DOMove(backCollider.position - new Vector3(0, 0, 1.5f), 1f);
    }

    private void CombatInputEvent(INPUTACTION action)
    {
        // Switching is offline only; the hero tagged Player is taken as the one on stage.
        if (!PhotonNetwork.IsConnected && action == INPUTACTION.SWITCH)
        {
            var currentPlayerGO = GameObject.FindGameObjectWithTag("Player");
            Debug.Log(currentPlayerGO.name);
            // The button is looked up once and kept, so SwitchPlayerCoroutine can lock it.
            if (switchButton == null)
                switchButton = GameObject.Find("ButtonSwitch").GetComponent<Button>();
            if (SwitchStates.Contains( currentPlayerGO.GetComponent<UnitState>().currentState))
            StartCoroutine(SwitchPlayerCoroutine(currentPlayerGO));
            
        }
    }

    public IEnumerator SwitchPlayerCoroutine(GameObject currentPlayerGO)
    {
        if (switchButton != null) switchButton.interactable = false;


        var currentHealthSystem = currentPlayerGO.GetComponent<HealthSystem>();

        Debug.Log("CURRENT HP " + currentHealthSystem.CurrentHp.ToString() + " CURRENT MAX HP" + currentHealthSystem.MaxHp.ToString());

        if (secondaryPlayerHealthBarSlider == null)
            secondaryPlayerHealthBarSlider = GameObject.Find("SecondaryPlayerHealthBar").transform.GetChild(0).GetComponent<Slider>();

        // The float cast keeps the fraction: 30 of 120 HP gives 0.25, where integer division would
        // give 0. The secondary bar shows the hero going off stage.
        secondaryPlayerHealthBarSlider.value = (float)currentHealthSystem.CurrentHp / currentHealthSystem.MaxHp;

        // The new hero appears at the camera's x, on the ground plane, at z -2.6.
        var playerPos = new Vector3(FindObjectOfType<CameraFollow>().transform.position.x, 0, -2.6f);
        var playerMovementOld = currentPlayerGO.GetComponent<PlayerMovement>();

        // Only a living hero plays its switch-out; a dead one is still marked SWITCHING.
        if(currentPlayerGO.GetComponent<HealthSystem>().CurrentHp > 0)
        {
            playerMovementOld.Switch();
        }
        playerMovementOld.playerState.currentState = UNITSTATE.SWITCHING;
        playerMovementOld.animator.SetAnimatorBool("Defend", false);
        yield return new WaitForSeconds(0.2f);

        var currentPlayerCombat = currentPlayerGO.GetComponent<PlayerCombat>();

        // isDead is read after the 0.2 s wait. This local shadows the field, and only the local is
        // passed to ContinueSwitch, which uses it to keep the button locked.
        var firstPlayerDead = currentPlayerCombat.isDead;

        currentPlayerCombat.StopAllCoroutines();
        currentPlayerCombat.inputDisabled = true;

        if (!currentPlayerCombat.isDead)
        {
            currentPlayerGO.GetComponent<PlayerMovement>().animator.SetAnimatorTrigger("Switch");
        }

        // Enemies drop their target during the handover, and ContinueSwitch points them at the new
        // hero.
        foreach (var enemy in EnemyManager.enemyList)
        {
            if (enemy != null)
                enemy.GetComponent<EnemyAI>().target = null;
        }

        var currentPlayerInv = currentPlayerGO.GetComponent<Inventory>();

        currentPlayerInv.RemoveSwipe();

        GameObject newPlayerGO;

        // The prefab at currentPlayer is spawned and the index flips, so the first switch spawns
        // prefab 0 and leaves 1, and the next spawns 1 and leaves 0.
        if (currentPlayer == 0)
        {
            newPlayerGO = Instantiate(playerPrefabs[currentPlayer], playerPos, Quaternion.identity);
            currentPlayer++;
        }
        else
        {
            newPlayerGO = Instantiate(playerPrefabs[currentPlayer], playerPos, Quaternion.identity);
            currentPlayer--;
        }
        HealthPickup[] healthPickups = FindObjectsOfType<HealthPickup>();

        foreach(HealthPickup healthPickup in healthPickups)
        {
            healthPickup.Initialize();
        }
        playerMovement = newPlayerGO.GetComponent<PlayerMovement>();


        playerMovement.animator.SetAnimatorBool("Respawn", true);

        Inventory newPlayerInv = newPlayerGO.GetComponent<Inventory>();

        // A three-way swap through previousPlayerInventory: the newcomer takes the stored slot
        // count, items and image container, then the outgoing hero's are stored in their place.
        newPlayerInv.numItemSlots = previousPlayerInventory.numItemSlots;
        newPlayerInv.selectedItem = 0;
        newPlayerInv.itemImages = new List<Image>();

        playerMovement.playerState.currentState = UNITSTATE.SWITCHING;

        newPlayerInv.items = new List<StackItem>();

        newPlayerInv.items = previousPlayerInventory.items;
        newPlayerInv.inventoryImageContainer = previousPlayerInventory.inventoryImageContainer;

        previousPlayerInventory.numItemSlots = currentPlayerInv.numItemSlots;
        previousPlayerInventory.items = currentPlayerInv.items;
        previousPlayerInventory.inventoryImageContainer = currentPlayerInv.inventoryImageContainer;
        newPlayerInv.Reinitialize();
        // With previousHealth 150 and the outgoing hero at 40, the newcomer gets 150 and 40 is
        // stored; a stored value of 0 or less leaves the newcomer at its prefab HP.
        if (previousHealth > 0)
            newPlayerGO.GetComponent<HealthSystem>().CurrentHp = previousHealth;

        previousHealth = currentHealthSystem.CurrentHp;
        // A dead outgoing hero is handed to the newcomer as deathPlayer; its stored 0 means the
        // next switch back spawns with prefab HP.
        if (previousHealth <= 0)
        {
            newPlayerGO.GetComponent<PlayerCombat>().deathPlayer = currentPlayerGO.transform;
            Debug.Log("DeathPLAYER");
        }

        // Only the first object tagged LeftCollider is disabled, if one exists.
        var leftCollider = GameObject.FindGameObjectWithTag("LeftCollider");   
        if(leftCollider != null)
        {
            leftCollider.GetComponent<Collider>().enabled = false;
        }
        Debug.Log("PANA AICI");
        StartCoroutine(ContinueSwitch(newPlayerGO, currentPlayerGO, currentPlayerCombat, firstPlayerDead));
       
    }
    /// <summary>
    /// Runs the same sequence, but it finds the on-stage hero itself, uses the secondary slider
    /// cached in Start, and removes the outgoing Inventory component after the swap.
    /// </summary>
    public IEnumerator SwitchPlayerCoroutine()
    {
        if (switchButton != null) switchButton.interactable = false;
        var currentPlayerGO = GameObject.FindGameObjectWithTag("Player");


        var currentHealthSystem = currentPlayerGO.GetComponent<HealthSystem>();

        Debug.Log("CURRENT HP " + currentHealthSystem.CurrentHp.ToString() + " CURRENT MAX HP" + currentHealthSystem.MaxHp.ToString());

        secondaryPlayerHealthBarSlider.value = (float)currentHealthSystem.CurrentHp / currentHealthSystem.MaxHp;

        var playerPos = new Vector3(FindObjectOfType<CameraFollow>().transform.position.x, 0, -2.6f);
        var playerMovementOld = currentPlayerGO.GetComponent<PlayerMovement>();

        if (currentPlayerGO.GetComponent<HealthSystem>().CurrentHp > 0)
        {
            playerMovementOld.Switch();
        }
        playerMovementOld.playerState.currentState = UNITSTATE.SWITCHING;
        playerMovementOld.animator.SetAnimatorBool("Defend", false);
        yield return new WaitForSeconds(0.2f);

        var currentPlayerCombat = currentPlayerGO.GetComponent<PlayerCombat>();

        var firstPlayerDead = currentPlayerCombat.isDead;

        currentPlayerCombat.StopAllCoroutines();
        currentPlayerCombat.inputDisabled = true;

        if (!currentPlayerCombat.isDead)
        {
            currentPlayerGO.GetComponent<PlayerMovement>().animator.SetAnimatorTrigger("Switch");
        }

        foreach (var enemy in EnemyManager.enemyList)
        {
            if (enemy != null)
                enemy.GetComponent<EnemyAI>().target = null;
        }

        var currentPlayerInv = currentPlayerGO.GetComponent<Inventory>();

        currentPlayerInv.RemoveSwipe();

        GameObject newPlayerGO;

        if (currentPlayer == 0)
        {
            newPlayerGO = Instantiate(playerPrefabs[currentPlayer], playerPos, Quaternion.identity);
            currentPlayer++;
        }
        else
        {
            newPlayerGO = Instantiate(playerPrefabs[currentPlayer], playerPos, Quaternion.identity);
            currentPlayer--;
        }
        HealthPickup[] healthPickups = FindObjectsOfType<HealthPickup>();

        foreach (HealthPickup healthPickup in healthPickups)
        {
            healthPickup.Initialize();
        }
        playerMovement = newPlayerGO.GetComponent<PlayerMovement>();


        playerMovement.animator.SetAnimatorBool("Respawn", true);

        Inventory newPlayerInv = newPlayerGO.GetComponent<Inventory>();

        newPlayerInv.numItemSlots = previousPlayerInventory.numItemSlots;
        newPlayerInv.selectedItem = 0;
        newPlayerInv.itemImages = new List<Image>();

        playerMovement.playerState.currentState = UNITSTATE.SWITCHING;

        newPlayerInv.items = new List<StackItem>();

        newPlayerInv.items = previousPlayerInventory.items;
        newPlayerInv.inventoryImageContainer = previousPlayerInventory.inventoryImageContainer;

        previousPlayerInventory.numItemSlots = currentPlayerInv.numItemSlots;
        previousPlayerInventory.items = currentPlayerInv.items;
        previousPlayerInventory.inventoryImageContainer = currentPlayerInv.inventoryImageContainer;
        newPlayerInv.Reinitialize();
        // previousPlayerInventory still holds the outgoing item list, so removing the component
        // keeps the items.
        Destroy(currentPlayerInv);
        if (previousHealth > 0)
            newPlayerGO.GetComponent<HealthSystem>().CurrentHp = previousHealth;

        previousHealth = currentHealthSystem.CurrentHp;
        if (previousHealth <= 0)
        {
            newPlayerGO.GetComponent<PlayerCombat>().deathPlayer = currentPlayerGO.transform;
            Debug.Log("DeathPLAYER");
        }


        var leftCollider = GameObject.FindGameObjectWithTag("LeftCollider");
        if (leftCollider != null)
        {
            leftCollider.GetComponent<Collider>().enabled = false;
        }
        Debug.Log("PANA AICI");
        StartCoroutine(ContinueSwitch(newPlayerGO, currentPlayerGO, currentPlayerCombat, firstPlayerDead));

    }

    /// <summary>
    /// Finishes a switch over about a second: icons swap after the frame, the new hero idles and
    /// takes the camera at 0.2 s, the old one is removed at 0.85 s, and the new one is set to IDLE
    /// at 1.05 s.
    /// </summary>
    IEnumerator ContinueSwitch(GameObject newPlayerGO, GameObject currentPlayerGO, PlayerCombat currentPlayerCombat, bool firstPlayerDead)
    {
        Rigidbody rb = newPlayerGO.GetComponent<Rigidbody>();

        // Health bars are gathered before the end-of-frame wait; only player bars that have icons
        // swap them.
        HealthBar[] healthBars = FindObjectsOfType<HealthBar>();

        yield return new WaitForEndOfFrame();

        foreach(HealthBar healthBar in healthBars)
        {
            Debug.Log(healthBar.gameObject.name);
            if(healthBar.playerIcons.Length > 0 && healthBar.isPlayer)
            {
                healthBar.SwitchPlayerIcons();
                Debug.Log("SWITCHPLAYERICONS");
            }
        }

        yield return new WaitForSeconds(0.2f);

        playerMovement.animator.SetAnimatorBool("Respawn", false);
        playerMovement.animator.SetAnimatorTrigger("Idle");
        rb.velocity = Vector3.zero;

        FindObjectOfType<CameraFollow>().target = newPlayerGO.transform;

        yield return new WaitForSeconds(0.65f);
      
        // A living outgoing hero is removed; a dead one stays, still referenced as deathPlayer.
        if (!currentPlayerCombat.isDead)
        {
            Destroy(currentPlayerGO);
        }
    
        yield return new WaitForSeconds(0.2f);

        // IDLE is in SwitchStates, so a SWITCH input on the new hero can start another switch from
        // here.
        playerMovement.playerState.currentState = UNITSTATE.IDLE;

        WeaponPickup[] weaponPickups = FindObjectsOfType<WeaponPickup>();

        foreach(WeaponPickup weaponPickup in weaponPickups)
        {
            weaponPickup.Initialize();
        }
        foreach (var enemy in EnemyManager.enemyList)
        {
            if (enemy != null)
                enemy.GetComponent<EnemyAI>().target = newPlayerGO;
        }
        // The button is unlocked only when the outgoing hero was alive at the moment it was
        // checked.
        if(!firstPlayerDead)
        {
            if(switchButton != null) switchButton.interactable = true;
        }
    }
}
