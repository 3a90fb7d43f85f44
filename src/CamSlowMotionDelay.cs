using System.Collections;
using UnityEngine;

public class CamSlowMotionDelay : MonoBehaviour
{
    public float slowMotionTimeScale = 0.2f;

    public void StartSlowMotionDelay(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(SlowMotionCoroutine(duration));
    }

    IEnumerator SlowMotionCoroutine(float duration)
    {
        Time.timeScale = slowMotionTimeScale;
        yield return new WaitForSecondsRealtime(duration);
        Time.timeScale = 1f;
    }
}
