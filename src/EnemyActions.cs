/*
 * Runs one enemy unit's combat, movement and network sync. Its OnStart, OnFixedUpdate and
 * OnLateUpdate are not Unity message names, so other code must call them, with OnStart first
 * because it sets up the hit mask, camera and AI references the rest relies on. The enemyState
 * field ties everything together: it decides whether Move may produce velocity, whether Hit reacts
 * at all, and whether a hit can be defended. Velocity is never written directly; SetVelocity
 * queues it and OnFixedUpdate applies it. The current attack lives in lastAttack, which the owner
 * flattens into plain fields for the Photon stream and remote copies rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Photon.Pun;

[RequireComponent (typeof (Rigidbody))]
[RequireComponent (typeof (CapsuleCollider))]
[RequireComponent (typeof (EnemyAI))]
public class EnemyActions : MonoBehaviourPunCallbacks, IPunObservable
{
    [Space(10)]
    [Header("Linked components")]
    public GameObject target;

    /// <summary>
    /// Where the owner last reported the body, pushed forward by velocity times network lag. Remote
    /// copies creep toward this point each fixed step.
    /// </summary>
    Vector3 networkPosition;
    Quaternion networkRotation;

    public UnitAnimator animator;
    public GameObject GFX;
    public Rigidbody rb;

    public CapsuleCollider capsule;

    public delegate void UnitEventHandler(GameObject Unit);
    /// <summary>
    /// Static, so one subscription hears every enemy. DestroyUnit raises it with the unit's
    /// GameObject.
    /// </summary>
    public static event UnitEventHandler OnUnitDestroy;

    [Header("Attack Data")]
    public DamageObject[] AttackList;
    /// <summary>
    /// When true, each attack picks a random AttackList index. When false, AttackPhoton steps
    /// through the list in order and wraps to 0.
    /// </summary>
    public bool PickRandomAttack;
    /// <summary>
    /// Reserves the last AttackList entry as the ranged weapon attack. ATTACK picks it only when
    /// distance is over 1.5.
    /// </summary>
    public bool weaponAttack;
    public float hitZRange = 2f;
    public float defendChance;
    public float hitRecoveryTime = 0.4f;
    public float standUpTime = 1.1f;
    public bool canDefendDuringAttack;
    public bool AttackPlayerAirborne;
    /// <summary>
    /// The DamageObject that CheckForHitPhoton applies to whatever it overlaps. AttackPhoton sets
    /// it locally; remote copies rebuild it from the stream in WriteLastAttack.
    /// </summary>
    DamageObject lastAttack;
    int AttackCounter;
    public bool canHitEnemies;
    public bool canHitDestroyableObjects;
    [HideInInspector]
    public float lastAttackTime;

    [Header("Settings")]
    public bool gunMan;
    public bool pickARandomName;
    public TextAsset enemyNamesList;
    public string enemyName = string.Empty;
    public float attackRangeDistance = 1.4f;
    public float closeRangeDistance = 2.0f;
    public float midRangeDistance = 3.0f;
    public float farRangeDistance = 4.5f;
    public float RangeMarging = 1.0f;
    public float walkSpeed = 1.95f;
    public float walkBackwardSpeed = 1.2f;
    public float sightDistance = 10f;
    public float attackInterval = 1.2f;
    public float rotationSpeed = 15f;
    public float lookaheadDistance = 1.41f;
    public bool ignoreCliffs;
    public float KnockdownTimeout;
    public float KnockdownUpForce = 5f;
    public float KnockbackForce = 4f;
    /// <summary>
    /// Built in OnStart from the Player layer, plus the Enemy and DestroyableObject layers when
    /// enabled. Only colliders on these layers are tested by CheckForHitPhoton.
    /// </summary>
    LayerMask HitLayerMask;
    /// <summary>
    /// Ground and wall layers, used by IsGrounded, WallSpotted and PitfallSpotted.
    /// </summary>
    public LayerMask CollisionLayer;
    public bool randomizeValues = true;
    [HideInInspector]
    public float zSpreadMultiplier = 2f;

    [Header("Stats")]
    public RANGE range;
    public ENEMYTACTIC enemyTactic;
    public UNITSTATE enemyState = UNITSTATE.IDLE;

    public DIRECTION currentDirection;
    public bool targetSpotted;
    public bool cliffSpotted;
    public bool wallspotted;
    public bool isGrounded;
    public bool isDead;

    Vector3 moveDirection;
    /// <summary>
    /// Read by ATTACK and WalkTo but never computed here, so its owner must keep it current.
    /// </summary>
    public float distance;
    /// <summary>
    /// fixedVelocity is a pending velocity; updateVelocity marks that it has not yet been applied.
    /// </summary>
    Vector3 fixedVelocity;
    bool updateVelocity;
    EnemyAI enemyAI;

    //Boss Stuff
    public bool isBoss;
    public bool attackAfterDefend;
    public float attackAfterDefendChance;
    public bool bossTransitionDone;

    CamSlowMotionDelay cmd;

    /// <summary>
    /// In these states Move queues zero velocity whatever it is asked for. IDLE is included, so a
    /// unit must leave IDLE, as WalkTo does by setting WALK, before it can move.
    /// </summary>
    List<UNITSTATE> NoMovementStates = new List<UNITSTATE>
    {
        UNITSTATE.DEATH,
        UNITSTATE.ATTACK,
        UNITSTATE.DEFEND,
        UNITSTATE.GROUNDHIT,
        UNITSTATE.HIT,
        UNITSTATE.IDLE,
        UNITSTATE.KNOCKDOWNGROUNDED,
        UNITSTATE.STANDUP,
        UNITSTATE.STUN,
        UNITSTATE.ELECTROCUTE,
    };

    /// <summary>
    /// Hit ignores damage in any state not listed here, such as KNOCKDOWN while airborne, GROUNDHIT
    /// and DEATH.
    /// </summary>
    List<UNITSTATE> HitableStates = new List<UNITSTATE>
    {
        UNITSTATE.ATTACK,
        UNITSTATE.DEFEND,
        UNITSTATE.HIT,
        UNITSTATE.IDLE,
        UNITSTATE.KICK,
        UNITSTATE.PUNCH,
        UNITSTATE.STANDUP,
        UNITSTATE.WALK,
        UNITSTATE.KNOCKDOWNGROUNDED,
        UNITSTATE.STUN,
        UNITSTATE.ELECTROCUTE,
    };

    /// <summary>
    /// Depth offset added to the unit's own position when aiming at the target, so several enemies
    /// can line up at different depths.
    /// </summary>
    public float ZSpread;
    /// <summary>
    /// Read by WalkTo but never computed here; its x and z parts are compared against ranges.
    /// </summary>
    public Vector3 distanceToTarget;
    /// <summary>
    /// States from which Hit may turn a blow into a block. OnStart adds ATTACK when
    /// canDefendDuringAttack is set.
    /// </summary>
    List<UNITSTATE> defendableStates = new List<UNITSTATE>
    {
        UNITSTATE.IDLE,
        UNITSTATE.WALK,
        UNITSTATE.DEFEND,
    };
    AnimatorHashIDs animatorHashIDs = new AnimatorHashIDs();

    /// <summary>
    /// These fields mirror lastAttack one value at a time, so OnPhotonSerializeView can send and
    /// receive plain values.
    /// </summary>
    string animTrigger = string.Empty;
    int damage;
    float duration = 1f;
    float comboResetTime = 0.5f;
    string hitSFX = string.Empty;
    bool knockDown;
    bool slowMotionEffect;
    bool DefenceOverride;
    bool isGroundAttack;
    bool stun;
    bool electrocute;
    float CollSize;
    float collDistance;
    float collHeight;
    int inflictorId;

    /// <summary>
    /// Hash IDs are computed here, before any OnStart or movement call reads them.
    /// </summary>
    private void Awake()
    {
        InitializeAnimatorHashIDs();
    }

    void InitializeAnimatorHashIDs()
    {
        animatorHashIDs.movementSpeed = Animator.StringToHash("MovementSpeed");
        animatorHashIDs.idle = Animator.StringToHash("Idle");
        animatorHashIDs.falling = Animator.StringToHash("Falling");
        animatorHashIDs.jumpInProgress = Animator.StringToHash("JumpInProgress");
        animatorHashIDs.jumpUp = Animator.StringToHash("JumpUp");
        animatorHashIDs.isGrounded = Animator.StringToHash("isGrounded");
        animatorHashIDs.horizontalInput = Animator.StringToHash("HorizontalInput");
        animatorHashIDs.verticalInput = Animator.StringToHash("VerticalInput");
        animatorHashIDs.jumpKickActive = Animator.StringToHash("JumpKickActive");
    }
    /// <summary>
    /// Holds precomputed Animator parameter IDs, so per-frame calls pass ints instead of hashing
    /// strings.
    /// </summary>
    class AnimatorHashIDs
    {
        public int movementSpeed;
        public int idle;
        public int falling;
        public int jumpInProgress;
        public int jumpUp;
        public int isGrounded;
        public int horizontalInput;
        public int verticalInput;
        public int jumpKickActive;
    }

    /// <summary>
    /// Call once before the unit acts. It scales health, finds a target and camera, and builds the
    /// hit mask.
    /// </summary>
    public void OnStart()
    {
        if (pickARandomName)
        {
            enemyName = GetRandomName();
        }

        cmd = Camera.FindObjectOfType<Camera>().GetComponent<CamSlowMotionDelay>();

        HealthSystem hs = GetComponent<HealthSystem>();
        // MaxHp is scaled and truncated toward zero, then current health is refilled. For example,
        // 75 with a 0.9 multiplier gives 67.5, stored as 67.
        hs.MaxHp = (int)(hs.MaxHp * SaveController.difficultyMultipliers[SaveController.currentDifficulty]);
        hs.CurrentHp = hs.MaxHp;

        if (target == null)
        {
            GameObject[] gameObjects;
            GameObject go;
            PlayerCombat playerCombat;

            gameObjects = GameObject.FindGameObjectsWithTag("Player");
            // The loop does not stop early, so the last living player in the returned array order
            // becomes the target.
            for (int i = 0; i < gameObjects.Length; i++)
            {
                go = gameObjects[i];
                playerCombat = go.GetComponent<PlayerCombat>();

                if (playerCombat != null && !playerCombat.isDead)
                {
                    target = go;
                    Debug.Log("****TARGET**" + target.name);
                }
            }
        }

        EnemyManager.getActiveEnemies();

        enemyAI = GetComponent<EnemyAI>();
        // A remote copy stays where it is until the owner's first stream arrives.
        networkPosition = rb.position;
        networkRotation = rb.rotation;

        if(canDefendDuringAttack)
        {
            defendableStates.Add(UNITSTATE.ATTACK);
        }

        // Players can always be hit. The later lines only widen the mask with further layers.
        HitLayerMask = (1 << LayerMask.NameToLayer("Player"));

        // also set targets
        if(canHitEnemies)
        {
            HitLayerMask |= (1 << LayerMask.NameToLayer("Enemy"));
        }
        if (canHitDestroyableObjects)
        {
            HitLayerMask |= (1 << LayerMask.NameToLayer("DestroyableObject"));
        }

    }

    /// <summary>
    /// Moves the root by whatever offset root-motion animation left on the animator child, then
    /// zeroes the child so the offset is not applied twice. The offset is multiplied by the ±1
    /// facing value; for example, (0.1, 0, 0) while facing −1 moves the root by (−0.1, 0, 0).
    /// </summary>
    public void OnLateUpdate()
    {
        if (animator && animator.GetComponent<Animator>().applyRootMotion) //move enemy if root motion active
        {
            Vector3 movement = animator.transform.localPosition;
            if (movement != Vector3.zero)
            {
                animator.transform.localPosition = Vector3.zero;
                transform.position += (movement * (int)currentDirection);
            }
        }
    }

    /// <summary>
    /// Remote copies chase the streamed pose at Time.fixedDeltaTime units per step, about 1 unit
    /// per second, and turn at about 100 degrees per second. A queued velocity is then applied once
    /// and cleared.
    /// </summary>
    public void OnFixedUpdate()
    {
        if (PhotonNetwork.IsConnected)
        {
            if (!photonView.IsMine)
            {
                rb.position = Vector3.MoveTowards(rb.position, networkPosition, Time.fixedDeltaTime);
                rb.rotation = Quaternion.RotateTowards(rb.rotation, networkRotation, Time.fixedDeltaTime * 100.0f);
            }
        }
        if (updateVelocity)
        {
            rb.velocity = fixedVelocity;
            updateVelocity = false;
        }
    }

    /// <summary>
    /// Only the last value set before the next fixed step takes effect.
    /// </summary>
    void SetVelocity(Vector3 velocity)
    {
        fixedVelocity = velocity;
        updateVelocity = true;
    }

    /// <summary>
    /// Chooses the attack index, then plays it everywhere. When connected, only the owner sends the
    /// RPC, so other copies calling this do nothing.
    /// </summary>
    public void ATTACK()
    {
        if (PickRandomAttack)
        {
            AttackCounter = UnityEngine.Random.Range(0, AttackList.Length);
        }

        if (weaponAttack)
        {
            if (distance > 1.5f)
            {
                AttackCounter = AttackList.Length - 1; //last attack is the ranged weapon attack
            }
            else
            {
                // Random.Range with ints excludes its maximum, so the weapon entry is never picked
                // here. With 4 attacks this gives 0, 1 or 2, while a far target gets 3.
                AttackCounter = UnityEngine.Random.Range(0, AttackList.Length - 1); //weapon attack should be at end of list
            }
        }

        if (PhotonNetwork.IsConnected)
        {
            if (photonView.IsMine)
            {
                photonView.RPC("AttackPhoton", RpcTarget.AllViaServer, new object[] { AttackCounter });
            }
        }
        else
        {
            AttackPhoton(AttackCounter);
        }
    }

    /// <summary>
    /// Runs on every client. The index comes over the network, so an out-of-range or null list is
    /// rejected before any use.
    /// </summary>
    [PunRPC]
    public void AttackPhoton(int counter)
    {
        if (AttackList == null || counter < 0 || counter >= AttackList.Length)
        {
            return;
        }

        AttackCounter = counter;

        // A boss attack that lacks DefenceOverride gets it with a 30% roll. This writes into the
        // shared AttackList entry, and the roll runs only while the flag is false, so once set it
        // stays set.
        if (isBoss && !AttackList[AttackCounter].DefenceOverride)
        {
            if (UnityEngine.Random.Range(0, 100) < 30)
            {
                AttackList[AttackCounter].DefenceOverride = true;
            }
            else
            {
                AttackList[AttackCounter].DefenceOverride = false;
            }
        }

        PlayerMovement playerMovement = null;
        if (target != null)
        {
            playerMovement = target.GetComponent<PlayerMovement>();
        }
        // An airborne player is skipped unless AttackPlayerAirborne is set. Nothing is changed
        // before this return.
        if (!AttackPlayerAirborne && playerMovement != null && playerMovement.jumpInProgress)
        {
            return;
        }

        enemyState = UNITSTATE.ATTACK;
        // State is ATTACK, which is in NoMovementStates, so this queues zero velocity.
        Move(Vector3.zero, 0);

        LookAtTarget(target.transform);
        TurnToDir(currentDirection);
        animator.SetAnimatorTrigger(AttackList[AttackCounter].animTrigger);

        if (!PickRandomAttack)
        {
            AttackCounter++;
            if (AttackCounter >= AttackList.Length)
            {
                AttackCounter = 0;
            }
        }
        lastAttackTime = Time.time;
        // Uses the incoming counter rather than the advanced AttackCounter, so lastAttack is the
        // attack just played.
        lastAttack = AttackList[counter];
        lastAttack.inflictor = gameObject;
        // Returns to IDLE after the attack's own duration, unless CancelInvoke in Hit cuts it
        // short.
        Invoke("Ready", lastAttack.duration);
    }

    /// <summary>
    /// Cleared when a gunman fires from WalkTo and set again by ResetWeaponAttack two seconds
    /// later.
    /// </summary>
    bool weaponAttackPossible = true;

    /// <summary>
    /// Applies one incoming DamageObject. Depending on state and the damage flags, it ends in a
    /// block, death, stun, electrocute, ground hit, knockdown or plain hit reaction. Every path
    /// that reacts first cancels pending invokes and coroutines on this unit and on the animator.
    /// </summary>
    public void Hit(DamageObject d)
    {
        if(d == null)
        {
            return;
        }
        if (HitableStates.Contains(enemyState))
        {
            Debug.Log("HIT");
            // A unit lying on the ground reacts only to ground attacks.
            if (enemyState == UNITSTATE.KNOCKDOWNGROUNDED && !d.isGroundAttack)
            {
                return;
            }

            // Drops any queued Ready, so an earlier recovery cannot end the new reaction early.
            CancelInvoke();
            StopAllCoroutines();
            animator.StopAllCoroutines();
            // A stopped knockdown, stun or electrocute no longer reaches its own line that turns
            // collisions with enemies back on.
            if (enemyState == UNITSTATE.KNOCKDOWNGROUNDED || enemyState == UNITSTATE.STUN || enemyState == UNITSTATE.ELECTROCUTE)
            {
                enemyAI.IgnoreEnemyCollision(false);
            }
            Move(Vector3.zero, 0);
            lastAttackTime = Time.time;

            if (enemyState == UNITSTATE.KNOCKDOWNGROUNDED || enemyState == UNITSTATE.GROUNDHIT)
            {
                if (!d.isGroundAttack)
                {
                    return;
                }
            }

            //Defend Special
            if (!d.DefenceOverride && defendableStates.Contains(enemyState) && defend)
            {
                Defend();
            }
            else
            {
                GlobalAudioPlayer.PlaySFXAtPosition(d.hitSFX, transform.position);

                // The effect appears at this unit's x and z, at the attacker's height plus the
                // attack's collision height.
                Vector3 pos = new Vector3(transform.position.x, d.inflictor.transform.position.y + d.collHeight, transform.position.z);
                ShowHitEffectAtPosition(pos);

                CamShake cs = Camera.FindObjectOfType<Camera>().GetComponent<CamShake>();
                if (cs != null)
                {
                    cs.Shake(0.1f);
                }

                if (d.slowMotionEffect)
                {
                    if(cmd != null)
                    {
                        cmd.StartSlowMotionDelay(0.2f);
                    }
                }

                HealthSystem hp = GetComponent<HealthSystem>();
                if (hp != null)
                {
                    hp.SubstractHealth(d.damage);
                    //if enemy health is 0, add score for the player who killed it
                    if (hp.CurrentHp == 0)
                    {
                        if (PhotonNetwork.IsConnected)
                        {
                            if (d.inflictor.GetPhotonView().IsMine && SaveController.mpLevelType == 1)
                            {
                                enemyAI.levelController.UpdateScore(enemyAI.xp);
                            }
                        }
                        return;
                    }
                }

                // Only the owner broadcasts stun or electrocute. A non-owner copy does not return
                // here and continues to the reactions below.
                if (PhotonNetwork.IsConnected)
                {
                    if (photonView.IsMine)
                    {
                        if (d.stun)
                        {
                            photonView.RPC("StunPhoton", RpcTarget.AllViaServer);
                            return;
                        }
                        else if (d.electrocute)
                        {
                            photonView.RPC("ElectrocutePhoton", RpcTarget.AllViaServer);
                            return;
                        }
                    }
                }
                else
                {
                    if (d.stun)
                    {
                        StunPhoton();
                        return;
                    }
                    else if (d.electrocute)
                    {
                        ElectrocutePhoton();
                        return;
                    }

                }

                // handle enemy knocked down
                if (enemyState == UNITSTATE.KNOCKDOWNGROUNDED)
                {
                    StopAllCoroutines();
                    enemyState = UNITSTATE.GROUNDHIT;
                    StartCoroutine(GroundHit());
                    return;
                }

                var dir = (d.inflictor.transform.position.x > transform.position.x) ? 1 : -1;
                TurnToDir((DIRECTION)dir);

                // From the sixth hit on, each hit has a 35% chance of forcing a knockdown, which
                // resets the count. Hits one to five never trigger it; if hit six fails its roll,
                // hit seven rolls again.
                hitCount++;
                if(hitCount >= 6)
                {
                    if(UnityEngine.Random.Range(0, 100) < 35)
                    {
                        hitCount = 0;
                        if (PhotonNetwork.IsConnected)
                        {
                            if (photonView.IsMine)
                            {
                                // The attacker's view ID is sent so every client can find the same
                                // GameObject to knock away from.
                                photonView.RPC("KnockDownPhoton", RpcTarget.All, new object[] { d.inflictor.GetPhotonView().ViewID });
                            }
                        }
                        else
                        {
                            StartCoroutine("KnockDownSequence", d.inflictor);
                        }
                        return;
                    }
                }
                if (d.knockDown)
                {
                    if (PhotonNetwork.IsConnected)
                    {
                        if (photonView.IsMine)
                        {
                            photonView.RPC("KnockDownPhoton", RpcTarget.All, new object[] { d.inflictor.GetPhotonView().ViewID });
                        }
                    }
                    else
                    {
                        StartCoroutine("KnockDownSequence", d.inflictor);
                    }
                    return;
                }

                // Gives 1 or 2, selecting the Hit1 or Hit2 trigger.
                int hitAnimationID = UnityEngine.Random.Range(1, 3);
                animator.SetAnimatorTrigger("Hit" + hitAnimationID);
                enemyState = UNITSTATE.HIT;

                LookAtTarget(d.inflictor.transform);
                animator.AddForce(-KnockbackForce);

                if (enemyTactic != ENEMYTACTIC.NEUTRAL)
                {
                    EnemyManager.setAgressive(this.gameObject);
                }

                Invoke("Ready", hitRecoveryTime);
            }
        }
    }

    [PunRPC]
    public void StunPhoton()
    {
        StartCoroutine(StunSequence());
    }

    [PunRPC]
    public void ElectrocutePhoton()
    {
        StartCoroutine(ElectrocuteSequence());
    }

    /// <summary>
    /// Turns the view ID back into the attacker's GameObject before starting the knockdown.
    /// </summary>
    [PunRPC]
    public void KnockDownPhoton(int inflictorID)
    {
        StartCoroutine("KnockDownSequence", PhotonNetwork.GetPhotonView(inflictorID).gameObject);
    }

    /// <summary>
    /// Plays the block, then gives the boss follow-up a chance after 0.1 seconds. No Ready is
    /// queued here.
    /// </summary>
    void Defend()
    {
        enemyState = UNITSTATE.DEFEND;
        animator.ShowDefendEffect();
        animator.SetAnimatorTrigger("Defend");
        GlobalAudioPlayer.PlaySFX("DefendHit");
        animator.SetDirection(currentDirection);

        Invoke("AttackAfterDefend", 0.1f);
    }

    public bool defend;

    /// <summary>
    /// The roll uses &lt;= on 0..99, so a chance of 30 succeeds on 31 of the 100 values.
    /// </summary>
    void AttackAfterDefend() //boss special
    {
        if(this.gameObject != null)
        {
            if (attackAfterDefend && UnityEngine.Random.Range(0, 100) <= attackAfterDefendChance)
            {
                ATTACK();
            }
        }
    }


    /// <summary>
    /// Tests a box in front of the unit using lastAttack. With CollSize 1, collDistance 0.8,
    /// collHeight 1 and hitZRange 2, a unit at (5, 0, 0) facing −1 tests a box centred at (4.2, 1,
    /// 0) that is 1 wide, 1 tall and 2 deep. Each overlapping collider with an IDamagable other
    /// than this unit receives the hit.
    /// </summary>
    [PunRPC]
    public void CheckForHitPhoton()
    {
        Vector3 offset = transform.position + (Vector3.up * lastAttack.collHeight) + (Vector3.right * ((int)currentDirection * lastAttack.collDistance));
        Vector3 size = new Vector3(lastAttack.CollSize / 2f, lastAttack.CollSize / 2f, hitZRange / 2f);

        Collider[] hit = Physics.OverlapBox(offset, size, Quaternion.identity, HitLayerMask);

        for (int i = 0; i < hit.Length; i++)
        {
            IDamagable<DamageObject> dmg = hit[i].GetComponent(typeof(IDamagable<DamageObject>)) as IDamagable<DamageObject>;
            if (dmg != null && dmg != (IDamagable<DamageObject>)this)
            {
                dmg.Hit(lastAttack);
            }
        }
    }

    /// <summary>
    /// When connected, every client runs the overlap test with its own copy of lastAttack.
    /// </summary>
    public void CheckForHit()
    {
        if (PhotonNetwork.IsConnected)
        {
            photonView.RPC("CheckForHitPhoton", RpcTarget.All);
        }
        else
        {
            CheckForHitPhoton();
        }
    }

    /// <summary>
    /// Launches the unit away from the attacker and waits for it to drop. It then lies grounded for
    /// KnockdownTimeout, stands up and finally calls Ready. The KNOCKDOWN state is not hittable, so
    /// the unit ignores blows while airborne.
    /// </summary>
    IEnumerator KnockDownSequence(GameObject inflictor)
    {
        enemyState = UNITSTATE.KNOCKDOWN;
        yield return new WaitForFixedUpdate();
        int dir = 1;
        if (inflictor != null)
        {
            dir = (inflictor.transform.position.x > transform.position.x) ? 1 : -1;
        }
        currentDirection = (DIRECTION)dir;
        animator.SetDirection(currentDirection);
        TurnToDir(currentDirection);
        animator.SetAnimatorTrigger("KnockDown_Up");

        // The launch velocity is re-queued every fixed step until the ground check fails, so the
        // unit actually leaves the floor. Enemy collisions are ignored so it can fly through other
        // enemies.
        while (IsGrounded())
        {
            SetVelocity(new Vector3(KnockbackForce * -dir, KnockdownUpForce, 0f ));
            enemyAI.IgnoreEnemyCollision(true);
            yield return new WaitForFixedUpdate();
        }
        // Waits until vertical velocity turns negative, which is the top of the arc. The landing
        // triggers fire there.
        while (rb.velocity.y >= 0)
        {
            yield return new WaitForFixedUpdate();
        }

        animator.SetAnimatorTrigger("KnockDown_Down");
        animator.SetAnimatorTrigger("KnockDown_End");
        GlobalAudioPlayer.PlaySFXAtPosition("Drop", transform.position);
        animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, 0);
        animator.ShowDustEffectLand();
        enemyState = UNITSTATE.KNOCKDOWNGROUNDED;
        Move(Vector3.zero, 0);

        CamShake camShake = Camera.FindObjectOfType<Camera>().GetComponent<CamShake>();
        if (camShake != null)
        {
            camShake.Shake(0.3f);
        }

        animator.ShowDustEffectLand();

        // Blends horizontal velocity from its landing value to zero while gravity keeps acting. t
        // grows by Time.deltaTime × 2, so the blend ends after about half a second of accumulated
        // delta time.
        float t = 0;
        float speed = 2f;
        Vector3 fromVelocity = rb.velocity;
        while (t < 1)
        {
            SetVelocity(Vector3.Lerp(new Vector3(fromVelocity.x, rb.velocity.y + Physics.gravity.y * Time.fixedDeltaTime, fromVelocity.z), new Vector3(0f, rb.velocity.y, 0f), t));
            t += Time.deltaTime * speed;
            yield return new WaitForFixedUpdate();
        }
        Move(Vector3.zero, 0);
        yield return new WaitForSeconds(KnockdownTimeout);

        enemyState = UNITSTATE.STANDUP;
        animator.SetAnimatorTrigger("StandUp");
        // Turns enemy collisions back on here; Hit does the same when it interrupts this sequence.
        enemyAI.IgnoreEnemyCollision(false);
        
        Invoke("Ready", standUpTime);
    }

    /// <summary>
    /// Total lockout is 3 + 0.5 seconds, plus standUpTime before Ready: 4.6 seconds with the
    /// default 1.1.
    /// </summary>
    IEnumerator StunSequence()
    {
        enemyState = UNITSTATE.STUN;
        enemyAI.IgnoreEnemyCollision(true);

        animator.SetAnimatorTrigger("Stun");
        Move(Vector3.zero, 0);

        yield return new WaitForSeconds(3f);

        Debug.Log("Stun");

        animator.SetAnimatorTrigger("Idle");

        yield return new WaitForSeconds(0.5f);

        enemyAI.IgnoreEnemyCollision(false);

        Invoke("Ready", standUpTime);
    }

    /// <summary>
    /// Same shape as the stun but shorter: 2.3 + 0.5 + 1.1 = 3.9 seconds by default.
    /// </summary>
    IEnumerator ElectrocuteSequence()
    {
        Debug.Log("Electrocute");

        enemyState = UNITSTATE.ELECTROCUTE;
        enemyAI.IgnoreEnemyCollision(true);

        animator.SetAnimatorTrigger("Electrocute");
        Move(Vector3.zero, 0);

        yield return new WaitForSeconds(2.3f);

        animator.SetAnimatorTrigger("Idle");

        yield return new WaitForSeconds(0.5f);

        enemyAI.IgnoreEnemyCollision(false);

        Invoke("Ready", standUpTime);
    }

    /// <summary>
    /// The caller sets GROUNDHIT before starting this. Ready is queued even when the unit is dead.
    /// </summary>
    public IEnumerator GroundHit()
    {
        CancelInvoke();
        GlobalAudioPlayer.PlaySFXAtPosition("EnemyGroundPunchHit", transform.position);
        animator.SetAnimatorTrigger("GroundHit");

        yield return new WaitForSeconds(KnockdownTimeout);

        if (!isDead)
        {
            animator.SetAnimatorTrigger("StandUp");
        }

        Invoke("Ready", standUpTime);
    }

    int hitCount;

    /// <summary>
    /// Checks run in a fixed order: gunman shot, depth alignment, approach, retreat, then stop. The
    /// first move that succeeds returns.
    /// </summary>
    public void WalkTo(float proximityRange, float movementMargin)
    {
        LookAtTarget(target.transform);
        enemyState = UNITSTATE.WALK;

        Vector3 direction;
        if (enemyTactic == ENEMYTACTIC.NEUTRAL)
        {
            // Neutral units clamp their depth offset to between 0 and attackRangeDistance.
            direction = (target.transform.position - (transform.position + (new Vector3(0f, 0f, Mathf.Clamp(ZSpread, 0f, attackRangeDistance)))));
        }
        else
        {
            direction = (target.transform.position - (transform.position + (new Vector3(0f, 0f, ZSpread))));
        }

        // A gunman fires only when within ±0.25 of the target's depth, farther than 2 units away,
        // off cooldown, and with its renderer visible to a camera.
        if (gunMan && (distanceToTarget.z > -0.25f) && (distanceToTarget.z < 0.25f) && (distance > 2f) && weaponAttackPossible && GFX.transform.GetComponentInChildren<Renderer>().isVisible)
        {
            weaponAttackPossible = false;
            Invoke("ResetWeaponAttack", 2f);
            Debug.Log("Attack");
            ATTACK();
        }

        // Depth is fixed before horizontal distance. With ZSpread 0.5 the unit steps in z only
        // while the z gap exceeds 0.75.
        if (distanceToTarget.z > (0.25f + Mathf.Abs(ZSpread)))
        {
            Move(Vector3.forward, walkSpeed);
            animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, -rb.velocity.sqrMagnitude);
            return;
        }
        if (distanceToTarget.z < -(0.25f + Mathf.Abs(ZSpread))) //target is below
        {
            Move(Vector3.back, walkSpeed);
            animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, -rb.velocity.sqrMagnitude);
            return;
        }
        // Approaches only when grounded, with no wall or pit ahead. A unit of the same layer ahead
        // forces a z of 1, which turns the move partly sideways in depth.
        if (Mathf.Abs(distanceToTarget.x) >= proximityRange)
        {
            moveDirection = new Vector3(direction.x, 0, direction.z);
            if (IsGrounded() && !WallSpotted() && !PitfallSpotted())
            {
                if(EnemySpotted())
                {
                    moveDirection = new Vector3(moveDirection.x, moveDirection.y, 1.0f);
                }
                Move(moveDirection.normalized, walkSpeed);
                animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, rb.velocity.sqrMagnitude);
                return;
            }
        }
        // With proximityRange 2 and margin 1, the unit approaches beyond 2, backs off within 1,
        // and stands still in between.
        if (Mathf.Abs(distanceToTarget.x) <= proximityRange - movementMargin)
        {
            // Non-boss gunmen do not back away; they return without queuing any velocity.
            if(gunMan && !isBoss)
            {
                return;
            }

            // The horizontal part is flipped, so the unit moves away from the target while still
            // closing depth.
            moveDirection = new Vector3(-direction.x, 0, direction.z);
            if (IsGrounded() && !WallSpotted() && !PitfallSpotted())
            {
                Move(moveDirection.normalized, walkBackwardSpeed);
                animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, -rb.velocity.sqrMagnitude);
                return;
            }
        }

        Move(Vector3.zero, 0);
        animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, 0);
    }

    /// <summary>
    /// Keeps the current vertical speed plus one step of gravity. With vy −2, gravity −9.81 and a
    /// step of 0.02, the queued y is −2.196. Blocked states get zero.
    /// </summary>
    public void Move(Vector3 vector, float speed)
    {
        if (!NoMovementStates.Contains(enemyState))
        {
            SetVelocity((new Vector3(vector.x * speed, rb.velocity.y + Physics.gravity.y * Time.fixedDeltaTime, (vector.z) * speed)));
        }
        else
        {
            SetVelocity(Vector3.zero);
        }
    }

    void ResetWeaponAttack()
    {
        weaponAttackPossible = true;
    }

    /// <summary>
    /// Looks lookaheadDistance along moveDirection from the capsule centre, with a sphere one third
    /// of the capsule radius. Any collider found on CollisionLayer counts as a wall.
    /// </summary>
    bool WallSpotted()
    {
        Vector3 offset = moveDirection.normalized * lookaheadDistance;

        Collider[] hit = Physics.OverlapSphere(transform.position + capsule.center + offset, capsule.radius / 3, CollisionLayer);
        var wall = false;

        for (int i = 0; i < hit.Length; i++)
        {
            if (CollisionLayer == (CollisionLayer | (1 << hit[i].gameObject.layer)))
            {
                wall = true;
            }
        }
        wallspotted = wall;
        return wall;
    }

    /// <summary>
    /// True when any collider on this object's own layer lies within 0.3 of a point one unit up and
    /// one unit ahead along moveDirection.
    /// </summary>
    bool EnemySpotted()
    {
        Vector3 offset = moveDirection.normalized;

        int layerMask = 1 << gameObject.layer;

        Collider[] hit = Physics.OverlapSphere(transform.position + Vector3.up + offset, 0.3f, layerMask);

        bool enemy = false;
        for (int i = 0; i < hit.Length; i++)
        {
            enemy = true;
        }
        
        return enemy;
    }

    /// <summary>
    /// Casts one unit down from just ahead of the capsule edge. Finding no ground there means a
    /// drop. With ignoreCliffs set it always returns false.
    /// </summary>
    bool PitfallSpotted()
    {
        if (!ignoreCliffs)
        {
            var rayLength = 1f;
            // The forward offset is scaled by the x part of the normalized move direction, so
            // diagonal moves look less far ahead.
            var lookaheadPos = transform.position + Vector3.up * 0.3f + Vector3.right * (capsule.radius + lookaheadDistance) * moveDirection.normalized.x;

            RaycastHit hit;
            if (!Physics.Raycast(lookaheadPos, Vector3.down, out hit, rayLength, CollisionLayer))
            {
                cliffSpotted = true;
                return true;
            }
        }
        cliffSpotted = false;
        return false;
    }

    /// <summary>
    /// The check capsule runs down from the collider centre. Its bottom reaches radius − 0.1 below
    /// the feet; for example, a 2-high collider with radius 0.5 detects ground up to 0.4 below the
    /// feet.
    /// </summary>
    public bool IsGrounded()
    {
        var tolerance = 0.1f;// feet offset
        var extraHeightOfCapsule = capsule.bounds.extents.y - tolerance;

        if (Physics.CheckCapsule(capsule.bounds.center, capsule.bounds.center + Vector3.down * extraHeightOfCapsule, capsule.radius, CollisionLayer))
        {
            isGrounded = true;
            return true;
        }
        isGrounded = false;
        return false;
    }

    /// <summary>
    /// Snaps instantly, unlike the gradual turn in LookAtTarget.
    /// </summary>
    public void TurnToDir(DIRECTION dir)
    {
        transform.rotation = Quaternion.LookRotation(Vector3.forward * (int)dir);
    }

    public void ShowHitEffectAtPosition(Vector3 pos)
    {
        Instantiate(Resources.Load("HitEffect"), pos, Quaternion.identity);
    }

    /// <summary>
    /// Target of every Invoke("Ready"). IDLE is in NoMovementStates, so the Move call queues zero
    /// velocity.
    /// </summary>
    public void Ready()
    {
        enemyState = UNITSTATE.IDLE;

        animator.SetAnimatorTrigger(animatorHashIDs.idle);
        animator.SetAnimatorFloat(animatorHashIDs.movementSpeed, 0);

        Move(Vector3.zero, 0);
    }

    /// <summary>
    /// currentDirection flips at once, with equal x counting as facing +1. The visible rotation
    /// turns at most rotationSpeed × deltaTime radians per call.
    /// </summary>
    public void LookAtTarget(Transform _target)
    {
        if(_target != null)
        {
            Vector3 newRotation = Vector3.zero;
            int dir = (_target.transform.position.x < transform.position.x) ? -1 : 1;
            currentDirection = (DIRECTION)dir;

            if (animator != null)
            {
                animator.currentDirection = currentDirection;
            }

            newRotation = Vector3.RotateTowards(transform.forward, Vector3.forward * dir, (rotationSpeed * Time.deltaTime), 0f);
            transform.rotation = Quaternion.LookRotation(newRotation);
        }
    }

    /// <summary>
    /// Multiplies the current values, so each call compounds on earlier ones.
    /// </summary>
    public void SetRandomValues()
    {
        walkSpeed *= UnityEngine.Random.Range(0.8f, 1.2f);
        walkBackwardSpeed *= UnityEngine.Random.Range(0.8f, 1.2f);
        attackInterval *= UnityEngine.Random.Range(0.7f, 1.5f);
        KnockdownTimeout *= UnityEngine.Random.Range(0.7f, 1.5f);
        KnockdownUpForce *= UnityEngine.Random.Range(0.8f, 1.2f);
        KnockbackForce *= UnityEngine.Random.Range(0.7f, 1.5f);
    }

    /// <summary>
    /// Only notifies subscribers; the GameObject itself is not destroyed here.
    /// </summary>
    public void DestroyUnit()
    {
        if (OnUnitDestroy != null)
        {
            OnUnitDestroy(this.gameObject);
        }
    }

    /// <summary>
    /// Lines split on \r\n leave empty entries, so up to 100 random picks are tried to find a
    /// non-empty name. An empty string is still returned if all 100 picks are empty.
    /// </summary>
    private string GetRandomName()
    {
        int namesIndex, maxTries;
        var names = string.Empty;

        if (enemyNamesList == null)
        {
            Debug.Log("no list of names was found, please create 'EnemyNames.txt' that contains a list of enemy names and put it in the 'Resources' folder.");
            return string.Empty;
        }

        names = enemyNamesList.ToString();
        char[] seperator = (System.Environment.NewLine + "\n\r").ToCharArray();
        var creatureNames = names.Split(seperator);
        namesIndex = 0;
        maxTries = 100;
        string chosenName = string.Empty;

        while ((chosenName.Length == 0) && (maxTries > 0))
        {
            namesIndex = Random.Range(0, creatureNames.Length);
            chosenName = creatureNames[namesIndex];
            maxTries--;
        }

        return chosenName;
    }

    #region serialize

    /// <summary>
    /// SendNext and ReceiveNext must keep the same order and types, or every later value is read
    /// wrongly. The owner writes; remote copies read.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            ConfigureLastAttack();
            stream.SendNext(animTrigger);
            stream.SendNext(damage);
            stream.SendNext(duration);
            stream.SendNext(comboResetTime);
            stream.SendNext(hitSFX);
            stream.SendNext(knockDown);
            stream.SendNext(slowMotionEffect);
            stream.SendNext(DefenceOverride);
            stream.SendNext(isGroundAttack);
            stream.SendNext(stun);
            stream.SendNext(electrocute);
            stream.SendNext(CollSize);
            stream.SendNext(collDistance);
            stream.SendNext(collHeight);
            stream.SendNext(photonView.ViewID);
            stream.SendNext(lastAttackTime);
            stream.SendNext(rb.position);
            stream.SendNext(rb.rotation);
            stream.SendNext(rb.velocity);
            // View ID 0 stands for no target, when no living player was found.
            stream.SendNext(target != null ? target.GetPhotonView().ViewID : 0);
            // The active flag is in the stream only when mpLevelType is 0, so both sides must
            // agree on that value.
            if (SaveController.mpLevelType == 0)
            {
                stream.SendNext(gameObject.activeInHierarchy);
            }
        }
        else
        {
            animTrigger = (string)stream.ReceiveNext();
            damage = (int)stream.ReceiveNext();
            duration = (float)stream.ReceiveNext();
            comboResetTime = (float)stream.ReceiveNext();
            hitSFX = (string)stream.ReceiveNext();
            knockDown = (bool)stream.ReceiveNext();
            slowMotionEffect = (bool)stream.ReceiveNext();
            DefenceOverride = (bool)stream.ReceiveNext();
            isGroundAttack = (bool)stream.ReceiveNext();
            stun = (bool)stream.ReceiveNext();
            electrocute = (bool)stream.ReceiveNext();
            CollSize = (float)stream.ReceiveNext();
            collDistance = (float)stream.ReceiveNext();
            collHeight = (float)stream.ReceiveNext();
            inflictorId = (int)stream.ReceiveNext();
            lastAttackTime = (float)stream.ReceiveNext();
            networkPosition = (Vector3)stream.ReceiveNext();
            networkRotation = (Quaternion)stream.ReceiveNext();
            rb.velocity = (Vector3)stream.ReceiveNext();
            int targetId = (int)stream.ReceiveNext();
            if (SaveController.mpLevelType == 0)
            {
                gameObject.SetActive((bool)stream.ReceiveNext());
            }

            // Resolves the owner's target locally; 0 clears it.
            target = targetId != 0 ? PhotonNetwork.GetPhotonView(targetId).gameObject : null;


            // Extrapolates for transit time. Velocity (2, 0, 0) with 0.1 seconds of lag moves the
            // target point 0.2 in x.
            float lag = Mathf.Abs((float)(PhotonNetwork.Time - info.timestamp));
            networkPosition += ((rb.velocity) * lag);
            WriteLastAttack();
        }
    }

    /// <summary>
    /// Builds a fresh DamageObject from the received fields, so CheckForHitPhoton on this copy hits
    /// with the owner's current attack.
    /// </summary>
    void WriteLastAttack()
    {
        lastAttack = new DamageObject(damage, gameObject);
        lastAttack.animTrigger = animTrigger;
        this.lastAttack.comboResetTime = comboResetTime;
        this.lastAttack.hitSFX = hitSFX;
        this.lastAttack.knockDown = knockDown;
        this.lastAttack.slowMotionEffect = slowMotionEffect;
        this.lastAttack.DefenceOverride = DefenceOverride;
        this.lastAttack.isGroundAttack = isGroundAttack;
        this.lastAttack.stun = stun;
        this.lastAttack.electrocute = electrocute;
        this.lastAttack.CollSize = CollSize;
        this.lastAttack.collDistance = collDistance;
        this.lastAttack.collHeight = collHeight;
    }

    /// <summary>
    /// With no attack yet, the fields keep their previous or default values, so an empty trigger
    /// and zero damage are sent.
    /// </summary>
    void ConfigureLastAttack()
    {
        if (lastAttack != null)
        {
            animTrigger = lastAttack.animTrigger;
            damage = lastAttack.damage;
            duration = lastAttack.duration;
            comboResetTime = lastAttack.comboResetTime;
            hitSFX = lastAttack.hitSFX;
            knockDown = lastAttack.knockDown;
            slowMotionEffect = lastAttack.slowMotionEffect;
            DefenceOverride = lastAttack.DefenceOverride;
            isGroundAttack = lastAttack.isGroundAttack;
            stun = lastAttack.stun;
            electrocute = lastAttack.electrocute;
            CollSize = lastAttack.CollSize;
            collDistance = lastAttack.collDistance;
            collHeight = lastAttack.collHeight;
        }
    }

    #endregion
}
