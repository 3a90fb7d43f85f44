/*
 * Caches a hero's rigidbody, animator and state in Awake, and halts the hero when it is switched
 * out.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public Rigidbody rb;
    public UnitAnimator animator;
    public UnitState playerState;
    public bool jumpInProgress;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        animator = GetComponentInChildren<UnitAnimator>();
        playerState = GetComponent<UnitState>();
    }

    // The leaving hero stops where it stands.
    public void Switch()
    {
        // Zeroes all velocity, the vertical part too.
        rb.velocity = Vector3.zero;
        animator.SetAnimatorFloat("MovementSpeed", 0f);
    }
}
