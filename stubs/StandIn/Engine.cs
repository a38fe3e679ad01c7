// Stand-in for the Unity player loop (Unity engine): frames, the MonoBehaviour life cycle, animators, scene loading and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>A scene of the player's table: its name and what builds its root objects.</summary>
    public sealed class SceneDefinition
    {
        public SceneDefinition(string name, Action build)
        {
            Name = name;
            Build = build;
        }

        public string Name { get; }
        public Action Build { get; }
    }

    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long in this stub, whereas Unity measures the real time
        /// between frames, so the time values built from it advance in fixed steps of one sixtieth
        /// of a second.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Queue<KeyValuePair<int, AsyncOperation>> sceneQueue = new Queue<KeyValuePair<int, AsyncOperation>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly List<KeyValuePair<AsyncOperation, Action>> nextFrame = new List<KeyValuePair<AsyncOperation, Action>>();
        private static int suspended;
        private static int clickFrame = -1;
        private static int clickButton;
        private static int keyFrame = -1;
        private static string keyName;

        /// <summary>The build order: index 0 is the first scene the player loads.</summary>
        public static List<SceneDefinition> Scenes { get; } = new List<SceneDefinition>();

        public static Scene? CurrentScene { get; private set; }

        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// In this stub the path comes from the GAME_PERSISTENT_DATA_PATH environment variable, or
        /// else a "game-player" folder under local application data, unlike Unity, which derives it
        /// from the company and product names.
        /// </summary>
        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-player");

        public static TextWriter LogWriter { get; set; } = Console.Out;

        /// <summary>Raised for every line the game logs, with its type.</summary>
        public static event Action<LogType, string> Logged;

        public static int SceneCount
        {
            get { return Scenes.Count; }
        }

        public static string SceneName(int index)
        {
            return index >= 0 && index < Scenes.Count ? Scenes[index].Name : null;
        }

        /// <summary>A name or a path such as Assets/Scenes/MainMenu.unity, compared without case.</summary>
        public static int SceneIndex(string nameOrPath)
        {
            string name = Path.GetFileNameWithoutExtension(nameOrPath);
            return Scenes.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static void WriteLog(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : "[" + type + "] " + text;
            LogWriter?.WriteLine(line);
            Logged?.Invoke(type, text);
            Application.RaiseLog(text, string.Empty, type);
        }

        /// <summary>What the player itself reports (scene and bundle loads), beside the game's log.</summary>
        public static void Trace(string line)
        {
            LogWriter?.WriteLine("-- " + line);
        }

        public static void RequestQuit()
        {
            QuitRequested = true;
        }

        #region Objects

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        public static IEnumerable<GameObject> AllGameObjects()
        {
            return gameObjects.Where(g => !g.destroyed && !g.isAsset).ToArray();
        }

        /// <summary>Whether the behaviour has a coroutine running: something it has put off for a while (a fade-in a moment after a load).</summary>
        public static bool RunsCoroutine(MonoBehaviour behaviour)
        {
            return behaviour != null && Coroutines.Runs(behaviour);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.GetComponents(type))
                {
                    yield return c;
                }
            }
        }

        /// <summary>While suspended, new objects and components wait for Resume before their life cycle starts.</summary>
        public static void Suspend()
        {
            suspended++;
        }

        public static void Resume(params GameObject[] roots)
        {
            suspended--;
            foreach (GameObject root in roots)
            {
                if (root.activeInHierarchy)
                {
                    Activate(root);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (suspended == 0 && c is MonoBehaviour mb && !c.gameObject.isAsset && c.gameObject.activeInHierarchy)
            {
                Awaken(mb);
            }
        }

        internal static void HierarchyActivityChanged(GameObject go, bool nowActive)
        {
            if (suspended > 0 || go.isAsset)
            {
                return;
            }
            if (nowActive)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mb) || !mb.awoken || behaviour.gameObject.isAsset || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                mb.startPending |= !mb.started;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed && go.activeInHierarchy)
                {
                    Awaken(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        private static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                mb.startPending |= !mb.started;
                Call(mb, "OnEnable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb, true);
                    if (mb.enableCalled)
                    {
                        mb.enableCalled = false;
                        Call(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.isAsset)
                {
                    Deactivate(go);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.transform.SetParent(null, false);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable");
                }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb, true);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        #endregion

        #region Methods

        /// <summary>Calls the instance method of that name with no parameters, of any visibility; logs what it throws.</summary>
        public static object CallMethod(object target, string name)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            return method;
        }

        private static void Call(MonoBehaviour mb, string name)
        {
            object result = CallMethod(mb, name);
            if (result is System.Collections.IEnumerator routine && mb && mb.gameObject.activeInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.enabled && mb.enableCalled && !mb.destroyed)
                    {
                        yield return mb;
                    }
                }
            }
        }

        #endregion

        #region Frames and scenes

        internal static void QueueSceneLoad(int index, AsyncOperation operation)
        {
            if (index < 0 || index >= Scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            sceneQueue.Enqueue(new KeyValuePair<int, AsyncOperation>(index, operation));
        }

        /// <summary>Loads the scene at once, as the player does with the first scene.</summary>
        public static void LoadScene(int index)
        {
            Scene? previous = CurrentScene;
            foreach (GameObject go in AllGameObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad))
            {
                DestroyNow(go);
            }
            if (previous.HasValue)
            {
                SceneManager.RaiseSceneUnloaded(previous.Value);
            }
            Scene scene = new Scene(index);
            CurrentScene = scene;
            Time.timeSinceLevelLoad = 0f;
            Trace("Loading scene " + index + ": " + Scenes[index].Name);
            HashSet<GameObject> before = new HashSet<GameObject>(AllGameObjects());
            Suspend();
            Scenes[index].Build();
            GameObject[] roots = AllGameObjects().Where(g => g.transform.parent == null && !before.Contains(g)).ToArray();
            foreach (GameObject root in roots)
            {
                // Empty object references in the new scene get blank placeholder objects here,
                // unlike Unity, which leaves unassigned references null.
                Placeholders.Fill(root);
            }
            Resume(roots);
            SceneManager.RaiseSceneLoaded(scene, LoadSceneMode.Single);
        }

        /// <summary>Where the player's mouse rests on the screen; null: the middle of the screen.</summary>
        public static Vector3? MousePosition { get; set; }

        /// <summary>The player clicks a mouse button: it goes down in the next frame and is up again after it.</summary>
        public static void Click(int button)
        {
            clickButton = button;
            clickFrame = Time.frameCount + 1;
        }

        internal static bool MouseButtonDown(int button)
        {
            return clickFrame == Time.frameCount && clickButton == button;
        }

        /// <summary>The player presses a key by its name ("f12", "F12", "left shift"): it goes down in the next frame and is up again after it.</summary>
        public static void PressKey(string name)
        {
            keyName = name.Replace(" ", "").ToLowerInvariant();
            keyFrame = Time.frameCount + 1;
        }

        internal static bool KeyDown(string name)
        {
            return keyFrame == Time.frameCount && keyName == name.Replace(" ", "").ToLowerInvariant();
        }

        /// <summary>The operation's work is done, and the operation completes, at the start of the next frame.</summary>
        public static void NextFrame(AsyncOperation operation, Action work)
        {
            nextFrame.Add(new KeyValuePair<AsyncOperation, Action>(operation, work));
        }

        /// <summary>Runs one frame: scene loads, Start, Update, coroutines, animators, LateUpdate, end of frame, destruction.</summary>
        public static void Frame()
        {
            if (sceneQueue.Count > 0)
            {
                KeyValuePair<int, AsyncOperation> load = sceneQueue.Peek();
                if (load.Value.allowSceneActivation)
                {
                    sceneQueue.Dequeue();
                    // The whole scene is built inside this one call, unlike Unity, which loads an
                    // asynchronous scene in the background over several frames.
                    LoadScene(load.Key);
                    load.Value.Complete();
                }
                else
                {
                    load.Value.progress = 0.9f;
                }
            }

            foreach (KeyValuePair<AsyncOperation, Action> pending in nextFrame.ToArray())
            {
                nextFrame.Remove(pending);
                pending.Value();
                pending.Key.Complete();
            }

            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            // With a fixed frame time, deltaTime is always FrameTime times timeScale, for example
            // 1/60 at a timeScale of 1 and 1/120 at 0.5, and fixedTime simply follows time.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledTime += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            Time.time += Time.deltaTime;
            Time.fixedTime = Time.time;
            Time.timeSinceLevelLoad += Time.deltaTime;

            foreach (MonoBehaviour mb in Running().ToArray())
            {
                if (mb.startPending && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    mb.startPending = false;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in Running().ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    // FixedUpdate runs exactly once per frame here, just before Update, unlike
                    // Unity, which runs it on its own fixed timestep, zero or several times per
                    // frame.
                    CallIfDeclared(mb, "FixedUpdate");
                    CallIfDeclared(mb, "Update");
                }
            }
            Coroutines.Step(false);
            foreach (Animator animator in AllGameObjects().SelectMany(g => g.components.OfType<Animator>()).ToArray())
            {
                if (!animator.destroyed)
                {
                    animator.Advance();
                }
            }
            foreach (MonoBehaviour mb in Running().ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    CallIfDeclared(mb, "LateUpdate");
                }
            }
            Coroutines.Step(true);

            foreach (KeyValuePair<Object, float> pending in destroyQueue.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    destroyQueue.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        private static void CallIfDeclared(MonoBehaviour mb, string name)
        {
            if (FindMethod(mb.GetType(), name) != null)
            {
                Call(mb, name);
            }
        }

        /// <summary>Runs frames until Application.Quit or the frame limit; a negative limit runs until Quit.</summary>
        public static void Run(int frames, Action betweenFrames = null)
        {
            for (int i = 0; (frames < 0 || i < frames) && !QuitRequested; i++)
            {
                Frame();
                betweenFrames?.Invoke();
            }
            if (QuitRequested)
            {
                // Only OnApplicationQuit is sent on quit, and only to running behaviours; Unity
                // afterwards also disables and destroys the objects, calling OnDisable and
                // OnDestroy, which this stub does not do.
                foreach (MonoBehaviour mb in Running().ToArray())
                {
                    CallIfDeclared(mb, "OnApplicationQuit");
                }
            }
        }

        /// <summary>Destroys every object and forgets the scene, pending loads and the quit request.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            destroyQueue.Clear();
            sceneQueue.Clear();
            nextFrame.Clear();
            CurrentScene = null;
            QuitRequested = false;
            Time.timeScale = 1f;
        }

        #endregion
    }
}
