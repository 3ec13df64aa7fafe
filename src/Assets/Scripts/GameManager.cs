/*
 * Keeps one GameManager that survives scene loads, holds the data objects shared across scenes,
 * and starts Unity Ads and Google Play Games at startup. Callers reach it through Instance, which
 * builds it from a Resources prefab the first time it is read. The prefab's Awake stores itself as
 * the instance, creates the nine data objects and initializes both services. So by the time
 * Instance returns, every data property is set.
 */
using UnityEngine;
using UnityEngine.Monetization;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameManager : MonoBehaviour
{
    private static GameManager instance;

    public GameplaySceneManager GameplaySceneManager;
    public LocationSceneManager LocationSceneManager;

    public bool UnityAdsTestMode;

    public string UnityAdsGameId = "YOUR_UNITY_ADS_GAME_ID";
    public string UnityAdsInterstitialPlacementId = "Interstitial";
    public string UnityAdsRewardedPlacementId = "Rewarded";

    /// <summary>
    /// Instantiating the prefab runs its Awake at once, which already assigns instance; the
    /// GetComponent line then sets it from the same object. The prefab must exist at
    /// Resources/Prefabs/GameManager and carry a GameManager component, or the load or the lookup
    /// fails.
    /// </summary>
    public static void InitializeInstance()
    {
        if (instance == null)
        {
            var gameManagerPrefab = Resources.Load("Prefabs/GameManager") as GameObject;
            var gameObject = GameObject.Instantiate(gameManagerPrefab);
            gameObject.name = "GameManager";
            instance = gameObject.GetComponent<GameManager>();
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Every read goes through InitializeInstance, so the first access from any scene creates the
    /// manager.
    /// </summary>
    public static GameManager Instance {
        get {
            InitializeInstance();
            return instance;
        }
    }

    // Data
    public PlayerLevelData PlayerLevelData { get; private set; }
    public PlayerCoinCountData PlayerCoinCountData { get; private set; }
    public StartupLocationSceneData StartupLocationData { get; private set; }
    public OwnedLocationData OwnedLocationData { get; private set; }
    public StartupPlayerSceneData StartupPlayerData { get; private set; }
    public OwnedPlayerData OwnedPlayerData { get; private set; }
    public StartupBallData StartupBallData { get; private set; }
    public OwnedBallData OwnedBallData { get; private set; }
    public OptionsData OptionsData { get; private set; }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);

        // Keeps the screen from dimming and asks for 60 frames per second; BodyController scales
        // its easing against a 1/60 s frame.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        
        this.PlayerLevelData = new PlayerLevelData();
        this.PlayerCoinCountData = new PlayerCoinCountData();
        this.StartupLocationData = new StartupLocationSceneData();
        this.OwnedLocationData = new OwnedLocationData();
        this.StartupPlayerData = new StartupPlayerSceneData();
        this.OwnedPlayerData = new OwnedPlayerData();
        this.StartupBallData = new StartupBallData();
        this.OwnedBallData = new OwnedBallData();
        this.OptionsData = new OptionsData();
        
        Monetization.Initialize(UnityAdsGameId, UnityAdsTestMode);
        
        var config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }
}
