using System.Collections;
using UnityEngine;

public class CamShake : MonoBehaviour
{
    public float intensity = 0.1f;
    Vector3 restPosition;
    bool shaking;

    public void Shake(float duration)
    {
        // A new shake restarts from the rest position, so overlapping shakes can't move it.
        if (!shaking)
        {
            restPosition = transform.localPosition;
        }
        StopAllCoroutines();
        StartCoroutine(ShakeCoroutine(duration));
    }

    IEnumerator ShakeCoroutine(float duration)
    {
        shaking = true;
        for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
        {
            // A fixed wobble rather than Random, so shakes don't use up the game's random draws.
            transform.localPosition = restPosition + new Vector3(Mathf.Sin(t * 90f), Mathf.Cos(t * 70f), 0f) * intensity;
            yield return null;
        }
        transform.localPosition = restPosition;
        shaking = false;
    }
}
