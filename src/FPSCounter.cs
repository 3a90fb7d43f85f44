using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Text))]
public class FPSCounter : MonoBehaviour
{
    private Text text;

    public int FramesPerSec { get; protected set; }

    public float frequency = 0.5f; //How often will the fps be checked 

    private void Start()
    {
        text = GetComponent<Text>();


        // A missing asset counts as disabled, so the counter object is destroyed instead of
        // showing.
        GameSettings gameSettings = Resources.Load("GameSettings", typeof(GameSettings)) as GameSettings;
        if (gameSettings != null && gameSettings.showFPSCounter == true)
        {
            text.enabled = true;
            StartCoroutine(FPS());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator FPS()
    {
        // Loops until the coroutine stops with this object; each pass measures one window of
        // frequency seconds.
        for (;;)
        {
            // Capture initial frame count and time.)
            int lastFrameCount = Time.frameCount;
            // Real time is used so Time.timeScale does not skew the rate, e.g. 30 frames in 0.5 s
            // gives 60.
            float lastTime = Time.realtimeSinceStartup;
        
            // Wait frequency seconds.
            yield return new WaitForSeconds(frequency);
        
            // Calculate:
            // timeSpan = the time since last we checked.
            // frameCount = the number of frames since last we checked.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // FramesPerSec = frames per time. Indicates performance.
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
        
            //Display it
            text.text = "FPS:" + FramesPerSec.ToString();
        }
    }
}
