/*
 * Builds, as plain objects, what Unity would have loaded for the Gameplay scene. It registers the
 * GameManager prefab and the location scenes with Engine, then wires a root with canvas, camera,
 * floor, ball, two boots, body and UI into GameplaySceneManager. Fields that Build does not set by
 * hand are filled by reflection from their types. Buttons and toggles are bound to the manager's
 * handlers by name, and menus get their parts as children. Load resets Engine first and wakes the
 * root only once everything is wired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Unity's part at load: the Gameplay scene, the prefabs and the location scenes that the scripts expect, built and woken.
public class GameplayScene
{
    /// <summary>
    /// Each name is registered as a scene factory in Load.
    /// </summary>
    private static readonly string[] LocationSceneNames = { "Simple", "Park", "CityHall", "Roadside" };

    /// <summary>
    /// The GameObject fields left active after Build; every other GameObject field is hidden.
    /// </summary>
    private static readonly string[] ShownAtStart = { "MainMenu", "Hair", "Beard", "CoinPrefeb" };

    public GameplaySceneManager Manager;
    public Rigidbody BallRigidbody;
    public Collider BallCollider;
    /// <summary>
    /// Boots[0] is the left boot and Boots[1] the right; Commands relies on that order.
    /// </summary>
    public BootController[] Boots;
    public GameObject Floor;
    public BodyController Body;
    public BallIndicator BallIndicator;

    // The buttons, by the GameplaySceneManager handler that each calls.
    public readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();

    public static GameplayScene Load()
    {
        // Clears Engine so a second Load starts from nothing.
        Engine.Reset();
        // Asset paths resolve under an Assets folder next to the running program.
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");

        var gameManagerPrefab = new GameObject("GameManager");
        gameManagerPrefab.AddComponent<GameManager>().UnityAdsTestMode = true;
        Engine.RegisterAsset("Prefabs/GameManager", gameManagerPrefab);

        foreach (var name in LocationSceneNames)
        {
            // Each factory builds a fresh location object whenever its scene is loaded. The
            // foreach variable is new on each pass, so every factory keeps its own name.
            Engine.RegisterScene(name, () =>
            {
                var location = new GameObject(name);
                // The ambience source sits on the location object itself; Print Ambience reads it
                // from there.
                location.AddComponent<LocationSceneManager>().AmbienceAudioSource = location.AddComponent<AudioSource>();
                return location;
            });
        }

        var scene = new GameplayScene();
        var root = scene.Build();
        // Woken only after Build has set every field; Ball, for one, sizes its arrays from
        // BootTransforms in Awake.
        Engine.Wake(root);
        return scene;
    }

    private GameObject Build()
    {
        var root = new GameObject("Gameplay");
        // The canvas gets its RectTransform at creation and is sized to the screen.
        var canvas = Make("Canvas", root, typeof(RectTransform));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        // The manager sits on the root and is also kept in Manager for Commands and for Call.
        var manager = Manager = root.AddComponent<GameplaySceneManager>();

        var camera = Make("MainCamera", root).AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1.6f, -10);
        camera.orthographicSize = 2.4f;
        manager.MainCamera = camera;

        Floor = Make("Floor", root);
        // Ball compares against this tag to report a floor touch.
        Floor.tag = "Floor";
        // 10 wide and 0.1 high, centred 0.05 below zero, so its top is at y 0.
        Floor.AddComponent<Collider>().size = new Vector3(10, 0.1f, 2);
        Floor.transform.position = new Vector3(0, -0.05f, 0);

        // A thin, wide collider that each boot receives as its drag plane.
        var dragPlane = Make("DragPlane", root).AddComponent<Collider>();
        dragPlane.size = new Vector3(20, 20, 0.01f);

        var ball = Make("Ball", root);
        ball.tag = "Ball";
        ball.transform.position = new Vector3(-0.3f, 0.45f, 0);
        manager.BallTransform = ball.transform;
        manager.BallRigidBody = BallRigidbody = ball.AddComponent<Rigidbody>();
        BallRigidbody.isKinematic = true;
        BallCollider = ball.AddComponent<Collider>();
        // A 0.22 cube; half of it, 0.11, is the height the floor command rests the ball at.
        BallCollider.size = new Vector3(0.22f, 0.22f, 0.22f);
        manager.BallRenderer = ball.AddComponent<Renderer>();
        manager.BallRenderer.materials = new[] { new Material(), new Material() };
        manager.BallPlayStartPosition = new Vector3(0, 2.5f, 0);

        // Left boot at x -0.3 first, right boot at x 0.3 second.
        Boots = new[] { MakeBoot("LeftBoot", -0.3f, root, canvas, camera, dragPlane), MakeBoot("RightBoot", 0.3f, root, canvas, camera, dragPlane) };
        manager.BootControllers = Boots;

        manager.Ball = ball.AddComponent<Ball>();
        manager.Ball.GameplaySceneManager = manager;
        manager.Ball.Rigidbody = BallRigidbody;
        // Set before Wake, because Ball.Awake sizes its angle arrays from this.
        manager.Ball.BootTransforms = Boots.Select(b => b.transform).ToArray();
        // Soft cushion requires a contact at relative speed 5 or more, then 0.5 s of stalling.
        manager.Ball.SoftCushionRequiredSpeed = 5;
        manager.Ball.SoftCushionRequiredStallDuration = 0.5f;

        var body = Make("Body", root);
        body.transform.position = new Vector3(0, 1, 0.3f);
        Body = body.AddComponent<BodyController>();
        Body.GameplaySceneManager = manager;
        Body.Body = body;
        Body.BallTransform = ball.transform;
        Body.RotationYMultiplier = 30;
        Body.MinRotationY = -45;
        Body.MaxRotationY = 45;
        Body.RotationSnapSpeedPercentage = 0.2f;

        var indicator = Make("BallIndicator", canvas, typeof(RectTransform));
        BallIndicator = indicator.AddComponent<BallIndicator>();
        BallIndicator.GameplaySceneManager = manager;
        BallIndicator.Image = indicator.AddComponent<Image>();
        BallIndicator.RectTransform = (RectTransform)indicator.transform;
        BallIndicator.BallTransform = ball.transform;
        BallIndicator.Camera = camera;
        BallIndicator.CanvasRectTransform = (RectTransform)canvas.transform;
        BallIndicator.ScreenBoundaryHeightScale = 1;

        var levelCompletedEffect = Make("LevelCompletedEffect", canvas, typeof(RectTransform));
        levelCompletedEffect.transform.position = new Vector3(540, 1200, 0);
        var fadeIn = levelCompletedEffect.AddComponent<FadeInAnimationEffect>();
        fadeIn.Images = new[] { levelCompletedEffect.AddComponent<Image>() };
        fadeIn.Texts = new Text[0];
        fadeIn.FadeInDuration = 0.5f;
        fadeIn.IsAlphaFadeIn = true;
        fadeIn.IsScaleFadeIn = true;
        fadeIn.FadeInScale = 2;
        manager.LevelCompletedEffect = levelCompletedEffect;
        manager.LevelCompletedEffectRectTransform = (RectTransform)levelCompletedEffect.transform;

        manager.CoinPrefeb = MakeCoinPrefab();

        // Every other object that a field names: UI under the canvas, the player's parts, audio.
        foreach (var field in typeof(GameplaySceneManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(manager) != null)
                continue;
            // A field named XHeartbeatAnimationEffect gets the effect on the Text held by field X.
            // So X must already be filled when this field is reached.
            if (field.FieldType == typeof(HeartbeatAnimationEffect))
            {
                var text = (Text)typeof(GameplaySceneManager).GetField(field.Name.Replace("HeartbeatAnimationEffect", "")).GetValue(manager);
                var heartbeat = text.gameObject.AddComponent<HeartbeatAnimationEffect>();
                heartbeat.BeatScale = 1.3f;
                heartbeat.BeatDuration = 0.25f;
                field.SetValue(manager, heartbeat);
            }
            else
            {
                // Create returns null for types it does not build, which leaves such fields null.
                field.SetValue(manager, Create(field.FieldType, field.Name, canvas));
            }
        }
        manager.CoinImageRectTransform.position = new Vector3(100, 1850, 0);
        // ContinueButton is made as a plain GameObject; the Button added here lets the next loop
        // bind it.
        manager.ContinueButton.AddComponent<Button>();

        foreach (var field in typeof(GameplaySceneManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var value = field.GetValue(manager);
            // Hides every GameObject field not listed in ShownAtStart. Arrays are not GameObjects,
            // which is why TipTexts is hidden separately below.
            if (value is GameObject gameObject && !ShownAtStart.Contains(field.Name))
                gameObject.SetActive(false);
            if (value is Toggle toggle)
                toggle.onValueChanged.AddListener(isOn => Call("OnOptionsPage" + field.Name + "ValueChanged"));
            // A button is found either on a GameObject field or as a Button field itself.
            var button = value is GameObject withButton ? withButton.GetComponent<Button>() : value as Button;
            if (button != null)
            {
                // Keyed by handler name, so ContinueButton is stored as OnContinueButtonClicked,
                // the key that the click command looks up.
                Buttons["On" + field.Name + "Clicked"] = button;
                // The lambda captures this pass's field, so each button calls its own handler.
                button.onClick.AddListener(() => Call("On" + field.Name + "Clicked"));
            }
        }
        // Elements of a GameObject array are hidden one by one.
        foreach (var tipText in manager.TipTexts)
        {
            tipText.SetActive(false);
        }

        // Reparenting under a menu makes its parts inactive in hierarchy whenever the menu is
        // hidden, which the click command and Describe check.
        Group(manager.MainMenu, manager.MainMenuLevelNumberText);
        Group(manager.StatsCanvas, manager.KickCountTitleText, manager.KickCountText, manager.StallDurationTitleText, manager.StallDurationText, manager.PlayingLevelNumberText);
        Group(manager.TipsCanvas, manager.TipTexts);
        Group(manager.LevelFailedMenu, manager.ContinueButton, manager.ContinueCountDownText);
        Group(manager.CustomiseMenu, manager.SimpleLocationTipText);
        Group(manager.CustomiseLocationMenu, manager.CustomiseLocationMenuNameText, manager.CustomiseLocationMenuBuyButton, manager.CustomiseLocationMenuCostCoinCountText, manager.CustomiseLocationMenuBackButton);
        Group(manager.CustomisePlayerMenu, manager.CustomisePlayerMenuNameText, manager.CustomisePlayerMenuBuyButton, manager.CustomisePlayerMenuCostCoinCountText, manager.CustomisePlayerMenuBackButton);
        Group(manager.CustomiseBallMenu, manager.CustomiseBallMenuNameText, manager.CustomiseBallMenuBuyButton, manager.CustomiseBallMenuCostCoinCountText, manager.CustomiseBallMenuBackButton);
        Group(manager.OptionsPage, manager.MusicToggle, manager.SoundEffectsToggle, manager.AmbientSoundsToggle);

        // The counter got its own object in the reflection pass; its Text is made here.
        manager.FramesPerSecondCounter.FramesPerSecondText = (Text)Create(typeof(Text), "FramesPerSecondText", canvas);
        manager.RequirementNotFulfilledColor = new Color(1, 1, 1);
        manager.RequirementFulfilledColor = new Color(0.3f, 1, 0.3f);
        manager.CoinGainAudioClipVolumeScale = 0.5f;
        manager.CoinHitAudioClipVolumeScale = 0.5f;
        manager.CoinSpendAudioClipVolumeScale = 0.8f;
        manager.LevelClearedAudioClipVolumeScale = 1;
        manager.ButtonClickAudioClipVolumeScale = 0.6f;
        manager.TrickLandedAudioClipVolumeScale = 1;
        manager.RequirementFulfilledAudioClipVolumeScale = 1;
        manager.StaminaWarningAudioTriggerStaminaThreshold = 0.3f;
        manager.StaminaWarningAudioSourceMaxVolume = 1;
        manager.BgmAudioSourceMaxVolume = 0.6f;
        manager.BgmAudioSourceSoftVolume = 0.3f;
        manager.CoinSpawnInterval = 5;
        manager.CoinSpawnRangeWidth = 2.4f;
        manager.CoinNoSpawnRangeWidth = 0.6f;
        manager.CoinSpawnRangeBottom = 1.5f;
        manager.CoinSpawnRangeTop = 3;
        manager.BallHorizontalBoundaryWidth = 3;
        manager.AroundTheWorldCoinsReward = 10;
        manager.HighControlCoinsRewardRequiredHeight = 2.5f;
        manager.HighControlCoinsReward = 5;
        manager.SoftCushionCoinsReward = 5;
        return root;
    }

    private void Call(string handler)
    {
        // Looked up by name on every call, so the handler must be a public parameterless method of
        // GameplaySceneManager.
        typeof(GameplaySceneManager).GetMethod(handler).Invoke(Manager, null);
    }

    private BootController MakeBoot(string name, float x, GameObject root, GameObject canvas, Camera camera, Collider dragPlane)
    {
        var boot = Make(name, root);
        // Ball counts a contact with this tag as a kick.
        boot.tag = "Boot";
        boot.transform.position = new Vector3(x, 0.2f, 0);
        var controller = boot.AddComponent<BootController>();
        controller.GameplaySceneManager = Manager;
        controller.Camera = camera;
        controller.ActivateCollider = boot.AddComponent<Collider>();
        controller.ActivateCollider.size = new Vector3(0.5f, 0.5f, 0.5f);
        controller.DragPlaneCollider = dragPlane;
        controller.Rigidbody = boot.AddComponent<Rigidbody>();
        // Gravity does not act on the boot's rigidbody.
        controller.Rigidbody.useGravity = false;
        // Each boot's stamina bar is a separate 200 × 20 image on the canvas, starting green.
        var stamina = Make(name + "Stamina", canvas, typeof(RectTransform));
        controller.StaminaImage = stamina.AddComponent<Image>();
        controller.StaminaImage.color = new Color(0.3f, 1, 0.3f);
        controller.StaminaImageRectTransform = (RectTransform)stamina.transform;
        controller.StaminaImageRectTransform.sizeDelta = new Vector2(200, 20);
        controller.MaxTranslationDistance = 1.2f;
        controller.MaxTranslationSpeed = 20;
        controller.TranslationSnapSpeedPercentage = 0.5f;
        controller.RotationXMultiplier = 30;
        controller.RotationYMultiplier = 20;
        controller.RotationZMultiplier = 20;
        controller.RotationSnapSpeedPercentage = 0.5f;
        controller.StaminaConsumeRate = 0.25f;
        controller.StaminaRecoverRate = 0.5f;
        controller.StaminaWarningColor = new Color(1, 0.8f, 0);
        controller.StaminaDangerColor = new Color(1, 0, 0);
        return controller;
    }

    private GameObject MakeCoinPrefab()
    {
        var prefab = new GameObject("Coin");
        // A trigger collider; coins react through OnTriggerEnter, which the coin command sends.
        prefab.AddComponent<Collider>().isTrigger = true;
        var coin = prefab.AddComponent<Coin>();
        coin.RotateSpeed = 180;
        coin.CollectAnimationDuration = 0.5f;
        coin.CollectAnimationCurvePower = 2;
        return prefab;
    }

    private static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        // Components passed here are added at creation, which is how objects with a RectTransform
        // are made.
        var gameObject = new GameObject(name, components);
        gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    private static object Create(Type type, string name, GameObject canvas)
    {
        if (type == typeof(AudioClip))
            return new AudioClip { name = name };
        if (type == typeof(GameObject))
            return Make(name, canvas);
        if (type.IsArray)
        {
            // GameObject arrays get 6 elements and other arrays get 2. Each element is created by
            // type and named by index, for example TipTexts0 to TipTexts5.
            var items = Array.CreateInstance(type.GetElementType(), type == typeof(GameObject[]) ? 6 : 2);
            for (var i = 0; i < items.Length; i++)
                items.SetValue(Create(type.GetElementType(), name + i, canvas), i);
            return items;
        }
        // Any other type that is not a Component gives null.
        if (!typeof(Component).IsAssignableFrom(type))
            return null;
        // Transform types must exist from creation, so the object is made with one and its
        // transform is returned.
        if (typeof(Transform).IsAssignableFrom(type))
            return Make(name, canvas, type).transform;
        var component = Make(name, canvas).AddComponent(type);
        if (component is Renderer renderer)
            renderer.materials = new[] { new Material() };
        return component;
    }

    private static void Group(GameObject parent, params object[] members)
    {
        // Arrays among the members are flattened, so a whole TipTexts array moves under TipsCanvas
        // in one call.
        foreach (var member in members.SelectMany(m => m is Array array ? array.Cast<object>() : new[] { m }))
            (member is Component component ? component.gameObject : (GameObject)member).transform.parent = parent.transform;
    }
}
