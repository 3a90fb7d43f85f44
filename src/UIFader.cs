/*
 * Fades a UI image's alpha after a delay in a coroutine, keeping its colour; GameOverScrn fades
 * out before reloading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFader : MonoBehaviour
{
    public enum FADE
    {
        FadeIn,
        FadeOut
    }

    public Image img;

    public void Fade(FADE fadeDir, float fadeDuration, float StartDelay)
    {
        if (img != null)
        {
            // Fade-in runs opaque to clear and then disables the image; fade-out ends opaque and
            // stays shown.
            if (fadeDir == FADE.FadeIn) StartCoroutine(FadeCoroutine(1.0f, 0.0f, fadeDuration, StartDelay, true));
            if (fadeDir == FADE.FadeOut) StartCoroutine(FadeCoroutine(0.0f, 1.0f, fadeDuration, StartDelay, false));
        }
    }


    private IEnumerator FadeCoroutine(float From, float To, float Duration, float StartDelay, bool DisableOnFinish)
    {
        yield return new WaitForSeconds(StartDelay);

        float t = 0.0f;

        Color col = img.color;
        img.enabled = true;
        img.color = new Color(col.r, col.g, col.b, From);

        while (t < 1.0f)
        {
            float alpha = Mathf.Lerp(From, To, t);

            img.color = new Color(col.r, col.g, col.b, alpha);

            // t runs from 0 to 1, so a 0.5 duration at 60 fps takes about 30 frames.
            t += Time.deltaTime / Duration;

            yield return null;
        }

        // The last loop step lerps with t below 1, so the final alpha is set exactly.
        img.color = new Color(col.r, col.g, col.b, To);
        img.enabled = !DisableOnFinish;
    }
}
