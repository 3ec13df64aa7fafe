/*
 * Runs the gameplay screen of a ball-juggling game. At startup it restores the saved location,
 * player look and ball, then takes each attempt through the Ready, Playing, LevelFailed and
 * LevelCompleted states while showing the menus. Its public On... methods take button clicks and
 * gameplay events such as kicks, stalls, floor touches, tricks and coin collection, and check them
 * against the current Level's kick and stall requirements. Persistent data (level, coins, owned
 * and selected items, options) is read from GameManager.Instance and saved right after each
 * change. Update polls ad readiness, checks the side boundary and fades the stamina-warning and
 * background-music volumes every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Monetization;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameplaySceneManager : MonoBehaviour
{
    /// <summary>
    /// The ball is handled through several references: ReadyGameplay and ShowMainMenu reset both
    /// BallRigidBody and BallTransform. BallRenderer needs at least two materials, because LoadBall
    /// writes the hexagon textures to materials[0] and the pentagon textures to materials[1].
    /// </summary>
    public Ball Ball;
    public Rigidbody BallRigidBody;
    public Transform BallTransform;
    public Renderer BallRenderer;
    /// <summary>
    /// Each controller's Stamina is read every frame in Update for the warning sound. ReadyGameplay
    /// resets the stamina of each one, and OnBootControllerActivated turns off every controller
    /// except the one passed in.
    /// </summary>
    public BootController[] BootControllers;
    public Camera MainCamera;
    /// <summary>
    /// Handed to every coin this class spawns, along with MainCamera and the coin-hit audio
    /// settings.
    /// </summary>
    public RectTransform CoinImageRectTransform;
    public GameObject StatsCanvas;
    public Text KickCountTitleText;
    public Text KickCountText;
    public HeartbeatAnimationEffect KickCountTextHeartbeatAnimationEffect;
    public Text StallDurationTitleText;
    public Text StallDurationText;
    public HeartbeatAnimationEffect StallDurationTextHeartbeatAnimationEffect;
    /// <summary>
    /// Colours for the kick and stall texts. UpdateKickCountText and UpdateStallDurationText switch
    /// to the fulfilled colour once the count reaches the level's requirement.
    /// </summary>
    public Color RequirementNotFulfilledColor;
    public Color RequirementFulfilledColor;
    public GameObject TipsCanvas;
    /// <summary>
    /// Needs at least six entries, because UpdateTipTexts indexes TipTexts[0] to TipTexts[5] for
    /// levels 1, 2, 11, 21, 31 and 41.
    /// </summary>
    public GameObject[] TipTexts;
    /// <summary>
    /// Each spawning path calls GetComponent&lt;Coin&gt;() on the new instance and sets its fields
    /// right away, so the prefab must carry a Coin component.
    /// </summary>
    public GameObject CoinPrefeb;
    public GameObject MainMenu;
    public GameObject LevelFailedMenu;
    public GameObject LevelCompletedMenu;

    // Customise pages
    public GameObject CustomiseMenu;
    public GameObject CustomiseLocationMenu;
    public GameObject CustomisePlayerMenu;
    public GameObject CustomiseBallMenu;

    // Other pages
    public GameObject CreditsPage;
    public GameObject OptionsPage;

    // Level cleared effect
    public GameObject LevelCompletedEffect;
    /// <summary>
    /// Its screen position is converted to a world point in LevelCompletedSequence, so reward coins
    /// appear where this effect is drawn.
    /// </summary>
    public RectTransform LevelCompletedEffectRectTransform;
    public Text MainMenuLevelNumberText;
    public Text PlayingLevelNumberText;
    public Text CoinCountText;
    public HeartbeatAnimationEffect CoinCountTextHeartbeatAnimationEffect;
    /// <summary>
    /// Read only while the customise menu is open, to decide whether SimpleLocationTipText is
    /// shown.
    /// </summary>
    public FramesPerSecondCounter FramesPerSecondCounter;
    public GameObject SimpleLocationTipText;
    /// <summary>
    /// Where ReadyGameplay puts the ball at the start of each attempt. This differs from
    /// initBallPosition, the pose captured in Awake and restored by ShowMainMenu.
    /// </summary>
    public Vector3 BallPlayStartPosition;

    // Location customisation
    public Text CustomiseLocationMenuNameText;
    public Button CustomiseLocationMenuBuyButton;
    public Text CustomiseLocationMenuCostCoinCountText;
    public Button CustomiseLocationMenuBackButton;

    // Player customisation
    public Text CustomisePlayerMenuNameText;
    public Button CustomisePlayerMenuBuyButton;
    public Text CustomisePlayerMenuCostCoinCountText;
    public Button CustomisePlayerMenuBackButton;

    // Ball customisation
    public Text CustomiseBallMenuNameText;
    public Button CustomiseBallMenuBuyButton;
    public Text CustomiseBallMenuCostCoinCountText;
    public Button CustomiseBallMenuBackButton;

    // Player body parts
    public Renderer FaceRenderer;
    public Renderer HeadRenderer;
    public Renderer NoseRenderer;
    /// <summary>
    /// LoadPlayer applies one texture to every renderer in each of these arrays, and each
    /// renderer's materials[0] is the one changed.
    /// </summary>
    public Renderer[] HandRenderers;
    public Renderer CollarRenderer;
    public Renderer ShirtRenderer;
    public Renderer PantsRenderer;
    public Renderer[] BootBaseRenderers;
    public Renderer[] BootBodyRenderers;
    public Renderer[] BootHeelRenderers;
    public Renderer[] BootLaceRenderers;
    public Renderer[] BootMouthEdgeRenderers;
    public Renderer[] BootTongueRenderers;
    /// <summary>
    /// Parents for the hair and beard models: LoadPlayer destroys their children and instantiates
    /// the selected prefab under them, or leaves them empty when the item's prefab name is empty.
    /// </summary>
    public GameObject Hair;
    public GameObject Beard;

    /// <summary>
    /// Shown by OnLevelFailed only when a continue is allowed, and hidden again when
    /// ContinueCountDownSequence reaches zero.
    /// </summary>
    public GameObject ContinueButton;
    public Text ContinueCountDownText;

    // Social login tip texts
    public GameObject LoggingInSocialTipText;
    public GameObject EnableGameCenterTipText;
    public GameObject LoginGooglePlayGamesTipText;

    // Audio
    public AudioSource OneShotAudioSource;
    /// <summary>
    /// Each clip below is paired with a volume scale in the range 0 to 1, passed as the second
    /// argument of PlayOneShot.
    /// </summary>
    public AudioClip CoinGainAudioClip;
    [Range(0.0f, 1.0f)]
    public float CoinGainAudioClipVolumeScale;
    public AudioClip CoinHitAudioClip;
    [Range(0.0f, 1.0f)]
    public float CoinHitAudioClipVolumeScale;
    public AudioClip CoinSpendAudioClip;
    [Range(0.0f, 1.0f)]
    public float CoinSpendAudioClipVolumeScale;
    public AudioClip LevelClearedAudioClip;
    [Range(0.0f, 1.0f)]
    public float LevelClearedAudioClipVolumeScale;
    public AudioClip ButtonClickAudioClip;
    [Range(0.0f, 1.0f)]
    public float ButtonClickAudioClipVolumeScale;
    public AudioClip TrickLandedAudioClip;
    [Range(0.0f, 1.0f)]
    public float TrickLandedAudioClipVolumeScale;
    public AudioClip RequirementFulfilledAudioClip;
    [Range(0.0f, 1.0f)]
    public float RequirementFulfilledAudioClipVolumeScale;
    /// <summary>
    /// Loops while any boot's stamina is below StaminaWarningAudioTriggerStaminaThreshold. Its
    /// volume rises toward StaminaWarningAudioSourceMaxVolume as the lowest stamina approaches
    /// zero.
    /// </summary>
    public AudioSource StaminaWarningAudioSource;
    [Range(0.0f, 1.0f)]
    public float StaminaWarningAudioTriggerStaminaThreshold;
    [Range(0.0f, 1.0f)]
    public float StaminaWarningAudioSourceMaxVolume;
    /// <summary>
    /// Background music is at BgmAudioSourceMaxVolume on the main menu root and after a level is
    /// completed, and at BgmAudioSourceSoftVolume while a page covers the main menu. It fades to a
    /// pause in every other state.
    /// </summary>
    public AudioSource BgmAudioSource;
    [Range(0.0f, 1.0f)]
    public float BgmAudioSourceMaxVolume;
    [Range(0.0f, 1.0f)]
    public float BgmAudioSourceSoftVolume;

    // Options
    public Toggle MusicToggle;
    public Toggle SoundEffectsToggle;
    public Toggle AmbientSoundsToggle;

    // Coins
    public float CoinSpawnInterval;
    /// <summary>
    /// Floating coins get an x inside CoinSpawnRangeWidth but outside the central
    /// CoinNoSpawnRangeWidth, and a y between CoinSpawnRangeBottom and CoinSpawnRangeTop; see
    /// CreateFloatingCoin.
    /// </summary>
    public float CoinSpawnRangeWidth;
    public float CoinNoSpawnRangeWidth;
    public float CoinSpawnRangeBottom;
    public float CoinSpawnRangeTop;
    /// <summary>
    /// Full width of the allowed area: the attempt fails once the ball's |x| exceeds half of it.
    /// </summary>
    public float BallHorizontalBoundaryWidth;
    /// <summary>
    /// Each trick reward spawns this many coins, one every 0.0625 s, from the ball's position.
    /// </summary>
    public int AroundTheWorldCoinsReward;
    /// <summary>
    /// A recorded ball-control height must be at least this to earn HighControlCoinsReward.
    /// </summary>
    public float HighControlCoinsRewardRequiredHeight;
    public int HighControlCoinsReward;
    public int SoftCushionCoinsReward;

    /// <summary>
    /// Captured from the rigidbody in Awake, after the location is loaded, and restored by
    /// ShowMainMenu.
    /// </summary>
    private Vector3 initBallPosition;
    private Quaternion initBallRotation;
    /// <summary>
    /// Changed by ReadyGameplay (Ready), OnBootControllerActivated (Playing), OnLevelFailed,
    /// OnLevelCompleted and ShowMainMenu. Most gameplay callbacks return early unless it is
    /// Playing.
    /// </summary>
    private GameplayState gameplayState;
    /// <summary>
    /// Rebuilt from the saved level in Awake, OnLevelCompleted and OnResetLevelButtonClicked. It
    /// supplies RequiredKickCount and RequiredStallDuration.
    /// </summary>
    private Level currentLevel;
    /// <summary>
    /// The number shown in CoinCountText, kept apart from the saved count. After a level clear the
    /// saved count already holds the whole reward, while this value climbs by one per reward coin
    /// collected. Purchases and the coin reset copy the saved count back into it.
    /// </summary>
    private int displayPlayerCoinCount;

    /// <summary>
    /// True while the matching change coroutine runs; the left and right buttons do nothing until
    /// it clears.
    /// </summary>
    private bool isChangingLocation;
    private bool isChangingPlayer;
    private bool isChangingBall;

    /// <summary>
    /// The items currently loaded and shown. They can be unowned while the player is browsing,
    /// which is why the customise back buttons are disabled in that case.
    /// </summary>
    private LocationItem currentLocationItem;
    private PlayerItem currentPlayerItem;
    private BallItem currentBallItem;

    /// <summary>
    /// Continues used in the current run. OnLevelFailed offers a continue only while this is 0, and
    /// Play, Try Again and Next Level reset it.
    /// </summary>
    private int continueCount;

    /// <summary>
    /// Refreshed every frame from Monetization.IsReady in Update.
    /// </summary>
    private bool isInterstitialAdReady;
    private bool isRewardedAdReady;
    /// <summary>
    /// Seconds of Playing time counted only at level 3 or above. Interstitials are shown only once
    /// it passes 120, and it returns to 0 whenever an ad is actually shown.
    /// </summary>
    private float gameplayDurationSincePreviousAd;

    /// <summary>
    /// Handles of running coroutines, kept so that each sequence can be stopped before the same
    /// sequence is started again.
    /// </summary>
    private Coroutine startedActivateBallSequenceCoroutine;
    private Coroutine startedContinueCountDownSequenceCoroutine;
    private Coroutine startedLevelCompletedSequenceCoroutine;
    private Coroutine startedCreateFloatingCoinSequenceCoroutine;
    private Coroutine startedChangeLocationSequenceCoroutine;
    private Coroutine startedChangePlayerSequenceCoroutine;
    private Coroutine startedChangeBallSequenceCoroutine;

    /// <summary>
    /// Set while UpdateOptionsPageContents writes the toggles, so the value-changed handlers do not
    /// save the values they were just given.
    /// </summary>
    private bool isUpdatingOptionsPageContents;

    /// <summary>
    /// Set true by ReadyGameplay and false in Awake, on failure and 0.5 s into the level-completed
    /// sequence.
    /// </summary>
    public bool IsBootActive { get; private set; }

    /// <summary>
    /// Reset to 0 only when ReadyGameplay is called with isResetStats true; a continue that ends
    /// its ad keeps the count.
    /// </summary>
    public int KickCount { get; private set; }

    /// <summary>
    /// Seconds the ball has rested on a boot during this attempt. It grows only on levels with a
    /// positive RequiredStallDuration.
    /// </summary>
    public double StallDuration { get; private set; }

    public GameplayState GameplayState
    {
        get { return gameplayState; }
    }

    /// <summary>
    /// The order of entries sets the left/right cycling order in the location menu, and Awake falls
    /// back to index 1. SceneAssetName is both the scene loaded additively and the key used in
    /// UpdateMainCameraBackgroundColor.
    /// </summary>
    private readonly LocationItem[] LocationItems = new LocationItem[]
        {
            new LocationItem
            {
                Id = "Simple",
                DisplayName = "Simple",
                SceneAssetName = "Simple",
                Cost = 0
            },
            new LocationItem
            {
                Id = "Park",
                DisplayName = "Park",
                SceneAssetName = "Park",
                Cost = 0
            },
            new LocationItem
            {
                Id = "CityHall",
                DisplayName = "City Hall",
                SceneAssetName = "CityHall",
                Cost = 1500
            },
            new LocationItem
            {
                Id = "Roadside",
                DisplayName = "Roadside",
                SceneAssetName = "Roadside",
                Cost = 1500
            },
        };

    /// <summary>
    /// Texture names are loaded from Resources under Textures/Player/ and hair and beard prefabs
    /// under Prefabs/Player/. An empty prefab name leaves that part empty. Awake falls back to
    /// index 1, and the first two entries (cost 0) are the ones the owned-player reset grants.
    /// </summary>
    private readonly PlayerItem[] PlayerItems = new PlayerItem[]
        {
            new PlayerItem
            {
                Id = "Mohamed",
                DisplayName = "Mohamed",
                FaceTextureAssetName = "Face001",
                SkinTextureAssetName = "MediumSkin",
                CollarTextureAssetName = "BrightWhite",
                ShirtTextureAssetName = "LiverpoolRed",
                PantsTextureAssetName = "LiverpoolRed",
                BootBaseTextureAssetName = "DarkGray",
                BootBodyTextureAssetName = "Gold",
                BootHeelTextureAssetName = "DarkBrown",
                BootLaceTextureAssetName = "MediumDarkGray",
                BootMouthEdgeTextureAssetName = "DarkGray",
                BootTongueTextureAssetName = "DarkGray",
                HairPrefabAssetName = "Hair001",
                BeardPrefabAssetName = "Beard001",
                Cost = 0,
            },
            new PlayerItem
            {
                Id = "Kevin",
                DisplayName = "Kevin",
                FaceTextureAssetName = "Face002",
                SkinTextureAssetName = "LightSkin",
                CollarTextureAssetName = "ManCityBlue",
                ShirtTextureAssetName = "ManCityBlue",
                PantsTextureAssetName = "BrightWhite",
                BootBaseTextureAssetName = "DarkGray",
                BootBodyTextureAssetName = "MediumDarkGray",
                BootHeelTextureAssetName = "DarkGray",
                BootLaceTextureAssetName = "DarkGray",
                BootMouthEdgeTextureAssetName = "DarkGray",
                BootTongueTextureAssetName = "DarkGray",
                HairPrefabAssetName = "Hair002",
                BeardPrefabAssetName = string.Empty,
                Cost = 0,
            },
            new PlayerItem
            {
                Id = "Paul",
                DisplayName = "Paul",
                FaceTextureAssetName = "Face003",
                SkinTextureAssetName = "DarkSkin",
                CollarTextureAssetName = "DarkGray",
                ShirtTextureAssetName = "ManUtdRed",
                PantsTextureAssetName = "DarkGray",
                BootBaseTextureAssetName = "DarkBlue",
                BootBodyTextureAssetName = "PurpleBlue",
                BootHeelTextureAssetName = "MediumDarkGray",
                BootLaceTextureAssetName = "PurpleBlue",
                BootMouthEdgeTextureAssetName = "DarkGray",
                BootTongueTextureAssetName = "DarkBlue",
                HairPrefabAssetName = "Hair003",
                BeardPrefabAssetName = string.Empty,
                Cost = 4500,
            },
            new PlayerItem
            {
                Id = "Harry",
                DisplayName = "Harry",
                FaceTextureAssetName = "Face004",
                SkinTextureAssetName = "LightSkin",
                CollarTextureAssetName = "TottenhamDarkBlue",
                ShirtTextureAssetName = "BrightWhite",
                PantsTextureAssetName = "TottenhamDarkBlue",
                BootBaseTextureAssetName = "BrightRed",
                BootBodyTextureAssetName = "BrightRed",
                BootHeelTextureAssetName = "DarkGray",
                BootLaceTextureAssetName = "BrightRed",
                BootMouthEdgeTextureAssetName = "DarkGray",
                BootTongueTextureAssetName = "DarkGray",
                HairPrefabAssetName = "Hair004",
                BeardPrefabAssetName = "Beard002",
                Cost = 4500,
            },
            new PlayerItem
            {
                Id = "Gareth",
                DisplayName = "Gareth",
                FaceTextureAssetName = "Face005",
                SkinTextureAssetName = "LightSkin",
                CollarTextureAssetName = "BrightWhite",
                ShirtTextureAssetName = "RealMadridShirt",
                PantsTextureAssetName = "BrightWhite",
                BootBaseTextureAssetName = "DarkerBlue",
                BootBodyTextureAssetName = "GreenBlue",
                BootHeelTextureAssetName = "DarkerBlue",
                BootLaceTextureAssetName = "GreenBlue",
                BootMouthEdgeTextureAssetName = "DarkerBlue",
                BootTongueTextureAssetName = "DarkerBlue",
                HairPrefabAssetName = "Hair005",
                BeardPrefabAssetName = "Beard003",
                Cost = 10000,
            },
            new PlayerItem
            {
                Id = "Junior",
                DisplayName = "Junior",
                FaceTextureAssetName = "Face006",
                SkinTextureAssetName = "MediumSkin",
                CollarTextureAssetName = "PsgDarkBlue",
                ShirtTextureAssetName = "PsgShirt",
                PantsTextureAssetName = "PsgDarkBlue",
                BootBaseTextureAssetName = "MediumGray",
                BootBodyTextureAssetName = "LightOrange",
                BootHeelTextureAssetName = "LightOrange",
                BootLaceTextureAssetName = "LightOrange",
                BootMouthEdgeTextureAssetName = "LightOrange",
                BootTongueTextureAssetName = "LightOrange",
                HairPrefabAssetName = "Hair006",
                BeardPrefabAssetName = "Beard002",
                Cost = 10000,
            },
            new PlayerItem
            {
                Id = "Cristiano",
                DisplayName = "Cristiano",
                FaceTextureAssetName = "Face007",
                SkinTextureAssetName = "MediumDarkSkin",
                CollarTextureAssetName = "BrightWhite",
                ShirtTextureAssetName = "JuventusShirt",
                PantsTextureAssetName = "BrightWhite",
                BootBaseTextureAssetName = "Gold",
                BootBodyTextureAssetName = "MediumGray",
                BootHeelTextureAssetName = "Gold",
                BootLaceTextureAssetName = "Gold",
                BootMouthEdgeTextureAssetName = "Gold",
                BootTongueTextureAssetName = "MediumGray",
                HairPrefabAssetName = "Hair007",
                BeardPrefabAssetName = string.Empty,
                Cost = 25000,
            },
            new PlayerItem
            {
                Id = "Lionel",
                DisplayName = "Lionel",
                FaceTextureAssetName = "Face008",
                SkinTextureAssetName = "LightSkin",
                CollarTextureAssetName = "BarcaYellow",
                ShirtTextureAssetName = "BarcaShirt",
                PantsTextureAssetName = "BarcaBlue",
                BootBaseTextureAssetName = "DarkerBlue",
                BootBodyTextureAssetName = "GreenYellow",
                BootHeelTextureAssetName = "DarkerBlue",
                BootLaceTextureAssetName = "GreenYellow",
                BootMouthEdgeTextureAssetName = "GreenYellow",
                BootTongueTextureAssetName = "DarkerBlue",
                HairPrefabAssetName = "Hair008",
                BeardPrefabAssetName = "Beard003",
                Cost = 25000,
            },
        };

    /// <summary>
    /// Textures are loaded from Resources under Textures/Ball/. Awake falls back to index 0, the
    /// cost-0 entry that the owned-ball reset grants.
    /// </summary>
    private readonly BallItem[] BallItems = new BallItem[]
        {
            new BallItem
            {
                Id = "Classic",
                DisplayName = "Classic",
                HexagonTextureAssetName = "HexagonSimpleWhite",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleBlack",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 0
            },
            new BallItem
            {
                Id = "ClassicRed",
                DisplayName = "Classic Red",
                HexagonTextureAssetName = "HexagonSimpleRed",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleWhite",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 100
            },
            new BallItem
            {
                Id = "ClassicBlack",
                DisplayName = "Classic Black",
                HexagonTextureAssetName = "HexagonSimpleBlack",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleWhite",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 150
            },
            new BallItem
            {
                Id = "Triads",
                DisplayName = "Triads",
                HexagonTextureAssetName = "HexagonTriadBlack",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleWhite",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 500
            },
            new BallItem
            {
                Id = "TriadsBlue",
                DisplayName = "Triads Blue",
                HexagonTextureAssetName = "HexagonTriadBlueRed",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleWhite",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 650
            },
            new BallItem
            {
                Id = "TriadsSnow",
                DisplayName = "Triads Snow",
                HexagonTextureAssetName = "HexagonTriadSnow",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleSnowYellow",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 800
            },
            new BallItem
            {
                Id = "FreestyleBlue",
                DisplayName = "Freestyle Blue",
                HexagonTextureAssetName = "HexagonSimpleBlueSeamYellow",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleBlueSeamYellow",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 1500
            },
            new BallItem
            {
                Id = "FreestyleRed",
                DisplayName = "Freestyle Red",
                HexagonTextureAssetName = "HexagonSimpleRedSeamWhite",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleRedSeamWhite",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 1600
            },
            new BallItem
            {
                Id = "FreestyleOrange",
                DisplayName = "Freestyle Orange",
                HexagonTextureAssetName = "HexagonSimpleOrangeSeamBlack",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonSimpleOrangeSeamBlack",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 1800
            },
            new BallItem
            {
                Id = "Stars",
                DisplayName = "Stars",
                HexagonTextureAssetName = "HexagonStarBlack",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonStarBlack",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 2500
            },
            new BallItem
            {
                Id = "StarsBlue",
                DisplayName = "Stars Blue",
                HexagonTextureAssetName = "HexagonStarBlue",
                HexagonNormalTextureAssetName = "HexagonNormal",
                PentagonTextureAssetName = "PentagonStarBlue",
                PentagonNormalTextureAssetName = "PentagonNormal",
                Cost = 2800
            },
            new BallItem
            {
                Id = "StarsWhiteBlue",
                DisplayName = "Stars White Blue",
                HexagonTextureAssetName = "HexagonStarWhiteBlue",
                HexagonNormalTextureAssetName = "HexagonStarNormal",
                PentagonTextureAssetName = "PentagonStarWhiteBlue",
                PentagonNormalTextureAssetName = "PentagonStarNormal",
                Cost = 3000
            },
        };

    /// <summary>
    /// A struct, so assignments copy its fields. The current item is found again in its table by
    /// comparing Id, not by reference.
    /// </summary>
    private struct LocationItem
    {
        public string Id;
        public string DisplayName;
        public string SceneAssetName;
        public int Cost;
    }

    private struct PlayerItem
    {
        public string Id;
        public string DisplayName;
        public string FaceTextureAssetName;
        public string SkinTextureAssetName;
        public string CollarTextureAssetName;
        public string ShirtTextureAssetName;
        public string PantsTextureAssetName;
        public string BootBaseTextureAssetName;
        public string BootBodyTextureAssetName;
        public string BootHeelTextureAssetName;
        public string BootLaceTextureAssetName;
        public string BootMouthEdgeTextureAssetName;
        public string BootTongueTextureAssetName;
        public string HairPrefabAssetName;
        public string BeardPrefabAssetName;
        public int Cost;
    }

    private struct BallItem
    {
        public string Id;
        public string DisplayName;
        public string HexagonTextureAssetName;
        public string HexagonNormalTextureAssetName;
        public string PentagonTextureAssetName;
        public string PentagonNormalTextureAssetName;
        public int Cost;
    }

    /// <summary>
    /// Unity calls Awake once, before Update, so every selection, the level and the coin display
    /// are set before the first frame.
    /// </summary>
    private void Awake()
    {
        // The singleton must exist before any of its data is read below; registering this instance
        // on it makes this scene manager reachable through GameManager.Instance.
        GameManager.InitializeInstance();
        GameManager.Instance.GameplaySceneManager = this;

        // Load the last selected location, if not found, load "Park".
        var startupLocationData = GameManager.Instance.StartupLocationData;
        var ownedLocationData = GameManager.Instance.OwnedLocationData;
        // The saved location is kept only if its Id is still in LocationItems and also in the
        // owned list. For example, a saved id dropped from the owned list by a reset falls back to
        // LocationItems[1].
        var locationIndex = Array.FindIndex(LocationItems, entry => entry.Id == startupLocationData.StartupLocationItemId);
        var isPlayerOwned = ownedLocationData.OwnedLocationItemIds.Contains(startupLocationData.StartupLocationItemId);
        if (locationIndex >= 0 && isPlayerOwned)
        {
            currentLocationItem = LocationItems[locationIndex];
        }
        else
        {
            currentLocationItem = LocationItems[1];
        }
        // The location scene is loaded before the camera colour is set, because
        // UpdateMainCameraBackgroundColor reads currentLocationItem.
        LoadLocation(currentLocationItem);
        UpdateMainCameraBackgroundColor();

        // Load the last selected player, if not found, load "Kevin".
        var startupPlayerData = GameManager.Instance.StartupPlayerData;
        var ownedPlayerData = GameManager.Instance.OwnedPlayerData;
        var playerIndex = Array.FindIndex(PlayerItems, entry => entry.Id == startupPlayerData.StartupPlayerItemId);
        // The same ownership check as for locations, reusing isPlayerOwned. A missing or unowned
        // id falls back to PlayerItems[1].
        isPlayerOwned = ownedPlayerData.OwnedPlayerItemIds.Contains(startupPlayerData.StartupPlayerItemId);
        if (playerIndex >= 0 && isPlayerOwned)
        {
            currentPlayerItem = PlayerItems[playerIndex];
        }
        else
        {
            currentPlayerItem = PlayerItems[1];
        }
        LoadPlayer(currentPlayerItem);

        // Load the last selected ball, if not found, load "Classic".
        var startupBallData = GameManager.Instance.StartupBallData;
        var ownedBallData = GameManager.Instance.OwnedBallData;
        var ballIndex = Array.FindIndex(BallItems, entry => entry.Id == startupBallData.StartupBallItemId);
        // A missing or unowned ball id falls back to BallItems[0].
        isPlayerOwned = ownedBallData.OwnedBallItemIds.Contains(startupBallData.StartupBallItemId);
        if (ballIndex >= 0 && isPlayerOwned)
        {
            currentBallItem = BallItems[ballIndex];
        }
        else
        {
            currentBallItem = BallItems[0];
        }
        LoadBall(currentBallItem);

        // Initial state
        IsBootActive = false;
        // The ball's pose is captured from the rigidbody before any gameplay moves it, so
        // ShowMainMenu can return it there later.
        initBallPosition = BallRigidBody.position;
        initBallRotation = BallRigidBody.rotation;

        // Load info from PlayerLevelData.
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        currentLevel = Level.Create(playerLevelData.PlayerLevel);
        UpdateMainMenuLevelNumberText();

        // Load info from PlayerCoinCountData.
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;
        // Starts the displayed count equal to the saved count; only the level-clear reward lets
        // the two drift apart for a while.
        displayPlayerCoinCount = playerCoinCountData.PlayerCoinCount;
        UpdateCoinCountText();

        // Places the first floating coin. Later ones come from the timer that OnCoinCollected
        // starts when a floating coin is collected.
        CreateFloatingCoin();
    }

    /// <summary>
    /// Every frame: boundary check, customise tip, ad readiness, ad-time counter, stamina warning
    /// volume and background-music fading, in that order.
    /// </summary>
    private void Update()
    {
        if (gameplayState == GameplayState.Playing)
        {
            // For example, with a width of 6 the attempt fails once |x| > 3. OnLevelFailed
            // switches the state away from Playing, so it is called only once per exit.
            if (Mathf.Abs(BallTransform.position.x) > BallHorizontalBoundaryWidth / 2.0f)
            {
                OnLevelFailed();
            }
        }

        // Check whether to enable the tip text.
        if (CustomiseMenu.activeSelf)
        {
            // Recomputed every frame while the customise menu is open: shown for any location
            // other than "Simple" when the frame rate is under 45.
            SimpleLocationTipText.SetActive(currentLocationItem.SceneAssetName != "Simple"
                                                && FramesPerSecondCounter.FramesPerSecond < 45.0f);
        }

        var gameManager = GameManager.Instance;

        // Readiness is polled rather than reported by a callback; the button handlers and
        // OnLevelFailed read these flags.
        isInterstitialAdReady = Monetization.IsReady(gameManager.UnityAdsInterstitialPlacementId);
        isRewardedAdReady = Monetization.IsReady(gameManager.UnityAdsRewardedPlacementId);

        // Increase the gameplayDurationSincePreviousAd only when level >= 3 to prevents interstitial ads showning before the user know the controls well.
        if (gameplayState == GameplayState.Playing)
        {
            var playerLevelData = GameManager.Instance.PlayerLevelData;
            // Counts only at level 3 and above, so no interstitial can be due during the first two
            // levels.
            if (playerLevelData.PlayerLevel > 2)
            {
                gameplayDurationSincePreviousAd += Time.deltaTime;
            }
        }

        // Play and update the audio of stamina warning.
        var warningAudioTriggered = false;
        // Any one boot below the threshold triggers the warning, but only while Playing with sound
        // effects on, so leaving Playing starts the fade-out below.
        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled && gameplayState == GameplayState.Playing)
        {
            for (var i = 0; i < BootControllers.Length; i++)
            {
                var bootController = BootControllers[i];
                if (bootController.Stamina < StaminaWarningAudioTriggerStaminaThreshold)
                {
                    warningAudioTriggered = true;
                    break;
                }
            }
        }

        if (warningAudioTriggered)
        {
            // Determine the minimum stamina.
            var minStamina = 1.0f;
            for (var i = 0; i < BootControllers.Length; i++)
            {
                var bootController = BootControllers[i];
                if (bootController.Stamina < minStamina)
                {
                    minStamina = bootController.Stamina;
                }
            }

            // Update the volume.
            var volume = Mathf.Lerp(StaminaWarningAudioSourceMaxVolume, 0.0f, minStamina / StaminaWarningAudioTriggerStaminaThreshold);
            StaminaWarningAudioSource.volume = volume;

            if (!StaminaWarningAudioSource.isPlaying)
            {
                StaminaWarningAudioSource.Play();
            }
        }
        else
        {
            if (StaminaWarningAudioSource.isPlaying)
            {
                // Drops by twice the maximum volume per second, so a fade from the maximum takes
                // 0.5 s. The source is stopped once the volume reaches zero, rather than being cut
                // at once.
                StaminaWarningAudioSource.volume -= (2.0f * StaminaWarningAudioSourceMaxVolume * Time.deltaTime);
                if (StaminaWarningAudioSource.volume <= 0.0f)
                {
                    StaminaWarningAudioSource.Stop();
                }
            }
        }

        if (GameManager.Instance.OptionsData.IsMusicEnabled
            && (gameplayState == GameplayState.MainMenu || gameplayState == GameplayState.LevelCompleted))
        {
            if (!BgmAudioSource.isPlaying)
            {
                // Starts from silence so the branch below fades the music in over later frames.
                BgmAudioSource.volume = 0.0f;
                BgmAudioSource.Play();
            }
            else
            {
                var targetVolume = BgmAudioSourceMaxVolume;
                // The state stays MainMenu while the customise, credits or options pages hide the
                // MainMenu object, and the music softens to the lower volume then.
                if (gameplayState == GameplayState.MainMenu && !MainMenu.activeSelf)
                {
                    targetVolume = BgmAudioSourceSoftVolume;
                }

                if (BgmAudioSource.volume < targetVolume)
                {
                    // Moves at twice the maximum per second in either direction and clamps at the
                    // target to prevent overshoot. For example, from 0 to a maximum of 0.8 takes
                    // 0.5 s.
                    BgmAudioSource.volume += (2.0f * BgmAudioSourceMaxVolume * Time.deltaTime);
                    if (BgmAudioSource.volume >= targetVolume)
                    {
                        BgmAudioSource.volume = targetVolume;
                    }
                }
                else if (BgmAudioSource.volume > targetVolume)
                {
                    BgmAudioSource.volume -= (2.0f * BgmAudioSourceMaxVolume * Time.deltaTime);
                    if (BgmAudioSource.volume <= targetVolume)
                    {
                        BgmAudioSource.volume = targetVolume;
                    }
                }
            }
        }
        else
        {
            // Outside the menu and completed states the music fades out at the same rate and is
            // paused, not stopped, once the volume reaches zero.
            if (BgmAudioSource.isPlaying)
            {
                var targetVolume = 0.0f;
                if (BgmAudioSource.volume > targetVolume)
                {
                    BgmAudioSource.volume -= (2.0f * BgmAudioSourceMaxVolume * Time.deltaTime);
                    if (BgmAudioSource.volume <= targetVolume)
                    {
                        BgmAudioSource.Pause();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a run from the main menu: shows the stats, shows a tip only for levels that have one,
    /// and prepares the ball with fresh stats.
    /// </summary>
    public void OnPlayButtonClicked()
    {
        MainMenu.SetActive(false);
        StatsCanvas.SetActive(true);

        UpdatePlayingLevelNumberText();
        PlayingLevelNumberText.gameObject.SetActive(true);

        if (UpdateTipTexts())
        {
            TipsCanvas.SetActive(true);
        }

        continueCount = 0;
        ReadyGameplay(true);

        var playerLevelData = GameManager.Instance.PlayerLevelData;
        AnalyticsEvent.ScreenVisit("Play", new Dictionary<string, object>
            {
                { "Level", playerLevelData.PlayerLevel },
            });

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Only the first activation in the Ready state starts play. Later activations only deactivate
    /// the other boots, which here means every boot except the one passed in.
    /// </summary>
    public void OnBootControllerActivated(BootController activeBootController)
    {
        if (gameplayState == GameplayState.Ready)
        {
            gameplayState = GameplayState.Playing;

            if (startedActivateBallSequenceCoroutine != null)
            {
                StopCoroutine(startedActivateBallSequenceCoroutine);
            }

            // Any earlier activation delay is stopped first so that only one coroutine will switch
            // the ball to physics.
            startedActivateBallSequenceCoroutine = StartCoroutine(ActivateBallSequence());
        }

        // Make all "Waiting" boots inactive.
        foreach (var bootController in BootControllers)
        {
            if (bootController != activeBootController)
            {
                bootController.IsActive = false;
            }
        }
    }

    /// <summary>
    /// Keeps the ball kinematic for 0.25 s after the first boot activation, then hands it to
    /// physics.
    /// </summary>
    private IEnumerator ActivateBallSequence()
    {
        yield return new WaitForSeconds(0.25f);
        BallRigidBody.isKinematic = false;
    }

    /// <summary>
    /// Ignored outside Playing, so kicks during menus or after completion neither count nor
    /// complete a level.
    /// </summary>
    public void OnBallKicked()
    {
        if (gameplayState != GameplayState.Playing)
        {
            return;
        }

        KickCount++;
        UpdateKickCountText();

        // Resetting before beating restarts the pulse even if a previous beat is still animating.
        KickCountTextHeartbeatAnimationEffect.ResetBeat();
        KickCountTextHeartbeatAnimationEffect.Beat();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            // The equality check plays the fulfilled sound once, on the kick that reaches the
            // requirement; later kicks pass the number without replaying it.
            if (KickCount == currentLevel.RequiredKickCount)
            {
                OneShotAudioSource.PlayOneShot(RequirementFulfilledAudioClip, RequirementFulfilledAudioClipVolumeScale);
            }
        }

        if (IsCurrentLevelCompleted())
        {
            OnLevelCompleted();
        }
    }

    /// <summary>
    /// Touching the floor fails the attempt only while Playing; the guard keeps touches during the
    /// Ready delay or after completion from failing.
    /// </summary>
    public void OnBallTouchedFloor()
    {
        if (gameplayState != GameplayState.Playing)
        {
            return;
        }

        OnLevelFailed();
    }

    public void OnBallStalledOnBoot(float duration)
    {
        if (gameplayState != GameplayState.Playing)
        {
            return;
        }

        // On levels without a stall requirement the duration is never added, so StallDuration
        // stays 0 and its text stays hidden.
        if (currentLevel.RequiredStallDuration <= 0.0)
        {
            return;
        }

        StallDuration += duration;
        UpdateStallDurationText();

        StallDurationTextHeartbeatAnimationEffect.Beat();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            // Plays only on the call that crosses the requirement. With 2.0 s required, a total
            // going from 1.9 to 2.1 plays it, and a later call going from 2.1 to 2.3 does not.
            if (StallDuration - duration < currentLevel.RequiredStallDuration
                && StallDuration >= currentLevel.RequiredStallDuration)
            {
                OneShotAudioSource.PlayOneShot(RequirementFulfilledAudioClip, RequirementFulfilledAudioClipVolumeScale);
            }
        }

        if (IsCurrentLevelCompleted())
        {
            OnLevelCompleted();
        }
    }

    /// <summary>
    /// Both requirements must hold. A level with RequiredStallDuration 0 needs only the kicks,
    /// because StallDuration starts at 0.
    /// </summary>
    private bool IsCurrentLevelCompleted()
    {
        if (KickCount >= currentLevel.RequiredKickCount && StallDuration >= currentLevel.RequiredStallDuration)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ends the attempt and shows the failed menu, and decides whether a one-time continue with a
    /// countdown is offered.
    /// </summary>
    private void OnLevelFailed()
    {
        IsBootActive = false;

        LevelFailedMenu.SetActive(true);

        // Show the "Continue" button only when...
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        // A continue needs a rewarded ad ready, level 3 or above, no continue used yet in this
        // run, and at least one kick made in this attempt.
        if (isRewardedAdReady
            && playerLevelData.PlayerLevel > 2 // Level >= 3
            && continueCount < 1 // Only once per game.
            && KickCount > 0) // as long as some tricks has been done.
        {
            ContinueButton.SetActive(true);

            ContinueCountDownText.gameObject.SetActive(true);
            // The text shows 10 at once. The coroutine then shows 10 down to 1, one second each,
            // so the offer lasts about 10 s.
            var initContinueTime = 10;
            ContinueCountDownText.text = initContinueTime.ToString();

            if (startedContinueCountDownSequenceCoroutine != null)
            {
                StopCoroutine(startedContinueCountDownSequenceCoroutine);
            }

            startedContinueCountDownSequenceCoroutine = StartCoroutine(ContinueCountDownSequence(initContinueTime));
        }
        else
        {
            ContinueButton.SetActive(false);
            ContinueCountDownText.gameObject.SetActive(false);
        }

        gameplayState = GameplayState.LevelFailed;
    }

    /// <summary>
    /// Counts down once per second and hides the continue button at zero. The continue, try-again
    /// and main-menu handlers stop it early.
    /// </summary>
    private IEnumerator ContinueCountDownSequence(int secondsLeft)
    {
        while (secondsLeft > 0)
        {
            ContinueCountDownText.text = secondsLeft.ToString();
            yield return new WaitForSeconds(1.0f);
            secondsLeft--;
        }

        ContinueButton.SetActive(false);
        ContinueCountDownText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Grants the coin reward and advances the saved level at once, then plays the coin animation
    /// and shows the completed menu in LevelCompletedSequence.
    /// </summary>
    private void OnLevelCompleted()
    {
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;

        // Get level clear coin(s) rewarded.
        var levelClearCoinsRewarded = Mathf.RoundToInt(Mathf.Pow(playerLevelData.PlayerLevel, 1.3543f) * 5.0f);

        // Update level data.
        playerLevelData.PlayerLevel++;
        playerLevelData.Save();

        // Update coin count data.
        playerCoinCountData.PlayerCoinCount += levelClearCoinsRewarded;
        playerCoinCountData.Save();

        currentLevel = Level.Create(playerLevelData.PlayerLevel);

        gameplayState = GameplayState.LevelCompleted;

        if (startedLevelCompletedSequenceCoroutine != null)
        {
            StopCoroutine(startedLevelCompletedSequenceCoroutine);
        }

        startedLevelCompletedSequenceCoroutine = StartCoroutine(LevelCompletedSequence(levelClearCoinsRewarded));

        // PlayerLevel was already incremented, so PlayerLevel - 1 is the level just completed; the
        // leaderboard score below uses the same value.
        AnalyticsEvent.LevelComplete(playerLevelData.PlayerLevel - 1);

        if (Social.localUser.authenticated)
        {
            var leaderboardId = "YOUR_LEADERBOARD_ID";
            // The report runs only for an authenticated user, and its success result is ignored.
            Social.ReportScore(playerLevelData.PlayerLevel - 1, leaderboardId, isSuccess =>
            {
            });
        }

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(LevelClearedAudioClip, LevelClearedAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Shows the completion effect, collects the reward coins in batches of five, then opens the
    /// completed menu.
    /// </summary>
    private IEnumerator LevelCompletedSequence(int levelClearCoinsRewarded)
    {
        TipsCanvas.SetActive(false);

        LevelCompletedEffect.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        // The boots are turned off only after the first half-second, not at the moment of
        // completion.
        IsBootActive = false;

        for (var i = 0; i < levelClearCoinsRewarded; i++)
        {
            // Coins come in batches of five: i=0 is the first of a batch ((0+1)%5==1) and i=4 the
            // last (5%5==0). For 13 coins the batches are 1–5, 6–10 and 11–13, with a 0.0625 s
            // pause after coins 5 and 10 only.
            var batchSize = 5;
            var isFirstOfBatch = (i + 1) % batchSize == 1;
            var isLastOfBatch = (i + 1) % batchSize == 0;

            var coinPosition = MainCamera.ScreenToWorldPoint(new Vector3(LevelCompletedEffectRectTransform.position.x,
                                                                         LevelCompletedEffectRectTransform.position.y,
                                                                         MainCamera.transform.position.z));
            var coinGameObject = Instantiate(CoinPrefeb,
                                             coinPosition + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0.0f, 0.0f),
                                             Quaternion.Euler(0.0f, UnityEngine.Random.Range(-45.0f, 45.0f), 0.0f));

            var coin = coinGameObject.GetComponent<Coin>();
            coin.GameplaySceneManager = this;
            coin.Camera = MainCamera;
            coin.CoinImageRectTransform = CoinImageRectTransform;
            coin.OneShotAudioSource = OneShotAudioSource;
            coin.CoinHitAudioClip = CoinHitAudioClip;
            coin.CoinHitAudioClipVolumeScale = CoinHitAudioClipVolumeScale;
            // Only the first coin of each batch keeps the full animation time. The others are
            // shortened to 75–100% of it, which spreads their arrivals.
            coin.CollectAnimationDuration *= isFirstOfBatch ? 1.0f : UnityEngine.Random.Range(0.75f, 1.0f);
            // The reward was already added and saved in OnLevelCompleted, so these coins are set
            // not to add or save again and not to start a new floating coin. Only the first of
            // each batch has its sound on.
            coin.IsCollectTriggerIncreasePlayerCoinCount = false;
            coin.IsCollectTriggerSavePlayerCoinCountData = false;
            coin.IsCollectTriggerCreateNewCoin = false;
            coin.IsCollectTriggerPlaySound = isFirstOfBatch;
            coin.Collect();

            if (isLastOfBatch)
            {
                yield return new WaitForSeconds(0.0625f);
            }
        }

        yield return new WaitForSeconds(0.5f);
        LevelCompletedMenu.SetActive(true);
    }

    /// <summary>
    /// Heights below HighControlCoinsRewardRequiredHeight give nothing; at or above it, coins and
    /// the trick sound follow.
    /// </summary>
    public void OnBallControlHeightRecorded(float height)
    {
        if (height >= HighControlCoinsRewardRequiredHeight)
        {
            StartCoroutine(HighControlCoinsRewardSequence());

            if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
            {
                OneShotAudioSource.PlayOneShot(TrickLandedAudioClip, TrickLandedAudioClipVolumeScale);
            }
        }
    }

    /// <summary>
    /// Spawns the coins at the ball one after another, 0.0625 s apart, and collects each at once.
    /// Only the last coin is set to save the count, so five coins mean one save after about 0.31 s.
    /// </summary>
    private IEnumerator HighControlCoinsRewardSequence()
    {
        for (var i = 0; i < HighControlCoinsReward; i++)
        {
            var coinGameObject = Instantiate(CoinPrefeb, BallTransform.position, Quaternion.Euler(0.0f, UnityEngine.Random.Range(-45.0f, 45.0f), 0.0f));
            var coin = coinGameObject.GetComponent<Coin>();
            coin.GameplaySceneManager = this;
            coin.Camera = MainCamera;
            coin.CoinImageRectTransform = CoinImageRectTransform;
            coin.OneShotAudioSource = OneShotAudioSource;
            coin.CoinHitAudioClip = CoinHitAudioClip;
            coin.CoinHitAudioClipVolumeScale = CoinHitAudioClipVolumeScale;
            coin.IsCollectTriggerIncreasePlayerCoinCount = true;
            coin.IsCollectTriggerSavePlayerCoinCountData = i == HighControlCoinsReward - 1;
            coin.IsCollectTriggerCreateNewCoin = false;
            coin.IsCollectTriggerPlaySound = true;
            coin.Collect();
            yield return new WaitForSeconds(0.0625f);
        }
    }

    /// <summary>
    /// Grants AroundTheWorldCoinsReward coins in the same way as the high-control reward.
    /// </summary>
    public void OnAroundTheWorldRecorded()
    {
        StartCoroutine(AroundTheWorldCoinsRewardSequence());
        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(TrickLandedAudioClip, TrickLandedAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Only the last coin is set to save; with a reward of 0 the loop never runs and nothing is
    /// spawned.
    /// </summary>
    private IEnumerator AroundTheWorldCoinsRewardSequence()
    {
        for (var i = 0; i < AroundTheWorldCoinsReward; i++)
        {
            var coinGameObject = Instantiate(CoinPrefeb, BallTransform.position, Quaternion.Euler(0.0f, UnityEngine.Random.Range(-45.0f, 45.0f), 0.0f));
            var coin = coinGameObject.GetComponent<Coin>();
            coin.GameplaySceneManager = this;
            coin.Camera = MainCamera;
            coin.CoinImageRectTransform = CoinImageRectTransform;
            coin.OneShotAudioSource = OneShotAudioSource;
            coin.CoinHitAudioClip = CoinHitAudioClip;
            coin.CoinHitAudioClipVolumeScale = CoinHitAudioClipVolumeScale;
            coin.IsCollectTriggerIncreasePlayerCoinCount = true;
            coin.IsCollectTriggerSavePlayerCoinCountData = i == AroundTheWorldCoinsReward - 1;
            coin.IsCollectTriggerCreateNewCoin = false;
            coin.IsCollectTriggerPlaySound = true;
            coin.Collect();
            yield return new WaitForSeconds(0.0625f);
        }
    }

    /// <summary>
    /// Grants SoftCushionCoinsReward coins, with the same spacing and single save as the other
    /// trick rewards.
    /// </summary>
    public void OnSoftCushionRecorded()
    {
        StartCoroutine(SoftCushionRewardSequence());
        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(TrickLandedAudioClip, TrickLandedAudioClipVolumeScale);
        }
    }

    private IEnumerator SoftCushionRewardSequence()
    {
        for (var i = 0; i < SoftCushionCoinsReward; i++)
        {
            var coinGameObject = Instantiate(CoinPrefeb, BallTransform.position, Quaternion.Euler(0.0f, UnityEngine.Random.Range(-45.0f, 45.0f), 0.0f));
            var coin = coinGameObject.GetComponent<Coin>();
            coin.GameplaySceneManager = this;
            coin.Camera = MainCamera;
            coin.CoinImageRectTransform = CoinImageRectTransform;
            coin.OneShotAudioSource = OneShotAudioSource;
            coin.CoinHitAudioClip = CoinHitAudioClip;
            coin.CoinHitAudioClipVolumeScale = CoinHitAudioClipVolumeScale;
            coin.IsCollectTriggerIncreasePlayerCoinCount = true;
            coin.IsCollectTriggerSavePlayerCoinCountData = i == SoftCushionCoinsReward - 1;
            coin.IsCollectTriggerCreateNewCoin = false;
            coin.IsCollectTriggerPlaySound = true;
            coin.Collect();
            yield return new WaitForSeconds(0.0625f);
        }
    }

    /// <summary>
    /// Unlike the reward coins, this coin is left floating in the scene; it is not collected here.
    /// </summary>
    private void CreateFloatingCoin()
    {
        // x is ±(noSpawn/2 + rand(0, (spawn − noSpawn)/2)), so |x| lies between noSpawn/2 and
        // spawn/2. With widths 4 and 1, |x| is in [0.5, 2] on a random side, leaving the centre
        // clear.
        var coinGameObject = Instantiate(CoinPrefeb,
                                         new Vector3((CoinNoSpawnRangeWidth * 0.5f + UnityEngine.Random.Range(0.0f, (CoinSpawnRangeWidth - CoinNoSpawnRangeWidth) * 0.5f)) * (UnityEngine.Random.value > 0.5f ? 1 : -1),
                                                     UnityEngine.Random.Range(CoinSpawnRangeBottom, CoinSpawnRangeTop),
                                                     0.0f),
                                         Quaternion.identity);

        var coin = coinGameObject.GetComponent<Coin>();
        coin.GameplaySceneManager = this;
        coin.Camera = MainCamera;
        coin.CoinImageRectTransform = CoinImageRectTransform;
        coin.OneShotAudioSource = OneShotAudioSource;
        coin.CoinHitAudioClip = CoinHitAudioClip;
        coin.CoinHitAudioClipVolumeScale = CoinHitAudioClipVolumeScale;
        coin.IsCollectTriggerIncreasePlayerCoinCount = true;
        coin.IsCollectTriggerSavePlayerCoinCountData = true;
        // Set so that collecting this coin restarts the spawn timer through OnCoinCollected,
        // keeping one floating coin cycle going.
        coin.IsCollectTriggerCreateNewCoin = true;
        coin.IsCollectTriggerPlaySound = true;
    }

    /// <summary>
    /// Waits one CoinSpawnInterval and then places the next floating coin.
    /// </summary>
    private IEnumerator CreateFloatingCoinSequence()
    {
        yield return new WaitForSeconds(CoinSpawnInterval);
        CreateFloatingCoin();
    }

    /// <summary>
    /// Applies one coin: the flags decide whether the saved count changes, is written and starts
    /// the next floating-coin timer, and whether the gain sound plays.
    /// </summary>
    public void OnCoinCollected(bool isIncreasePlayerCoinCount, bool isSavePlayerCoinCountData, bool isCreateNewFloatingCoin, bool isPlaySound)
    {
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;

        if (isIncreasePlayerCoinCount)
        {
            playerCoinCountData.PlayerCoinCount += 1;
        }

        if (isSavePlayerCoinCountData)
        {
            playerCoinCountData.Save();
        }

        // The displayed count always rises by one, even when the saved count does not. This is how
        // the level-clear animation catches up with a reward that was already saved.
        displayPlayerCoinCount += 1;
        UpdateCoinCountText();
        CoinCountTextHeartbeatAnimationEffect.Beat();

        if (isCreateNewFloatingCoin)
        {
            // Resume spawn coin after the spawn interval.
            if (startedCreateFloatingCoinSequenceCoroutine != null)
            {
                // A pending timer is stopped first, so at most one spawn wait runs at a time.
                StopCoroutine(startedCreateFloatingCoinSequenceCoroutine);
            }

            startedCreateFloatingCoinSequenceCoroutine = StartCoroutine(CreateFloatingCoinSequence());
        }

        if (isPlaySound && GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(CoinGainAudioClip, CoinGainAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Uses the single continue of this run, through a rewarded ad when one is ready or straight
    /// away otherwise, keeping the kick and stall totals.
    /// </summary>
    public void OnContinueButtonClicked()
    {
        if (startedContinueCountDownSequenceCoroutine != null)
        {
            StopCoroutine(startedContinueCountDownSequenceCoroutine);
            startedContinueCountDownSequenceCoroutine = null;
        }

        LevelFailedMenu.SetActive(false);
        // The counter rises before any ad is shown, so a failure after this continue cannot offer
        // another one.
        continueCount++;

        if (isRewardedAdReady)
        {
            ShowRewardedAd();
            AnalyticsEvent.AdStart(true);
        }
        else
        {
            // With no ad ready, the attempt resumes at once and keeps its stats.
            ReadyGameplay(false);
        }

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Starts a new attempt at the same level with fresh stats, first showing an interstitial if
    /// one is ready and more than 120 s of counted play have passed.
    /// </summary>
    public void OnTryAgainButtonClicked()
    {
        if (startedContinueCountDownSequenceCoroutine != null)
        {
            StopCoroutine(startedContinueCountDownSequenceCoroutine);
            startedContinueCountDownSequenceCoroutine = null;
        }

        LevelFailedMenu.SetActive(false);

        continueCount = 0;

        if (isInterstitialAdReady && gameplayDurationSincePreviousAd > 120.0f)
        {
            // In the ad branch, ReadyGameplay is deferred to TryAgainInterstitialAdFinished, so
            // the ball stays put until the ad ends.
            ShowTryAgainInterstitialAd();
            AnalyticsEvent.AdStart(false);
        }
        else
        {
            ReadyGameplay(true);
        }

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Moves on to the level that OnLevelCompleted already saved, with the same interstitial rule
    /// as Try Again.
    /// </summary>
    public void OnNextLevelButtonClicked()
    {
        LevelCompletedMenu.SetActive(false);
        LevelCompletedEffect.SetActive(false);

        UpdatePlayingLevelNumberText();

        if (UpdateTipTexts())
        {
            TipsCanvas.SetActive(true);
        }

        continueCount = 0;

        if (isInterstitialAdReady && gameplayDurationSincePreviousAd > 120.0f)
        {
            ShowTryAgainInterstitialAd();
            AnalyticsEvent.AdStart(false);
        }
        else
        {
            ReadyGameplay(true);
        }

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Puts the ball, boots and state back to Ready. isResetStats false keeps KickCount and
    /// StallDuration for a continue.
    /// </summary>
    private void ReadyGameplay(bool isResetStats)
    {
        Ball.ResetRecordings();

        // Both the rigidbody and the transform are set, so the ball is moved at once. It stays
        // kinematic until the first boot activation plus the 0.25 s delay.
        BallRigidBody.position = BallPlayStartPosition;
        BallRigidBody.velocity = Vector3.zero;
        BallRigidBody.angularVelocity = Vector3.zero;
        BallRigidBody.isKinematic = true;
        BallTransform.position = BallPlayStartPosition;

        // Reset boots.
        foreach (var bootController in BootControllers)
        {
            bootController.ResetStamina();
        }

        IsBootActive = true;

        // Reset stats.
        if (isResetStats)
        {
            KickCount = 0;
            // The texts are refreshed right after the reset so they show 0 against currentLevel's
            // requirements.
            UpdateKickCountText();

            StallDuration = 0.0;
            UpdateStallDurationText();
        }

        gameplayState = GameplayState.Ready;
    }

    /// <summary>
    /// Leaves any end or play state for the main menu, first showing an interstitial under the same
    /// 120-second rule.
    /// </summary>
    public void OnMainMenuButtonClicked()
    {
        if (startedContinueCountDownSequenceCoroutine != null)
        {
            StopCoroutine(startedContinueCountDownSequenceCoroutine);
            startedContinueCountDownSequenceCoroutine = null;
        }

        LevelFailedMenu.SetActive(false);
        LevelCompletedMenu.SetActive(false);
        StatsCanvas.SetActive(false);
        LevelCompletedEffect.SetActive(false);

        if (isInterstitialAdReady && gameplayDurationSincePreviousAd > 120.0f)
        {
            ShowMainMenuInterstitialAd();
            AnalyticsEvent.AdStart(false);
        }
        else
        {
            ShowMainMenu();
        }

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Restores the ball to the startup pose captured in Awake and sets the state to MainMenu,
    /// which brings the background music back in Update.
    /// </summary>
    private void ShowMainMenu()
    {
        MainMenu.SetActive(true);

        Ball.ResetRecordings();

        BallRigidBody.position = initBallPosition;
        BallRigidBody.rotation = initBallRotation;
        BallRigidBody.velocity = Vector3.zero;
        BallRigidBody.angularVelocity = Vector3.zero;
        BallRigidBody.isKinematic = true;
        BallTransform.position = initBallPosition;
        BallTransform.rotation = initBallRotation;

        UpdateMainMenuLevelNumberText();
        MainMenuLevelNumberText.gameObject.SetActive(true);

        PlayingLevelNumberText.gameObject.SetActive(false);

        TipsCanvas.SetActive(false);

        gameplayState = GameplayState.MainMenu;
    }

    private void UpdateMainMenuLevelNumberText()
    {
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        MainMenuLevelNumberText.text = string.Format("Level {0}", playerLevelData.PlayerLevel);
    }

    private void UpdatePlayingLevelNumberText()
    {
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        PlayingLevelNumberText.text = string.Format("Level {0}", playerLevelData.PlayerLevel);
    }

    private void UpdateKickCountText()
    {
        // Shows progress as "kicks / required", for example "7 / 10", and switches colour once the
        // requirement is met.
        KickCountText.text = string.Format("{0} / {1}", KickCount.ToString(), currentLevel.RequiredKickCount);

        if (KickCount >= currentLevel.RequiredKickCount)
        {
            KickCountText.color = RequirementFulfilledColor;
        }
        else
        {
            KickCountText.color = RequirementNotFulfilledColor;
        }
    }

    private void UpdateStallDurationText()
    {
        // The value is floored to hundredths before being formatted, so 1.999 s shows as "1.99s"
        // rather than "2.00s" while a 2.00 s requirement is still unmet.
        StallDurationText.text = string.Format("{0} / {1}", (Math.Floor(StallDuration * 100) / 100).ToString("F2") + "s", currentLevel.RequiredStallDuration.ToString("F2") + "s");

        if (StallDuration >= currentLevel.RequiredStallDuration)
        {
            StallDurationText.color = RequirementFulfilledColor;
        }
        else
        {
            StallDurationText.color = RequirementNotFulfilledColor;
        }

        // The stall title and value are hidden on levels whose requirement is not positive.
        var isEnabled = currentLevel.RequiredStallDuration > 0.0;
        StallDurationTitleText.gameObject.SetActive(isEnabled);
        StallDurationText.gameObject.SetActive(isEnabled);
    }

    private void UpdateCoinCountText()
    {
        CoinCountText.text = displayPlayerCoinCount.ToString();
    }

    /// <summary>
    /// Hides every tip and then shows the one for this level, if any. It returns true only for
    /// levels 1, 2, 11, 21, 31 and 41, and callers show TipsCanvas only then.
    /// </summary>
    private bool UpdateTipTexts()
    {
        foreach (var tipText in TipTexts)
        {
            tipText.SetActive(false);
        }

        var isTipChanged = false;
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        switch (playerLevelData.PlayerLevel)
        {
            case 1:
                TipTexts[0].SetActive(true);
                isTipChanged = true;
                break;
            case 2:
                TipTexts[1].SetActive(true);
                isTipChanged = true;
                break;
            case 11:
                TipTexts[2].SetActive(true);
                isTipChanged = true;
                break;
            case 21:
                TipTexts[3].SetActive(true);
                isTipChanged = true;
                break;
            case 31:
                TipTexts[4].SetActive(true);
                isTipChanged = true;
                break;
            case 41:
                TipTexts[5].SetActive(true);
                isTipChanged = true;
                break;
        }
        return isTipChanged;
    }

    // Customise
    public void OnCustomiseButtonClicked()
    {
        // Opens the customise page. The state stays MainMenu, so the music softens while MainMenu
        // is hidden.
        MainMenu.SetActive(false);
        CustomiseMenu.SetActive(true);

        AnalyticsEvent.ScreenVisit("Customise");

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCustomiseMenuLocationButtonClicked()
    {
        CustomiseMenu.SetActive(false);
        CustomiseLocationMenu.SetActive(true);

        // The menu is filled from currentLocationItem, which is the location already loaded.
        UpdateCustomiseLocationMenuContents();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCustomiseMenuPlayerButtonClicked()
    {
        CustomiseMenu.SetActive(false);
        CustomisePlayerMenu.SetActive(true);

        UpdateCustomisePlayerMenuContents();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCustomiseMenuBallButtonClicked()
    {
        CustomiseMenu.SetActive(false);
        CustomiseBallMenu.SetActive(true);

        UpdateCustomiseBallMenuContents();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Returns to the main menu root, which brings the music back to full volume in Update.
    /// </summary>
    public void OnCustomiseMenuBackButtonClicked()
    {
        CustomiseMenu.SetActive(false);
        MainMenu.SetActive(true);

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Location customise
    public void OnCustomiseLocationMenuLeftButtonClicked()
    {
        // Ignored while a change is running. Otherwise steps one entry back with wrap-around: from
        // index 0 it goes to the last index, 3 with the four locations listed.
        if (isChangingLocation)
        {
            return;
        }

        // Find next location item.
        var locationIndex = Array.FindIndex(LocationItems, entry => entry.Id == currentLocationItem.Id);
        locationIndex -= 1;
        if (locationIndex < 0)
        {
            locationIndex = LocationItems.Length - 1;
        }
        var targetLocationItem = LocationItems[locationIndex];

        // Start location change sequence.
        if (startedChangeLocationSequenceCoroutine != null)
        {
            StopCoroutine(startedChangeLocationSequenceCoroutine);
        }
        startedChangeLocationSequenceCoroutine = StartCoroutine(ChangeLocationSequence(targetLocationItem));

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCustomiseLocationMenuRightButtonClicked()
    {
        if (isChangingLocation)
        {
            return;
        }

        // Find next location item.
        var locationIndex = Array.FindIndex(LocationItems, entry => entry.Id == currentLocationItem.Id);
        // Steps forward with wrap-around: from the last index it goes back to 0.
        locationIndex += 1;
        if (locationIndex >= LocationItems.Length)
        {
            locationIndex = 0;
        }
        var targetLocationItem = LocationItems[locationIndex];

        // Start location change sequence.
        if (startedChangeLocationSequenceCoroutine != null)
        {
            StopCoroutine(startedChangeLocationSequenceCoroutine);
        }
        startedChangeLocationSequenceCoroutine = StartCoroutine(ChangeLocationSequence(targetLocationItem));

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Switches the location scene while the change flag blocks further left and right presses. The
    /// new scene is added before the old one is unloaded, then unused assets are released.
    /// </summary>
    private IEnumerator ChangeLocationSequence(LocationItem targetLocationItem)
    {
        isChangingLocation = true;

        // Load the target location on first.
        LoadLocation(targetLocationItem);

        // Unload current location.
        var unloadSceneAsyncOperation = SceneManager.UnloadSceneAsync(currentLocationItem.SceneAssetName);
        // Unloads by the old item's scene name, so currentLocationItem must still refer to the old
        // location until this finishes.
        yield return new WaitUntil(() => unloadSceneAsyncOperation.isDone);

        // Update current location item.
        currentLocationItem = targetLocationItem;

        // The current item is updated only after the unload, then the camera colour and menu
        // follow it.
        UpdateMainCameraBackgroundColor();

        UpdateCustomiseLocationMenuContents();

        // Unload resources of last scene.
        var unloadUnusedAssetsAsyncOperation = Resources.UnloadUnusedAssets();
        yield return new WaitUntil(() => unloadUnusedAssetsAsyncOperation.isDone);

        isChangingLocation = false;
    }

    /// <summary>
    /// Loads additively, so the gameplay scene stays loaded and the location scene is added beside
    /// it.
    /// </summary>
    private void LoadLocation(LocationItem targetLocationItem)
    {
        // Load the target location.
        SceneManager.LoadScene(targetLocationItem.SceneAssetName, LoadSceneMode.Additive);
    }

    private void UpdateMainCameraBackgroundColor()
    {
        // Park, CityHall and Roadside share one colour; a scene name not listed leaves the camera
        // colour unchanged.
        switch (currentLocationItem.SceneAssetName)
        {
            case "Simple":
                MainCamera.backgroundColor = new Color(0.8549019f, 0.8549019f, 0.8549019f);
                break;
            case "Park":
                MainCamera.backgroundColor = new Color(0.4705882f, 0.7803922f, 1.0f);
                break;
            case "CityHall":
                MainCamera.backgroundColor = new Color(0.4705882f, 0.7803922f, 1.0f);
                break;
            case "Roadside":
                MainCamera.backgroundColor = new Color(0.4705882f, 0.7803922f, 1.0f);
                break;
        }
    }

    /// <summary>
    /// Buys the location on show when the saved coins cover its cost, and does nothing otherwise.
    /// The id is added to the owned list only if absent, so a repeat purchase adds no duplicate
    /// entry.
    /// </summary>
    public void OnCustomiseLocationMenuBuyButtonClicked()
    {
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;

        if (playerCoinCountData.PlayerCoinCount >= currentLocationItem.Cost)
        {
            playerCoinCountData.PlayerCoinCount -= currentLocationItem.Cost;
            playerCoinCountData.Save();

            // The displayed count is copied from the saved count, so any lag from a level-clear
            // animation ends here.
            displayPlayerCoinCount = playerCoinCountData.PlayerCoinCount;
            UpdateCoinCountText();
            CoinCountTextHeartbeatAnimationEffect.ResetBeat();
            CoinCountTextHeartbeatAnimationEffect.Beat();

            var ownedLocationData = GameManager.Instance.OwnedLocationData;
            if (!ownedLocationData.OwnedLocationItemIds.Contains(currentLocationItem.Id))
            {
                ownedLocationData.OwnedLocationItemIds.Add(currentLocationItem.Id);
                ownedLocationData.Save();
            }

            // The refresh hides the buy button and enables the back button now that the location
            // is owned.
            UpdateCustomiseLocationMenuContents();

            var playerLevelData = GameManager.Instance.PlayerLevelData;
            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Customise", 1.0f, currentLocationItem.Id, playerCoinCountData.PlayerCoinCount, "Location", playerLevelData.PlayerLevel.ToString(), null, null);

            if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
            {
                OneShotAudioSource.PlayOneShot(CoinSpendAudioClip, CoinSpendAudioClipVolumeScale);
            }
        }
    }

    private void UpdateCustomiseLocationMenuContents()
    {
        CustomiseLocationMenuNameText.text = currentLocationItem.DisplayName;

        var ownedLocationData = GameManager.Instance.OwnedLocationData;
        // An unowned location gets a buy button, enabled only if affordable, and the back button
        // is disabled. The player must therefore step to an owned location before leaving, so the
        // startup id saved on back is an owned one.
        if (!ownedLocationData.OwnedLocationItemIds.Contains(currentLocationItem.Id))
        {
            var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;
            CustomiseLocationMenuBuyButton.interactable = playerCoinCountData.PlayerCoinCount >= currentLocationItem.Cost;
            CustomiseLocationMenuBuyButton.gameObject.SetActive(true);
            CustomiseLocationMenuCostCoinCountText.text = currentLocationItem.Cost.ToString();

            CustomiseLocationMenuBackButton.interactable = false;
        }
        else
        {
            CustomiseLocationMenuBuyButton.gameObject.SetActive(false);

            CustomiseLocationMenuBackButton.interactable = true;
        }
    }

    /// <summary>
    /// Saves the location now shown as the startup location, which Awake restores next time.
    /// </summary>
    public void OnCustomiseLocationMenuBackButtonClicked()
    {
        CustomiseLocationMenu.SetActive(false);
        CustomiseMenu.SetActive(true);

        var startupLocationData = GameManager.Instance.StartupLocationData;
        startupLocationData.StartupLocationItemId = currentLocationItem.Id;
        startupLocationData.Save();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Player customise
    public void OnCustomisePlayerMenuLeftButtonClicked()
    {
        if (isChangingPlayer)
        {
            return;
        }

        // Find next player item.
        var playerIndex = Array.FindIndex(PlayerItems, entry => entry.Id == currentPlayerItem.Id);
        // The same stepping and wrap-around as the location menu, over PlayerItems.
        playerIndex -= 1;
        if (playerIndex < 0)
        {
            playerIndex = PlayerItems.Length - 1;
        }
        var targetPlayerItem = PlayerItems[playerIndex];

        // Start player change sequence.
        if (startedChangePlayerSequenceCoroutine != null)
        {
            StopCoroutine(startedChangePlayerSequenceCoroutine);
        }
        startedChangePlayerSequenceCoroutine = StartCoroutine(ChangePlayerSequence(targetPlayerItem));

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCustomisePlayerMenuRightButtonClicked()
    {
        if (isChangingPlayer)
        {
            return;
        }

        // Find next player item.
        var playerIndex = Array.FindIndex(PlayerItems, entry => entry.Id == currentPlayerItem.Id);
        playerIndex += 1;
        if (playerIndex >= PlayerItems.Length)
        {
            playerIndex = 0;
        }
        var targetPlayerItem = PlayerItems[playerIndex];

        // Start player change sequence.
        if (startedChangePlayerSequenceCoroutine != null)
        {
            StopCoroutine(startedChangePlayerSequenceCoroutine);
        }
        startedChangePlayerSequenceCoroutine = StartCoroutine(ChangePlayerSequence(targetPlayerItem));

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Swaps the player's look without loading a scene: the textures and prefabs change at once,
    /// then unused assets are released while further changes are blocked.
    /// </summary>
    private IEnumerator ChangePlayerSequence(PlayerItem targetPlayerItem)
    {
        isChangingPlayer = true;

        // Load the target player.
        LoadPlayer(targetPlayerItem);

        // Update current player item.
        currentPlayerItem = targetPlayerItem;

        UpdateCustomisePlayerMenuContents();

        // Unload unused resources.
        var unloadUnusedAssetsAsyncOperation = Resources.UnloadUnusedAssets();
        yield return new WaitUntil(() => unloadUnusedAssetsAsyncOperation.isDone);

        isChangingPlayer = false;
    }

    /// <summary>
    /// Loads each texture by name from Resources and sets it on materials[0] of the matching
    /// renderers. The skin texture is shared by the head, nose and hands.
    /// </summary>
    private void LoadPlayer(PlayerItem targetPlayerItem)
    {
        // Change the Face texture.
        var faceTexture = Resources.Load("Textures/Player/" + targetPlayerItem.FaceTextureAssetName) as Texture2D;
        // Renderer.materials gives this renderer its own material instances, so the change does
        // not touch a shared material asset.
        FaceRenderer.materials[0].mainTexture = faceTexture;

        // Change the Skin texture for head, nose and hands.
        var skinTexture = Resources.Load("Textures/Player/" + targetPlayerItem.SkinTextureAssetName) as Texture2D;
        HeadRenderer.materials[0].mainTexture = skinTexture;
        NoseRenderer.materials[0].mainTexture = skinTexture;
        foreach (var handRenderer in HandRenderers)
        {
            handRenderer.materials[0].mainTexture = skinTexture;
        }

        // Change the Collar texture.
        var collarTexture = Resources.Load("Textures/Player/" + targetPlayerItem.CollarTextureAssetName) as Texture2D;
        CollarRenderer.materials[0].mainTexture = collarTexture;

        // Change the Shirt texture for color and sleeves.
        var shirtTexture = Resources.Load("Textures/Player/" + targetPlayerItem.ShirtTextureAssetName) as Texture2D;
        ShirtRenderer.materials[0].mainTexture = shirtTexture;

        // Change the Pants texture.
        var pantsTexture = Resources.Load("Textures/Player/" + targetPlayerItem.PantsTextureAssetName) as Texture2D;
        PantsRenderer.materials[0].mainTexture = pantsTexture;

        // Change the shoes texture.
        var bootBaseTexture = Resources.Load("Textures/Player/" + targetPlayerItem.BootBaseTextureAssetName) as Texture2D;
        foreach (var bootBaseRenderer in BootBaseRenderers)
        {
            bootBaseRenderer.materials[0].mainTexture = bootBaseTexture;
        }

        var bootBodyTexture = Resources.Load("Textures/Player/" + targetPlayerItem.BootBodyTextureAssetName) as Texture2D;
        foreach (var bootBodyRenderer in BootBodyRenderers)
        {
            bootBodyRenderer.materials[0].mainTexture = bootBodyTexture;
        }

        var bootHeelTexture = Resources.Load("Textures/Player/" + targetPlayerItem.BootHeelTextureAssetName) as Texture2D;
        foreach (var bootHeelRenderer in BootHeelRenderers)
        {
            bootHeelRenderer.materials[0].mainTexture = bootHeelTexture;
        }

        var bootLaceTexture = Resources.Load("Textures/Player/" + targetPlayerItem.BootLaceTextureAssetName) as Texture2D;
        foreach (var bootLaceRenderer in BootLaceRenderers)
        {
            bootLaceRenderer.materials[0].mainTexture = bootLaceTexture;
        }

        var bootMouthEdgeTexture = Resources.Load("Textures/Player/" + targetPlayerItem.BootMouthEdgeTextureAssetName) as Texture2D;
        foreach (var bootMouthEdgeRenderer in BootMouthEdgeRenderers)
        {
            bootMouthEdgeRenderer.materials[0].mainTexture = bootMouthEdgeTexture;
        }

        var bootTongueTexture = Resources.Load("Textures/Player/" + targetPlayerItem.BootTongueTextureAssetName) as Texture2D;
        foreach (var bootTongueRenderer in BootTongueRenderers)
        {
            bootTongueRenderer.materials[0].mainTexture = bootTongueTexture;
        }

        // Destroy takes effect at the end of the frame, so for that frame the old children still
        // exist beside the newly instantiated hair.
        foreach (Transform child in Hair.transform)
        {
            Destroy(child.gameObject);
        }

        if (!string.IsNullOrEmpty(targetPlayerItem.HairPrefabAssetName))
        {
            var hairPrefab = Resources.Load("Prefabs/Player/" + targetPlayerItem.HairPrefabAssetName) as GameObject;
            Instantiate(hairPrefab, Hair.transform);
        }

        foreach (Transform child in Beard.transform)
        {
            Destroy(child.gameObject);
        }

        if (!string.IsNullOrEmpty(targetPlayerItem.BeardPrefabAssetName))
        {
            var beardPrefab = Resources.Load("Prefabs/Player/" + targetPlayerItem.BeardPrefabAssetName) as GameObject;
            Instantiate(beardPrefab, Beard.transform);
        }
    }

    public void OnCustomisePlayerMenuBuyButtonClicked()
    {
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;

        // The same purchase flow as for locations, checked against currentPlayerItem.Cost and
        // recorded in the owned player list.
        if (playerCoinCountData.PlayerCoinCount >= currentPlayerItem.Cost)
        {
            playerCoinCountData.PlayerCoinCount -= currentPlayerItem.Cost;
            playerCoinCountData.Save();

            displayPlayerCoinCount = playerCoinCountData.PlayerCoinCount;
            UpdateCoinCountText();
            CoinCountTextHeartbeatAnimationEffect.ResetBeat();
            CoinCountTextHeartbeatAnimationEffect.Beat();

            var ownedPlayerData = GameManager.Instance.OwnedPlayerData;
            if (!ownedPlayerData.OwnedPlayerItemIds.Contains(currentPlayerItem.Id))
            {
                ownedPlayerData.OwnedPlayerItemIds.Add(currentPlayerItem.Id);
                ownedPlayerData.Save();
            }

            UpdateCustomisePlayerMenuContents();

            var playerLevelData = GameManager.Instance.PlayerLevelData;
            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Customise", 1.0f, currentPlayerItem.Id, playerCoinCountData.PlayerCoinCount, "Player", playerLevelData.PlayerLevel.ToString(), null, null);

            if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
            {
                OneShotAudioSource.PlayOneShot(CoinSpendAudioClip, CoinSpendAudioClipVolumeScale);
            }
        }
    }

    private void UpdateCustomisePlayerMenuContents()
    {
        CustomisePlayerMenuNameText.text = currentPlayerItem.DisplayName;

        var ownedPlayerData = GameManager.Instance.OwnedPlayerData;
        // As for locations, the back button is disabled while an unowned player is shown.
        if (!ownedPlayerData.OwnedPlayerItemIds.Contains(currentPlayerItem.Id))
        {
            var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;
            CustomisePlayerMenuBuyButton.interactable = playerCoinCountData.PlayerCoinCount >= currentPlayerItem.Cost;
            CustomisePlayerMenuBuyButton.gameObject.SetActive(true);
            CustomisePlayerMenuCostCoinCountText.text = currentPlayerItem.Cost.ToString();

            CustomisePlayerMenuBackButton.interactable = false;
        }
        else
        {
            CustomisePlayerMenuBuyButton.gameObject.SetActive(false);

            CustomisePlayerMenuBackButton.interactable = true;
        }
    }

    /// <summary>
    /// Saves the player now shown as the startup player, which Awake restores next time.
    /// </summary>
    public void OnCustomisePlayerMenuBackButtonClicked()
    {
        CustomisePlayerMenu.SetActive(false);
        CustomiseMenu.SetActive(true);

        var startupPlayerData = GameManager.Instance.StartupPlayerData;
        startupPlayerData.StartupPlayerItemId = currentPlayerItem.Id;
        startupPlayerData.Save();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }


    // Ball customise
    public void OnCustomiseBallMenuLeftButtonClicked()
    {
        if (isChangingBall)
        {
            return;
        }

        // Find next ball item.
        var ballIndex = Array.FindIndex(BallItems, entry => entry.Id == currentBallItem.Id);
        // The same stepping and wrap-around over BallItems.
        ballIndex -= 1;
        if (ballIndex < 0)
        {
            ballIndex = BallItems.Length - 1;
        }
        var targetBallItem = BallItems[ballIndex];

        // Start ball change sequence.
        if (startedChangeBallSequenceCoroutine != null)
        {
            StopCoroutine(startedChangeBallSequenceCoroutine);
        }
        startedChangeBallSequenceCoroutine = StartCoroutine(ChangeBallSequence(targetBallItem));

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCustomiseBallMenuRightButtonClicked()
    {
        if (isChangingBall)
        {
            return;
        }

        // Find next ball item.
        var ballIndex = Array.FindIndex(BallItems, entry => entry.Id == currentBallItem.Id);
        ballIndex += 1;
        if (ballIndex >= BallItems.Length)
        {
            ballIndex = 0;
        }
        var targetBallItem = BallItems[ballIndex];

        // Start ball change sequence.
        if (startedChangeBallSequenceCoroutine != null)
        {
            StopCoroutine(startedChangeBallSequenceCoroutine);
        }
        startedChangeBallSequenceCoroutine = StartCoroutine(ChangeBallSequence(targetBallItem));

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Swaps the ball textures at once, updates the menu and releases unused assets before allowing
    /// the next change.
    /// </summary>
    private IEnumerator ChangeBallSequence(BallItem targetBallItem)
    {
        isChangingBall = true;

        // Load the target ball.
        LoadBall(targetBallItem);

        // Update current ball item.
        currentBallItem = targetBallItem;

        UpdateCustomiseBallMenuContents();

        // Unload unused resources.
        var unloadUnusedAssetsAsyncOperation = Resources.UnloadUnusedAssets();
        yield return new WaitUntil(() => unloadUnusedAssetsAsyncOperation.isDone);

        isChangingBall = false;
    }

    private void LoadBall(BallItem targetBallItem)
    {
        // Change the textures
        var hexagonTexture = Resources.Load("Textures/Ball/" + targetBallItem.HexagonTextureAssetName) as Texture2D;
        BallRenderer.materials[0].mainTexture = hexagonTexture;
        var hexagonNormalTexture = Resources.Load("Textures/Ball/" + targetBallItem.HexagonNormalTextureAssetName) as Texture2D;
        // "_BumpMap" is the normal-map slot of Unity's standard shaders. materials[0] gets the
        // hexagon maps and materials[1] the pentagon maps.
        BallRenderer.materials[0].SetTexture("_BumpMap", hexagonNormalTexture);
        var pentagonTexture = Resources.Load("Textures/Ball/" + targetBallItem.PentagonTextureAssetName) as Texture2D;
        BallRenderer.materials[1].mainTexture = pentagonTexture;
        var pentagonNormalTexture = Resources.Load("Textures/Ball/" + targetBallItem.PentagonNormalTextureAssetName) as Texture2D;
        BallRenderer.materials[1].SetTexture("_BumpMap", pentagonNormalTexture);
    }

    public void OnCustomiseBallMenuBuyButtonClicked()
    {
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;

        // The same purchase flow as for locations, checked against currentBallItem.Cost and
        // recorded in the owned ball list.
        if (playerCoinCountData.PlayerCoinCount >= currentBallItem.Cost)
        {
            playerCoinCountData.PlayerCoinCount -= currentBallItem.Cost;
            playerCoinCountData.Save();

            displayPlayerCoinCount = playerCoinCountData.PlayerCoinCount;
            UpdateCoinCountText();
            CoinCountTextHeartbeatAnimationEffect.ResetBeat();
            CoinCountTextHeartbeatAnimationEffect.Beat();

            var ownedBallData = GameManager.Instance.OwnedBallData;
            if (!ownedBallData.OwnedBallItemIds.Contains(currentBallItem.Id))
            {
                ownedBallData.OwnedBallItemIds.Add(currentBallItem.Id);
                ownedBallData.Save();
            }

            UpdateCustomiseBallMenuContents();

            var playerLevelData = GameManager.Instance.PlayerLevelData;
            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Customise", 1.0f, currentBallItem.Id, playerCoinCountData.PlayerCoinCount, "Ball", playerLevelData.PlayerLevel.ToString(), null, null);

            if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
            {
                OneShotAudioSource.PlayOneShot(CoinSpendAudioClip, CoinSpendAudioClipVolumeScale);
            }
        }
    }

    private void UpdateCustomiseBallMenuContents()
    {
        CustomiseBallMenuNameText.text = currentBallItem.DisplayName;

        var ownedBallData = GameManager.Instance.OwnedBallData;
        // As for locations, the back button is disabled while an unowned ball is shown.
        if (!ownedBallData.OwnedBallItemIds.Contains(currentBallItem.Id))
        {
            var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;
            CustomiseBallMenuBuyButton.interactable = playerCoinCountData.PlayerCoinCount >= currentBallItem.Cost;
            CustomiseBallMenuBuyButton.gameObject.SetActive(true);
            CustomiseBallMenuCostCoinCountText.text = currentBallItem.Cost.ToString();

            CustomiseBallMenuBackButton.interactable = false;
        }
        else
        {
            CustomiseBallMenuBuyButton.gameObject.SetActive(false);

            CustomiseBallMenuBackButton.interactable = true;
        }
    }

    /// <summary>
    /// Saves the ball now shown as the startup ball, which Awake restores next time.
    /// </summary>
    public void OnCustomiseBallMenuBackButtonClicked()
    {
        CustomiseBallMenu.SetActive(false);
        CustomiseMenu.SetActive(true);

        var startupBallData = GameManager.Instance.StartupBallData;
        startupBallData.StartupBallItemId = currentBallItem.Id;
        startupBallData.Save();

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Leaderboard
    public void OnLeaderboardButtonClicked()
    {
        // Reports the number of completed levels (PlayerLevel - 1) before opening the leaderboard.
        // A signed-out user is signed in first, with a logging-in tip shown in the meantime.
        var leaderboardId = "YOUR_LEADERBOARD_ID";
        var socialTipText = LoginGooglePlayGamesTipText;
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        if (Social.localUser.authenticated)
        {
            LoggingInSocialTipText.SetActive(false);
            socialTipText.SetActive(false);
            // The leaderboard opens in the report callback whatever the report's result, so it
            // opens after the score has been sent.
            Social.ReportScore(playerLevelData.PlayerLevel - 1, leaderboardId, isReportScoreSuccess =>
            {
                Social.ShowLeaderboardUI();
                AnalyticsEvent.ScreenVisit("Leaderboard");
            });
        }
        else
        {
            LoggingInSocialTipText.SetActive(true);
            socialTipText.SetActive(false);
            // If sign-in fails, the logging-in tip is replaced by the login tip and the
            // leaderboard is not shown.
            Social.localUser.Authenticate(isAuthenticateSuccess =>
            {
                LoggingInSocialTipText.SetActive(false);
                if (isAuthenticateSuccess)
                {
                    Social.ReportScore(playerLevelData.PlayerLevel - 1, leaderboardId, isReportScoreSuccess =>
                    {
                        Social.ShowLeaderboardUI();
                        AnalyticsEvent.ScreenVisit("Leaderboard");
                    });
                }
                else
                {
                    socialTipText.SetActive(true);
                }
            });
        }

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Privacy policy
    public void OnPrivacyPolicyButtonClicked()
    {
        Application.OpenURL("https://privacy.example/privacy-policy");
        // No tap sound for these texts.
    }

    // Rate this game
    public void OnRateThisGameButtonClicked()
    {
        Application.OpenURL("market://details?id=com.CalleTec.TheRealJuggle");
        AnalyticsEvent.ScreenVisit("RateThisGame");

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Credits
    public void OnCreditsButtonClicked()
    {
        // Hides the main menu root, so the music softens while the credits page is open.
        MainMenu.SetActive(false);
        CreditsPage.SetActive(true);
        AnalyticsEvent.ScreenVisit("Credits");

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    public void OnCreditsPageMusicByLinkButtonClicked()
    {
        Application.OpenURL("https://composer.example/");
        AnalyticsEvent.ScreenVisit("Credits_MusicByLink");
        // No tap sound for these texts.
    }

    public void OnCreditsPageGameProducedByLinkButtonClicked()
    {
        Application.OpenURL("https://producer.example/");
        AnalyticsEvent.ScreenVisit("Credits_GameProducedByLink");
        // No tap sound for these texts.    
    }

    public void OnCreditsPageBackButtonClicked()
    {
        CreditsPage.SetActive(false);
        MainMenu.SetActive(true);

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Options
    public void OnOptionsButtonClicked()
    {
        MainMenu.SetActive(false);
        OptionsPage.SetActive(true);

        UpdateOptionsPageContents();

        AnalyticsEvent.ScreenVisit("Options");

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    /// <summary>
    /// Setting Toggle.isOn fires the toggles' value-changed events. The flag makes the handlers
    /// below return, so filling the page does not write the options back.
    /// </summary>
    private void UpdateOptionsPageContents()
    {
        isUpdatingOptionsPageContents = true;

        var optionsData = GameManager.Instance.OptionsData;
        MusicToggle.isOn = optionsData.IsMusicEnabled;
        SoundEffectsToggle.isOn = optionsData.IsSoundEffectsEnabled;
        AmbientSoundsToggle.isOn = optionsData.IsAmbientSoundsEnabled;

        isUpdatingOptionsPageContents = false;
    }

    public void OnOptionsPageMusicToggleValueChanged()
    {
        if (isUpdatingOptionsPageContents)
        {
            return;
        }

        var optionsData = GameManager.Instance.OptionsData;
        // Update reads IsMusicEnabled every frame, so the music fades in or out without any
        // further call.
        optionsData.IsMusicEnabled = MusicToggle.isOn;
        optionsData.Save();
    }

    public void OnOptionsPageSoundEffectsToggleValueChanged()
    {
        if (isUpdatingOptionsPageContents)
        {
            return;
        }

        var optionsData = GameManager.Instance.OptionsData;
        // Sound-effect calls check this flag each time they play, so the change applies to the
        // next sound.
        optionsData.IsSoundEffectsEnabled = SoundEffectsToggle.isOn;
        optionsData.Save();
    }

    public void OnOptionsPageAmbientSoundsToggleValueChanged()
    {        
        if (isUpdatingOptionsPageContents)
        {
            return;
        }

        var optionsData = GameManager.Instance.OptionsData;
        optionsData.IsAmbientSoundsEnabled = AmbientSoundsToggle.isOn;
        optionsData.Save();

        // Ambience is handled by the location scene's manager, so it is told to refresh only if
        // one is registered.
        if (GameManager.Instance.LocationSceneManager != null)
        {
            GameManager.Instance.LocationSceneManager.UpdateAmbienceAudioSource();
        }
    }

    public void OnOptionsPageBackButtonClicked()
    {
        OptionsPage.SetActive(false);
        MainMenu.SetActive(true);

        if (GameManager.Instance.OptionsData.IsSoundEffectsEnabled)
        {
            OneShotAudioSource.PlayOneShot(ButtonClickAudioClip, ButtonClickAudioClipVolumeScale);
        }
    }

    // Reset
    public void OnResetLevelButtonClicked()
    {
        // Writes a fixed level and rebuilds currentLevel, so the next attempt uses that level's
        // requirements.
        var playerLevelData = GameManager.Instance.PlayerLevelData;
        playerLevelData.PlayerLevel = 12;
        playerLevelData.Save();

        currentLevel = Level.Create(playerLevelData.PlayerLevel);
        UpdateMainMenuLevelNumberText();
    }

    public void OnResetCoinsButtonClicked()
    {
        var playerCoinCountData = GameManager.Instance.PlayerCoinCountData;
        // The displayed count is copied as well, so the coin text matches the new saved value.
        playerCoinCountData.PlayerCoinCount = 10000;
        playerCoinCountData.Save();

        displayPlayerCoinCount = playerCoinCountData.PlayerCoinCount;
        UpdateCoinCountText();
    }

    public void OnResetOwnedLocationButtonClicked()
    {
        var ownedLocationData = GameManager.Instance.OwnedLocationData;
        // The owned list is replaced by the cost-0 locations. A saved startup location outside
        // this list falls back to LocationItems[1] on the next Awake.
        ownedLocationData.OwnedLocationItemIds = new List<string>()
        {
            "Simple",
            "Park",
        };
        ownedLocationData.Save();
    }

    public void OnResetOwnedPlayerButtonClicked()
    {
        var ownedPlayerData = GameManager.Instance.OwnedPlayerData;
        // The owned list is replaced by the two cost-0 players, and Awake's ownership check falls
        // back for any other saved startup player.
        ownedPlayerData.OwnedPlayerItemIds = new List<string>()
        {
            "Mohamed",
            "Kevin",
        };
        ownedPlayerData.Save();
    }

    public void OnResetOwnedBallButtonClicked()
    {
        var ownedBallData = GameManager.Instance.OwnedBallData;
        // Only the cost-0 ball stays owned, so a different saved startup ball falls back to
        // BallItems[0] on the next Awake.
        ownedBallData.OwnedBallItemIds = new List<string>()
        {
            "Classic",
        };
        ownedBallData.Save();
    }

    // Ad
    private void ShowTryAgainInterstitialAd()
    {
        // Readiness is checked again and the placement content must cast to
        // ShowAdPlacementContent. The ad-time counter resets only when an ad is actually shown.
        if (isInterstitialAdReady)
        {
            var showAdPlacementContent = Monetization.GetPlacementContent(GameManager.Instance.UnityAdsInterstitialPlacementId) as ShowAdPlacementContent;

            if (showAdPlacementContent != null)
            {
                showAdPlacementContent.Show(TryAgainInterstitialAdFinished);
                gameplayDurationSincePreviousAd = 0.0f;
            }
        }
    }

    /// <summary>
    /// Whatever the ShowResult, the next attempt starts with fresh stats once the ad ends.
    /// </summary>
    private void TryAgainInterstitialAdFinished(ShowResult showResult)
    {
        ReadyGameplay(true);
    }

    private void ShowMainMenuInterstitialAd()
    {
        if (isInterstitialAdReady)
        {
            var showAdPlacementContent = Monetization.GetPlacementContent(GameManager.Instance.UnityAdsInterstitialPlacementId) as ShowAdPlacementContent;

            if (showAdPlacementContent != null)
            {
                showAdPlacementContent.Show(MainMenuInterstitialAdFinished);
                gameplayDurationSincePreviousAd = 0.0f;
            }
        }
    }

    /// <summary>
    /// Returns to the main menu once the interstitial ends, whatever its result.
    /// </summary>
    private void MainMenuInterstitialAdFinished(ShowResult showResult)
    {
        ShowMainMenu();
    }

    /// <summary>
    /// Shows the rewarded placement; RewardedAdFinished decides later whether the continue keeps
    /// the stats.
    /// </summary>
    private void ShowRewardedAd()
    {
        if (isRewardedAdReady)
        {
            var showAdPlacementContent = Monetization.GetPlacementContent(GameManager.Instance.UnityAdsRewardedPlacementId) as ShowAdPlacementContent;

            if (showAdPlacementContent != null)
            {
                showAdPlacementContent.Show(RewardedAdFinished);
                gameplayDurationSincePreviousAd = 0.0f;
            }
        }
    }


    /// <summary>
    /// Only a finished ad keeps the kick and stall totals. A skipped or failed ad still resumes
    /// play, but with the stats reset.
    /// </summary>
    private void RewardedAdFinished(ShowResult showResult)
    {
        if (showResult == ShowResult.Finished)
        {
            ReadyGameplay(false);
        }
        else
        {
            ReadyGameplay(true);
        }
    }
}
