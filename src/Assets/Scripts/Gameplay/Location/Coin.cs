/*
 * A spinning pickup. After a short delay, touching a trigger object tagged "Ball" starts a collect
 * animation that flies the coin toward an on-screen coin icon. The coin is then destroyed, and
 * GameplaySceneManager.OnCoinCollected is called with its four flags. Collect can also be called
 * directly, which skips the delay.
 */
using UnityEngine;
using System.Collections;

public class Coin : MonoBehaviour
{
    public GameplaySceneManager GameplaySceneManager;

    public Camera Camera;
    public RectTransform CoinImageRectTransform;

    public AudioSource OneShotAudioSource;
    public AudioClip CoinHitAudioClip;

    public float CoinHitAudioClipVolumeScale;
    public float RotateSpeed; // In degrees/s

    public float CollectAnimationDuration;
    public float CollectAnimationCurvePower;

    public Vector2 CollectionPositionScreenSpace;

    public bool IsCollectTriggerIncreasePlayerCoinCount;
    public bool IsCollectTriggerSavePlayerCoinCountData;
    public bool IsCollectTriggerCreateNewCoin;
    public bool IsCollectTriggerPlaySound;

    private Vector3 initPosition;
    private bool isActive;

    private bool isCollectAnimationEnabled;
    private float collectAnimationProgress;

    /// <summary>
    /// Kept so Collect can stop the delay; otherwise the coroutine could set isActive back to true
    /// after collection began.
    /// </summary>
    private Coroutine startedAwakeSequenceCoroutine;

    void Awake()
    {
        initPosition = transform.position;
        startedAwakeSequenceCoroutine = StartCoroutine(AwakeSequence());
    }

    IEnumerator AwakeSequence()
    {
        // The coin ignores trigger contacts for 0.25 s after Awake.
        yield return new WaitForSeconds(0.25f);

        isActive = true;
    }

    void Update()
    {
        // Spins about the world Y axis at RotateSpeed degrees per second, whatever the frame rate.
        transform.rotation = Quaternion.Euler(0, RotateSpeed * Time.deltaTime, 0) * transform.rotation;

        if (isCollectAnimationEnabled)
        {
            var canFinishCollectAnimation = false;
            // Progress past 1 is clamped, so the last frame draws the coin exactly at the icon
            // before it is destroyed.
            if (collectAnimationProgress > 1)
            {
                collectAnimationProgress = 1;
                canFinishCollectAnimation = true;
            }

            // The icon's screen position becomes a world point at a depth equal to the camera's z
            // position. The path starts from the position recorded in Awake.
            var targetWorldPosition = Camera.ScreenToWorldPoint(new Vector3(CoinImageRectTransform.position.x, CoinImageRectTransform.position.y, Camera.transform.position.z));
            // For example, power 2 at progress 0.5 gives 0.25, so the coin starts slowly and
            // speeds up.
            var curvedCollectAnimationProgress = Mathf.Pow(collectAnimationProgress, CollectAnimationCurvePower);
            transform.position = Vector3.Lerp(initPosition, targetWorldPosition, curvedCollectAnimationProgress);

            if (!canFinishCollectAnimation)
            {
                collectAnimationProgress += Time.deltaTime / CollectAnimationDuration;
            }
            else
            {
                Destroy(gameObject);
                GameplaySceneManager.OnCoinCollected(IsCollectTriggerIncreasePlayerCoinCount, IsCollectTriggerSavePlayerCoinCountData, IsCollectTriggerCreateNewCoin, IsCollectTriggerPlaySound);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isActive)
            return;

        if (other.gameObject.tag == "Ball")
        {
            Collect();

            // The hit sound depends only on the sound-effects option; the
            // IsCollectTriggerPlaySound flag is passed on separately at the end of the animation.
            if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
            {
                OneShotAudioSource.PlayOneShot(CoinHitAudioClip, CoinHitAudioClipVolumeScale);
            }
        }
    }

    public void Collect()
    {
        StopCoroutine(startedAwakeSequenceCoroutine);
        isActive = false;

        isCollectAnimationEnabled = true;
    }
}
