/*
 * Each frame after movement, puts the camera at a fixed height above and distance behind the
 * target, without turning it.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    public float heightOffset = 2f;
    public float distanceToTarget = 6f;

    void LateUpdate()
    {
        if (target == null) return;
        transform.position = target.position + Vector3.up * heightOffset + Vector3.back * distanceToTarget;
    }
}
