using UnityEngine;
using Photon.Pun;

public class EnemyAI : EnemyActions, IDamagable<DamageObject>
{
    public LevelController levelController;
    public int xp;
    public int bossNumber;

    void Start()
    {
        OnStart();
        if (randomizeValues)
        {
            SetRandomValues();
        }
        levelController = FindObjectOfType<LevelController>();
        if (isBoss)
        {
            levelController.FocusTarget(gameObject);
        }
    }

    void FixedUpdate()
    {
        OnFixedUpdate();
    }

    void LateUpdate()
    {
        OnLateUpdate();
    }

    void Update()
    {
        // Online, only the owner thinks; the others follow its stream and RPCs.
        if (PhotonNetwork.IsConnected && !photonView.IsMine)
        {
            return;
        }
        // A block lasts as long as a hit's recovery (Hit keeps lastAttackTime).
        if (enemyState == UNITSTATE.DEFEND && Time.time - lastAttackTime > hitRecoveryTime)
        {
            Ready();
        }
        if (enemyState != UNITSTATE.IDLE && enemyState != UNITSTATE.WALK)
        {
            return;
        }

        PlayerCombat playerCombat = target != null ? target.GetComponent<PlayerCombat>() : null;
        targetSpotted = false;
        if (playerCombat != null && !playerCombat.isDead)
        {
            distanceToTarget = target.transform.position - transform.position;
            distance = distanceToTarget.magnitude;
            targetSpotted = distance <= sightDistance;
        }
        if (!targetSpotted)
        {
            // No one to fight (dead, out of sight, or the heroes are switching): stop walking.
            if (enemyState == UNITSTATE.WALK)
            {
                Ready();
            }
            return;
        }

        if (distance <= attackRangeDistance) range = RANGE.ATTACKRANGE;
        else if (distance <= closeRangeDistance) range = RANGE.CLOSERANGE;
        else if (distance <= midRangeDistance) range = RANGE.MIDRANGE;
        else range = RANGE.FARRANGE;

        bool inAttackRange = Mathf.Abs(distanceToTarget.x) <= attackRangeDistance && Mathf.Abs(distanceToTarget.z) <= 0.25f + Mathf.Abs(ZSpread);
        if (inAttackRange && Time.time - lastAttackTime > attackInterval)
        {
            ATTACK();
        }
        else
        {
            WalkTo(attackRangeDistance, RangeMarging);
        }
    }

    public void IgnoreEnemyCollision(bool ignore)
    {
        int enemyLayer = LayerMask.NameToLayer("Enemy");
        Physics.IgnoreLayerCollision(enemyLayer, enemyLayer, ignore);
    }

    // Sent by HealthSystem when the health reaches 0.
    public void Death()
    {
        if (isDead)
        {
            return;
        }
        isDead = true;
        enemyState = UNITSTATE.DEATH;
        CancelInvoke();
        StopAllCoroutines();
        animator.SetAnimatorTrigger("Death");
        Move(Vector3.zero, 0);

        // Online, EnemyActions.Hit scores for the client whose hero struck.
        if (!PhotonNetwork.IsConnected)
        {
            levelController.UpdateScore(xp);
        }
        // The boss intro is offline only, and so is its exit.
        if (isBoss && !PhotonNetwork.IsConnected)
        {
            levelController.ExitBossBattle();
        }
        DestroyUnit();
        EnemyManager.enemyList.Remove(gameObject);
        Destroy(gameObject, 1f);
    }
}
