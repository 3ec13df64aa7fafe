using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FramesPerSecondCounter : MonoBehaviour
{
    public Text FramesPerSecondText;
    public float UpdateInterval = 0.5f;

    private float framesPerSecond = 88.88f;
    private float duration;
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
        yield return new WaitForSeconds(1);

        timeUntilUpdate = UpdateInterval;
        prevTime = Time.realtimeSinceStartup;

        isEnabled = true;
    }

    void OnDisable()
    {
        framesPerSecond = 88.88f;
        duration = 0.0f;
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
        duration += Time.timeScale / deltaTime; // accum frames, taking into account slowmo
        ++frameCount;

        if (timeUntilUpdate <= 0.0)
        {
            framesPerSecond = duration / frameCount;
            if (FramesPerSecondText != null)
                FramesPerSecondText.text = string.Format("{0:F2} FPS", (float)framesPerSecond);

            timeUntilUpdate = UpdateInterval;
            duration = 0.0f;
            frameCount = 0;
        }
    }
}
