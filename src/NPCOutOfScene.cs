/*
 * Plays a short scripted exit for an NPC. A coroutine polls every 0.1 seconds for a Player-tagged
 * collider within 5 units, skipping the search if animator layer 0 is already in its Pickup state.
 * It then starts the Run animation, after 0.7 seconds parents the box to the hand with the pose of
 * the hand's first child, and turns the NPC toward world -X for 0.4 seconds.
 */
using System.Collections;
using UnityEngine;

public class NPCOutOfScene : MonoBehaviour
{

    public Transform targetHand;

    public Transform box;
    
    Animator animator;

    private bool playerSpotted = false;

    void Start()
    {
        StartCoroutine(OutOfSceneCoroutine());
    }

    private void SpotPlayer()
    {
        playerSpotted = true;
    }


    IEnumerator OutOfSceneCoroutine()
    {
        animator = GetComponent<Animator>();

        while (!playerSpotted && !(animator.GetCurrentAnimatorStateInfo(0).IsName("Pickup")))
        {
            yield return new WaitForSeconds(.1f);//Search Delay
            Collider[] colliders = Physics.OverlapSphere(transform.position, 5);
            foreach (Collider collider in colliders)
            {
                if (collider.transform.CompareTag("Player"))
                {
                    playerSpotted = true;
                }
            }
        }

        animator.SetBool("Run", true);

        yield return new WaitForSeconds(0.7f);

        box.SetParent(targetHand);
        box.localPosition = targetHand.GetChild(0).localPosition;
        box.localRotation = targetHand.GetChild(0).localRotation;
    
        float t = 0;
        while (t < 0.4f)
        {
            //LookAt
            float turnSpeed = 10;
            // RotateTowards turns at most 10 * deltaTime radians per frame, about 4 radians over
            // the 0.4 seconds, which is more than a half turn.
            Vector3 newDir = Vector3.RotateTowards(transform.forward, Vector3.left, turnSpeed * Time.deltaTime, 0.0F);
            transform.rotation = Quaternion.LookRotation(newDir);

            t += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
    }
}
