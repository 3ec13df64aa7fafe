/*
 * Shows a frames-per-second reading in a Text. It averages per-frame rates over each
 * UpdateInterval and starts measuring one second after being enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FramesPerSecondCounter : MonoBehaviour
{
    public Text FramesPerSecondText;
    public float UpdateInterval = 0.5f;

    private float framesPerSecond = 88.88f;
    private float framesPerSecondSum;
    private int frameCount;
    private float timeUntilUpdate;
    private float prevTime;

    private bool isEnabled;

    public float FramesPerSecond { get { return framesPerSecond; } }

    void OnEnable()
    {
        StopCoroutine("EnableSequence");
        StartCoroutine(EnableSequence());
    }

    IEnumerator EnableSequence()
    {
        // Measuring begins a second after enabling, with the interval timer and the reference time
        // reset at that point.
        yield return new WaitForSeconds(1);

        timeUntilUpdate = UpdateInterval;
        prevTime = Time.realtimeSinceStartup;

        isEnabled = true;
    }

    void OnDisable()
    {
        // Disabling resets the shown value and the running sums, so the next enable starts fresh.
        framesPerSecond = 88.88f;
        framesPerSecondSum = 0.0f;
        frameCount = 0;

        isEnabled = false;
    }

    void Update()
    {
        if (!isEnabled)
            return;

        var timeNow = Time.realtimeSinceStartup;
        var deltaTime = timeNow - prevTime;
        prevTime = timeNow;

        timeUntilUpdate = timeUntilUpdate - deltaTime;
        // Real frame time comes from realtimeSinceStartup, which timeScale does not affect. For
        // example, 30 frames of 1/60 s at timeScale 1 add 1800 in all, which averages to 60.
        framesPerSecondSum += Time.timeScale / deltaTime; // accum frames, taking into account slowmo
        ++frameCount;

        if (timeUntilUpdate <= 0.0)
        {
            framesPerSecond = framesPerSecondSum / frameCount;
            if (FramesPerSecondText != null)
                FramesPerSecondText.text = string.Format("{0:F2} FPS", framesPerSecond);

            timeUntilUpdate = UpdateInterval;
            framesPerSecondSum = 0.0f;
            frameCount = 0;
        }
    }
}
