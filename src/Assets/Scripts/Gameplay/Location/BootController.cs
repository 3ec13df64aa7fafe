/*
 * Lets the player drag a physics-driven boot with a finger or the mouse while GameplaySceneManager
 * allows it, and drains a stamina bar while dragging. Update buffers presses each frame.
 * FixedUpdate turns them into activation, follows the active finger across a drag plane, and
 * updates stamina and its bar. It then calls MovePhysicsRigidbody, which steers the rigidbody by
 * setting velocity and angular velocity toward the target. When no drag is running, the target is
 * the start position, so the boot springs back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BootController : MonoBehaviour
{
    public GameplaySceneManager GameplaySceneManager;

    public Camera Camera;
    public Collider ActivateCollider;
    public Collider DragPlaneCollider;
    public Rigidbody Rigidbody;

    public Image StaminaImage;
    public RectTransform StaminaImageRectTransform;

    public float MaxTranslationDistance;
    public float MaxTranslationSpeed;
    [Range(0, 1)]
    public float TranslationSnapSpeedPercentage;

    public float RotationXMultiplier;
    public float RotationYMultiplier;
    public float RotationZMultiplier;
    [Range(0, 1)]
    public float RotationSnapSpeedPercentage;

    public Vector2 TouchOffset;

    public float StaminaConsumeRate;
    public float StaminaRecoverRate;

    public Color StaminaWarningColor;
    public Color StaminaDangerColor;

    private Vector3 initRigidbodyPosition;
    private Quaternion initRigidbodyRotation;

    /// <summary>
    /// Finger id of the touch that started the drag. Touches built from the mouse keep the default
    /// id of zero, so a mouse activation and later mouse touches match.
    /// </summary>
    private int activeTouchFingerId;

    // Input changes once a frame, which may run no physics tick or several: presses wait here for the next tick
    private readonly List<Touch> frameTouches = new List<Touch>();
    /// <summary>
    /// Set by Update and cleared at the end of each FixedUpdate, so one mouse press is seen by one
    /// physics tick only.
    /// </summary>
    private bool isMouseButtonDownInFrame;
    private Vector3 mouseButtonDownPosition;

    /// <summary>
    /// Full bar size and colour as set in the scene, used as the reference for a full stamina bar.
    /// </summary>
    private Vector2 initStaminaImageRectTransformSizeDelta;
    private Color initStaminaImageColor;

    public bool IsActive { get; set; }
    public float Stamina { get; private set; }

    void Awake()
    {
        // Lifts the engine's angular speed cap so the angular velocity computed in
        // MovePhysicsRigidbody is applied in full.
        Rigidbody.maxAngularVelocity = float.PositiveInfinity;

        initRigidbodyPosition = Rigidbody.position;
        initRigidbodyRotation = Rigidbody.rotation;

        Stamina = 1;

        initStaminaImageColor = StaminaImage.color;
        initStaminaImageRectTransformSizeDelta = StaminaImageRectTransform.sizeDelta;
    }

    void Update()
    {
        // Touches pile up until a physics tick consumes them. Without this, a Began phase on a
        // frame with no tick would be lost.
        if (Input.touchSupported)
            frameTouches.AddRange(Input.touches);
        if (Input.GetMouseButtonDown(0))
        {
            isMouseButtonDownInFrame = true;
            mouseButtonDownPosition = Input.mousePosition;
        }
    }

    void FixedUpdate()
    {
        // Unless an active drag finds a point on the drag plane this tick, the boot is pulled back
        // toward where it started.
        var targetRigidbodyPosition = initRigidbodyPosition;

        if (GameplaySceneManager.IsBootActive)
        {
            if (!IsActive)
            {
                // A new press (Began) activates only if its ray hits both the activate collider
                // and the drag plane within 100 units. The first such touch wins and the rest are
                // ignored.
                var touches = new List<Touch>();
                if (Input.touchSupported)
                    touches.AddRange(frameTouches);
                else if (isMouseButtonDownInFrame)
                {
                    touches.Add(new Touch()
                    {
                        phase = TouchPhase.Began,
                        position = new Vector2(mouseButtonDownPosition.x, mouseButtonDownPosition.y),
                    });
                }

                foreach (var touch in touches)
                {
                    if (touch.phase != TouchPhase.Began)
                        continue;

                    var touchPosition = touch.position;
                    var ray = Camera.ScreenPointToRay(new Vector3(touchPosition.x, touchPosition.y, 0));
                    RaycastHit activateHitInfo;
                    var didHitActivate = ActivateCollider.Raycast(ray, out activateHitInfo, 100);
                    RaycastHit dragPlaneHitInfo;
                    var didHitDragPlane = DragPlaneCollider.Raycast(ray, out dragPlaneHitInfo, 100);
                    if (didHitActivate && didHitDragPlane)
                    {
                        activeTouchFingerId = touch.fingerId;
                        IsActive = true;
                        GameplaySceneManager.OnBootControllerActivated(this);

                        break;
                    }
                }
            }
            else
            {
                // While dragging, live input is read instead of the buffer, since only the current
                // position and phase matter. A held mouse button becomes Moved and its release
                // becomes Ended.
                var touches = new List<Touch>();
                if (Input.touchSupported)
                    touches.AddRange(Input.touches);
                else if (Input.GetMouseButton(0))
                {
                    touches.Add(new Touch()
                    {
                        phase = TouchPhase.Moved,
                        position = new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                    });
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    touches.Add(new Touch()
                    {
                        phase = TouchPhase.Ended,
                        position = new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                    });
                }

                foreach (var touch in touches)
                {
                    if (touch.fingerId != activeTouchFingerId)
                        continue;

                    if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                    {
                        // If this ray misses the drag plane, the target stays at the start
                        // position for this tick. A hit is shifted by TouchOffset in x and y.
                        var touchPosition = touch.position;
                        var ray = Camera.ScreenPointToRay(new Vector3(touchPosition.x, touchPosition.y, 0));
                        RaycastHit hitInfo;
                        if (DragPlaneCollider.Raycast(ray, out hitInfo, 100))
                        {
                            targetRigidbodyPosition = hitInfo.point + new Vector3(TouchOffset.x, TouchOffset.y, 0);
                        }
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        IsActive = false;
                    }
                }

                if (!touches.Exists(touch => touch.fingerId == activeTouchFingerId)) // Released on a frame with no tick
                    IsActive = false;
            }
        }
        else
        {
            // When the manager turns the boot off, any drag ends at once.
            IsActive = false;
        }

        // Buffered input is used up by this tick whether or not it activated anything.
        frameTouches.Clear();
        isMouseButtonDownInFrame = false;

        // Stamina drains while dragging and recovers otherwise, at per-second rates scaled by the
        // tick length. Reaching 0 ends the drag, and the clamp below keeps it in [0, 1].
        if (IsActive)
        {
            Stamina -= StaminaConsumeRate * Time.fixedDeltaTime;
            if (Stamina <= 0)
                IsActive = false;
        }
        else
        {
            Stamina += StaminaRecoverRate * Time.fixedDeltaTime;
        }

        Stamina = Mathf.Clamp01(Stamina);

        // Colour blends in two halves on a fourth-power curve, so it stays near the lower colour
        // until high in each half. At stamina 0.75, p = 0.5^4 = 0.0625, almost the warning colour.
        // At 1 it is the original colour, at 0.5 warning, and at 0 danger.
        if (Stamina > 0.5f)
        {
            var p = Stamina * 2 - 1;
            p = Mathf.Pow(p, 4);
            StaminaImage.color = Color.Lerp(StaminaWarningColor, initStaminaImageColor, p);
        }
        else
        {
            var p = Stamina * 2;
            p = Mathf.Pow(p, 4);
            StaminaImage.color = Color.Lerp(StaminaDangerColor, StaminaWarningColor, p);
        }

        // Bar width shrinks in proportion to stamina; the height is unchanged.
        StaminaImageRectTransform.sizeDelta = new Vector2(initStaminaImageRectTransformSizeDelta.x * Stamina, initStaminaImageRectTransformSizeDelta.y);

        MovePhysicsRigidbody(targetRigidbodyPosition);
    }

    /// <summary>
    /// Moves the rigidbody through velocities instead of setting its position, so the physics
    /// engine still resolves collisions while it follows targetPosition.
    /// </summary>
    private void MovePhysicsRigidbody(Vector3 targetPosition)
    {
        var originalTargetPosition = targetPosition;
        
        if (targetPosition.y < initRigidbodyPosition.y) // Clamp to be above initRigidbodyPosition.y
            targetPosition.y = initRigidbodyPosition.y;

        // The distance limit is measured from the start position moved onto the drag plane's z. So
        // the reachable points lie within a sphere of radius MaxTranslationDistance around that
        // point.
        var initRigidbodyPositionOnDragPlane = new Vector3(initRigidbodyPosition.x, initRigidbodyPosition.y, DragPlaneCollider.transform.position.z);
        if ((targetPosition - initRigidbodyPositionOnDragPlane).sqrMagnitude > MaxTranslationDistance * MaxTranslationDistance) // Clamp to MaxTranslationDistance
            targetPosition = initRigidbodyPositionOnDragPlane + (targetPosition - initRigidbodyPositionOnDragPlane).normalized * MaxTranslationDistance;

        // When the target was clamped, the snap fraction is multiplied by how much farther the
        // unclamped point is than the clamped one, measured from the body. Pulling to 3 units away
        // with the clamp at 1 unit and a snap of 0.2 gives 0.6. Clamp01 caps the step at the whole
        // way.
        var translationAcceleratePercentage = 1f;
        if (originalTargetPosition != targetPosition)
            translationAcceleratePercentage = Mathf.Sqrt((originalTargetPosition - Rigidbody.position).sqrMagnitude / (targetPosition - Rigidbody.position).sqrMagnitude);

        var translationOffset = (targetPosition - Rigidbody.position) * Mathf.Clamp01(TranslationSnapSpeedPercentage * translationAcceleratePercentage);

        // Dividing by the tick length makes the body cover the offset in one physics tick; the
        // speed cap then applies.
        var newVelocity = translationOffset / Time.fixedDeltaTime;
        if (newVelocity.sqrMagnitude > MaxTranslationSpeed * MaxTranslationSpeed) // Clamp to MaxTranslationSpeed, if needed
            newVelocity = newVelocity.normalized * MaxTranslationSpeed;
        Rigidbody.velocity = newVelocity;

        // X tilt comes only from height above the start. Y and Z turns come from the sideways x
        // offset. Each is scaled by its multiplier and applied on top of the start rotation.
        var rotationX = -Mathf.Max(Rigidbody.position.y - initRigidbodyPosition.y, 0) * RotationXMultiplier;
        var rotationY = (Rigidbody.position.x - initRigidbodyPosition.x) * RotationYMultiplier;
        var rotationZ = (Rigidbody.position.x - initRigidbodyPosition.x) * RotationZMultiplier;
        var rotationOffset = Quaternion.Euler(rotationX, rotationY, rotationZ) * initRigidbodyRotation;
        var relativeQ = rotationOffset * Quaternion.Inverse(Rigidbody.rotation);
        float angle;
        Vector3 axis;
        relativeQ.ToAngleAxis(out angle, out axis);
        // As with translation, a fraction of the remaining turn becomes radians per second, sized
        // so it would be covered in one tick.
        angle *= RotationSnapSpeedPercentage;
        var realAngularVelocity = axis * (angle * Mathf.Deg2Rad / Time.fixedDeltaTime);
        Rigidbody.angularVelocity = realAngularVelocity;
    }

    /// <summary>
    /// Refills stamina at once; the bar and colour follow on the next physics tick.
    /// </summary>
    public void ResetStamina()
    {
        Stamina = 1;
    }
}
