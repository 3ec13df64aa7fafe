/*
 * While the game is Ready or Playing, shows an arrow at the screen edge whenever the ball is
 * outside a visible region, and turns it toward the ball. At all other times the arrow is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallIndicator : MonoBehaviour
{
    public GameplaySceneManager GameplaySceneManager;

    public Image Image;
    public RectTransform RectTransform;
    public Transform BallTransform;

    public Camera Camera;
    public RectTransform CanvasRectTransform;

    [Range(0, 1)]
    public float ScreenBoundaryHeightScale;

    void Update()
    {
        if (GameplaySceneManager.GameplayState == GameplayState.Ready || GameplaySceneManager.GameplayState == GameplayState.Playing)
        {
            Vector3 screenPosition = Camera.WorldToScreenPoint(BallTransform.position);
            var screenBoundaryBottomLeft = new Vector2(0, 0);
            // The region spans the full width but only the bottom ScreenBoundaryHeightScale of the
            // height. For example, at 1080×1920 with 0.8, the top edge is at y = 1536.
            var screenBoundaryTopRight = new Vector2(Screen.width, Screen.height * ScreenBoundaryHeightScale);

            bool isBallInScreenBoundary = screenPosition.x >= screenBoundaryBottomLeft.x && screenPosition.x <= screenBoundaryTopRight.x && screenPosition.y >= screenBoundaryBottomLeft.y && screenPosition.y <= screenBoundaryTopRight.y;
            if (!isBallInScreenBoundary)
            {
                Image.enabled = true;

                var clampedScreenPosition = new Vector2(Mathf.Clamp(screenPosition.x, screenBoundaryBottomLeft.x, screenBoundaryTopRight.x), Mathf.Clamp(screenPosition.y, screenBoundaryBottomLeft.y, screenBoundaryTopRight.y));
                // Converts the clamped pixel position to canvas units by proportion. On a
                // 1920-pixel-high screen with a canvas 1080 units high, y 1536 maps to 864.
                var adjustedScreenPosition = new Vector2(clampedScreenPosition.x / Screen.width * CanvasRectTransform.sizeDelta.x, clampedScreenPosition.y / Screen.height * CanvasRectTransform.sizeDelta.y);
                RectTransform.anchoredPosition = adjustedScreenPosition;

                // Applies the turn from the arrow's current up to the direction from its clamped
                // spot to the ball, so its up axis ends up pointing at the ball.
                var fromVector = RectTransform.up;
                var toVector = screenPosition - new Vector3(clampedScreenPosition.x, clampedScreenPosition.y, screenPosition.z);

                var rotation = Quaternion.FromToRotation(fromVector, toVector) * RectTransform.rotation;
                RectTransform.rotation = rotation;
            }
            else
            {
                Image.enabled = false;
            }
        }
        else
        {
            Image.enabled = false;
        }
    }
}
