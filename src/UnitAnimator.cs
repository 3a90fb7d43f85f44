using System.Collections;
using UnityEngine;

// Sits on the unit's graphics child, beside its Animator; the unit is the parent.
public class UnitAnimator : MonoBehaviour
{
    public DIRECTION currentDirection;
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    Transform Unit()
    {
        return transform.parent != null ? transform.parent : transform;
    }

    public void SetAnimatorTrigger(string name)
    {
        animator.SetTrigger(name);
    }

    public void SetAnimatorTrigger(int id)
    {
        animator.SetTrigger(id);
    }

    public void SetAnimatorBool(string name, bool state)
    {
        animator.SetBool(name, state);
    }

    public void SetAnimatorFloat(string name, float value)
    {
        animator.SetFloat(name, value);
    }

    public void SetAnimatorFloat(int id, float value)
    {
        animator.SetFloat(id, value);
    }

    public void SetDirection(DIRECTION dir)
    {
        currentDirection = dir;
    }

    public void AddForce(float force)
    {
        StartCoroutine(AddForceCoroutine(force));
    }

    IEnumerator AddForceCoroutine(float force)
    {
        // After one physics step, so the stop that the unit queued for that step doesn't cancel
        // the push; the unit's next Move ends it.
        yield return new WaitForFixedUpdate();
        Rigidbody rb = Unit().GetComponent<Rigidbody>();
        rb.velocity = new Vector3(force * (int)currentDirection, rb.velocity.y, 0f);
    }

    public void ShowDefendEffect()
    {
        ShowEffect("DefendEffect");
    }

    public void ShowDustEffectLand()
    {
        ShowEffect("DustEffectLand");
    }

    void ShowEffect(string name)
    {
        Object effect = Resources.Load(name);
        if (effect != null)
        {
            Instantiate(effect, Unit().position, Quaternion.identity);
        }
    }

    // The attack animation's event: the blow lands only if the attack was not cut short by a hit.
    public void CheckForHit()
    {
        EnemyActions unit = Unit().GetComponent<EnemyActions>();
        if (unit != null && unit.enemyState == UNITSTATE.ATTACK)
        {
            unit.CheckForHit();
        }
    }
}
