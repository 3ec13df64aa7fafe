/*
 * Pulses this object's scale: Beat sets it to BeatScale times the scale read at Awake, and Update
 * lerps it back as beatProgress gains deltaTime/BeatDuration each frame. ResetBeat stops a pulse
 * at the Awake scale.
 */
using UnityEngine;

public class HeartbeatAnimationEffect : MonoBehaviour
{
    public float BeatScale;
    public float BeatDuration;

    private Vector3 initScale;

    private bool isBeating;
    private float beatProgress;

    void Awake()
    {
        initScale = transform.localScale;
    }

    void Update()
    {
        if (isBeating)
        {
            var canFinishBeat = false;
            // Clamping progress to 1 lets the last frame land exactly on the Awake scale before
            // isBeating clears.
            if (beatProgress > 1)
            {
                beatProgress = 1;
                canFinishBeat = true;
            }

            transform.localScale = Vector3.Lerp(initScale * BeatScale, initScale, beatProgress);

            if (!canFinishBeat)
            {
                beatProgress += Time.deltaTime / BeatDuration;
            }
            else
            {
                isBeating = false;
            }
        }
    }

    public void Beat()
    {
        isBeating = true;
        beatProgress = 0;
        transform.localScale = initScale * BeatScale;
    }

    public void ResetBeat()
    {
        isBeating = false;
        transform.localScale = initScale;
    }
}
