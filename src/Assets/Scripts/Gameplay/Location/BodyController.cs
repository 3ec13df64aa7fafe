/*
 * Each frame turns Body about the world Y axis toward the ball's sideways offset, easing toward
 * that heading instead of jumping to it.
 */
using UnityEngine;

public class BodyController : MonoBehaviour
{
    public GameplaySceneManager GameplaySceneManager;

    public GameObject Body;
    public Transform BallTransform;

    public float RotationYMultiplier;
    public float MinRotationY;
    public float MaxRotationY;
    [Range(0, 1)]
    public float RotationSnapSpeedPercentage;

    private Quaternion initBodyRotation;

    void Awake()
    {
        initBodyRotation = Body.transform.rotation;
    }

    void Update()
    {
        // For example, a multiplier of 20 with the ball 0.5 units to the right gives 10 degrees,
        // before the clamp.
        var rotationYDelta = (BallTransform.position.x - Body.transform.position.x) * RotationYMultiplier;
        rotationYDelta = Mathf.Clamp(rotationYDelta, MinRotationY, MaxRotationY);
        var rotationY = Quaternion.Euler(0, rotationYDelta, 0) * initBodyRotation;
        var relativeQ = rotationY * Quaternion.Inverse(Body.transform.rotation);
        float angle;
        Vector3 axis;
        relativeQ.ToAngleAxis(out angle, out axis);
        // Only a fraction of the remaining turn is applied, scaled by frame time against 1/60 s
        // and capped at 1. With 10 degrees left and 0.2, a 60 fps frame turns 2 degrees, a 120 fps
        // frame 1 degree, and a 30 fps frame still 2.
        angle = angle * RotationSnapSpeedPercentage * Mathf.Clamp01(Time.deltaTime / (1 / 60f));
        var rotationStep = Quaternion.AngleAxis(angle, axis);
        Body.transform.rotation = rotationStep * Body.transform.rotation;
    }
}
