// Stand-in for the Unity engine: the host API that drives frames and scenes, and the scene manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        public static TextWriter Out = Console.Out;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static string _pendingScene;
        private static List<MethodInfo> _initializers;

        public static event Action AfterLateUpdate;
        public static event Action SceneUnloading;

        public static bool QuitRequested { get; internal set; }

        public static void Print(string line) => (Out ?? Console.Out).WriteLine(line);

        public static void Frame() => Engine.Frame();

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void LoadScene(string name)
        {
            _pendingScene = null;
            if (!Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.UnloadScene();
            SceneUnloading?.Invoke();
            Print("scene: " + name);
            Engine.Deferring = true;
            try
            {
                build();
            }
            finally
            {
                Engine.Deferring = false;
            }
            Engine.WakeAll();
        }

        internal static void RequestScene(string name) => _pendingScene = name;

        internal static void LoadPendingScene()
        {
            if (_pendingScene != null)
            {
                LoadScene(_pendingScene);
            }
        }

        internal static void RaiseAfterLateUpdate()
        {
            try
            {
                AfterLateUpdate?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Keeps go out of the scene as a prefab: never woken, never found, only to be instantiated.
        public static GameObject Prefab(GameObject go)
        {
            if (Engine.PrefabRoot == null)
            {
                Engine.PrefabRoot = new GameObject("Prefabs");
                Engine.PrefabRoot.SetActive(false);
            }
            go.transform.SetParent(Engine.PrefabRoot.transform, false);
            return go;
        }

        public static void Click(Vector2 screenPos) => EventSystems.EventSystem.Click(screenPos);

        public static void Reset()
        {
            Engine.Clear();
            SceneUnloading?.Invoke();
            _pendingScene = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            QualitySettings.Reset();
            RenderSettings.Reset();
            RunInitializers();
        }

        // The stand-ins' [RuntimeInitializeOnLoadMethod] methods, SubsystemRegistration first (the game has none).
        private static void RunInitializers()
        {
            _initializers ??= typeof(Host).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                .OrderByDescending(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType).ToList();
            _initializers.ForEach(m => m.Invoke(null, null));
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Always one sixtieth of a second times timeScale; Unity measures the real time between
        /// frames.
        /// </summary>
        public static float deltaTime => Host.FrameTime * timeScale;

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = 0;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        /// <summary>
        /// Only prints and sets a flag for the host; Unity's player closes the application.
        /// </summary>
        public static void Quit()
        {
            Host.Print("quit");
            Host.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Print("log: " + message);
        public static void LogWarning(object message) => Host.Print("warning: " + message);
        public static void LogError(object message) => Host.Print("error: " + message);
        /// <summary>
        /// The context is dropped; Unity's editor uses it to highlight that object.
        /// </summary>
        public static void LogError(object message, Object context) => LogError(message);

        // One line to the output; the stack trace goes to standard error for whoever debugs.
        public static void LogException(Exception exception)
        {
            LogError($"{exception.GetType().Name}: {exception.Message}");
            Console.Error.WriteLine(exception);
        }

        /// <summary>
        /// Draws nothing; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing; Unity draws gizmos in the editor's Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame, as in the engine.
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}
