/*
 * Receives hits on a hero: each plays Hit1 and subtracts the damage, and HealthSystem sends Death
 * at zero.
 */
using UnityEngine;
using Photon.Pun;

public class PlayerCombat : MonoBehaviour, IDamagable<DamageObject>
{
    public bool isDead;
    public bool inputDisabled;
    public Transform deathPlayer;

    public void Hit(DamageObject d)
    {
        // A dead hero ignores hits, so no hit animation plays on its body.
        if (isDead) return;
        GetComponentInChildren<UnitAnimator>().SetAnimatorTrigger("Hit1");
        GetComponent<HealthSystem>().SubstractHealth(d.damage);
    }

    // Sent by HealthSystem at 0 health.
    public void Death()
    {
        // Marks the hero dead and, unless the offline handover applies, shows GameOver; online it
        // always ends in GameOver.
        isDead = true;
        GetComponent<UnitState>().currentState = UNITSTATE.DEATH;
        GetComponentInChildren<UnitAnimator>().SetAnimatorTrigger("Death");
        var levelController = FindObjectOfType<LevelController>();
        // Offline the offstage hero takes over while it still has health.
        if (!PhotonNetwork.IsConnected && levelController != null && levelController.previousHealth > 0)
            levelController.StartCoroutine(levelController.SwitchPlayerCoroutine());
        else
            FindObjectOfType<UIManager>().ShowMenu("GameOver");
    }
}
