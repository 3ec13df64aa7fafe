/*
 * Reports the ball's contacts to GameplaySceneManager while Playing: each boot contact is a kick,
 * a floor contact is reported, and each step resting on a boot adds stall time. Between boot
 * contacts it records the highest point and each boot's turn around the ball, reporting both at
 * the next contact. A fast landing followed by a long enough stall is reported as a soft cushion.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public GameplaySceneManager GameplaySceneManager;
    public Rigidbody Rigidbody;
    public Transform[] BootTransforms;

    public float SoftCushionRequiredSpeed;
    public float SoftCushionRequiredStallDuration;

    private bool hasBootContact;
    private float highestPositionY;

    private float[] bootTurnAngles;
    private float[] prevBootAngles;

    private bool isSoftLanding;
    private float landingStallDuration;

    void Awake()
    {
        // BootTransforms must be set before Awake; both arrays match its length.
        bootTurnAngles = new float[BootTransforms.Length];
        prevBootAngles = new float[BootTransforms.Length];
    }

    void FixedUpdate()
    {
        if (GameplaySceneManager.GameplayState != GameplayState.Playing || !hasBootContact)
            return;

        highestPositionY = Mathf.Max(highestPositionY, Rigidbody.position.y);

        // Follow how far each boot has turned around the ball in the X-Y plane.
        for (var i = 0; i < BootTransforms.Length; i++)
        {
            var angle = GetBootAngle(i);
            var angleDelta = angle - prevBootAngles[i];
            // Wraps the step into -180..180 so crossing the Atan2 seam counts as a small turn:
            // going from 170 to -170 gives -340, then +20.
            if (angleDelta > 180)
                angleDelta -= 360;
            else if (angleDelta < -180)
                angleDelta += 360;

            bootTurnAngles[i] += angleDelta;
            prevBootAngles[i] = angle;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (GameplaySceneManager.GameplayState != GameplayState.Playing)
            return;

        if (collision.gameObject.tag == "Boot")
        {
            GameplaySceneManager.OnBallKicked();

            if (hasBootContact)
            {
                // How far the highest point since the previous contact lies above the ball's
                // current position.
                GameplaySceneManager.OnBallControlHeightRecorded(highestPositionY - Rigidbody.position.y);

                foreach (var bootTurnAngle in bootTurnAngles)
                {
                    // A full turn either way by any boot is reported once per contact.
                    if (Mathf.Abs(bootTurnAngle) >= 360)
                    {
                        GameplaySceneManager.OnAroundTheWorldRecorded();
                        break;
                    }
                }
            }

            // Record from this contact on.
            hasBootContact = true;
            highestPositionY = Rigidbody.position.y;
            for (var i = 0; i < BootTransforms.Length; i++)
            {
                bootTurnAngles[i] = 0;
                prevBootAngles[i] = GetBootAngle(i);
            }

            // Judged on the contact's relative velocity; a relative speed of 6 meets a threshold
            // of 5.
            isSoftLanding = collision.relativeVelocity.magnitude >= SoftCushionRequiredSpeed;
            landingStallDuration = 0;
        }
        else if (collision.gameObject.tag == "Floor")
        {
            GameplaySceneManager.OnBallTouchedFloor();
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (GameplaySceneManager.GameplayState != GameplayState.Playing || collision.gameObject.tag != "Boot")
            return;

        GameplaySceneManager.OnBallStalledOnBoot(Time.fixedDeltaTime);

        landingStallDuration += Time.fixedDeltaTime;
        // Reported at most once per landing, since the flag is cleared here.
        if (isSoftLanding && landingStallDuration >= SoftCushionRequiredStallDuration)
        {
            isSoftLanding = false;
            GameplaySceneManager.OnSoftCushionRecorded();
        }
    }

    public void ResetRecordings()
    {
        hasBootContact = false;
        isSoftLanding = false;
        landingStallDuration = 0;
    }

    private float GetBootAngle(int bootIndex)
    {
        var offset = BootTransforms[bootIndex].position - Rigidbody.position;
        // The boot's direction from the ball in degrees, -180..180; a boot straight below gives
        // -90.
        return Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
    }
}
