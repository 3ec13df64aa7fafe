// Stand-in for Unity's platform services: Time, Screen, Application, Input, PlayerPrefs, Resources, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Time advances with the frames that the host runs, 60 a second, not with the wall clock.
    public static class Time
    {
        internal static int frameCount;

        public static float timeScale = 1;
        public static float fixedDeltaTime { get { return 1 / 60f; } }
        /// <summary>
        /// Always 1/60 and blind to timeScale, unlike Unity, where deltaTime is scaled by timeScale
        /// and is 0 at timeScale 0.
        /// </summary>
        public static float deltaTime { get { return 1 / 60f; } }
        public static float time { get { return frameCount / 60f; } }
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string dataPath = "Assets";
        public static string persistentDataPath = ".";

        // Stand-in only: the last URL that the game asked the phone to open.
        public static string LastOpenedUrl;

        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    // A mouse, no touch screen: the host sets the button and position for the next frame.
    public static class Input
    {
        private static bool buttonHeld;
        private static bool buttonDown;
        private static bool buttonUp;

        public static bool touchSupported { get { return false; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 can read as pressed, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && buttonHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && buttonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && buttonUp; }

        // Stand-in only: the host's mouse for the next frame; down and up last that one frame, a held button until released.
        public static void SetMouse(bool held, bool down, bool up, Vector3 position)
        {
            buttonHeld = held;
            buttonDown = down;
            buttonUp = up;
            mousePosition = position;
        }

        internal static void EndFrame()
        {
            buttonDown = false;
            buttonUp = false;
        }
    }

    // Kept for real, one "key=value" line each, in a file under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedPath;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    values = File.Exists(loadedPath)
                        ? File.ReadAllLines(loadedPath).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var value) && int.TryParse(value, out var result) ? result : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Set calls only change memory until Save; Unity also writes PlayerPrefs by itself when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Always true, the work being done before return, while Unity's operation may still be
        /// running.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    // The host's registered assets first, else the placeholder file under Application.dataPath/Resources.
    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Engine.Assets.TryGetValue(path, out var asset))
                return asset;
            var folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            var name = Path.GetFileName(path);
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*").FirstOrDefault() : null;
            switch (Path.GetExtension(file))
            {
                case ".png":
                    asset = new Texture2D { name = name };
                    break;
                case ".prefab":
                    // The file is not read: the object has only a Transform, while Unity loads the
                    // prefab's children and components.
                    asset = new GameObject(name);
                    break;
                default:
                    return null;
            }
            Engine.Assets[path] = asset;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive,
    }

    // Scenes are the ones that the host registered with Engine.RegisterScene.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Engine.UnloadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
