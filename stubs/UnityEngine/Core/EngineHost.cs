// Stand-in for the Unity player loop: the host registers scenes, loads them and runs frames.
// The example and the tests drive the game through this class; the other stand-ins hook into the
// frame through its internal events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every Step advances exactly this much unscaled time, 1/60 s, whatever the wall clock
        /// does, unlike Unity, where each frame's delta comes from the real time that has passed.
        /// </summary>
        public const float FrameDuration = 1f / 60f;

        private static readonly List<(string Path, Action Build)> _scenes = new List<(string, Action)>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Object> _pendingDestroys = new List<Object>();
        private static readonly List<(Object Target, double Time)> _delayedDestroys = new List<(Object, double)>();
        private static readonly List<Component> _pendingWakes = new List<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> _executionOrders = new Dictionary<Type, int>();
        private static long _creationIndex;
        private static int _deferDepth;
        private static double _fixedAccumulator;
        private static int _pendingScene = -1;
        private static Scene _activeScene = new Scene(-1, null);

        /// <summary>
        /// Where PlayerPrefs keeps its file; the environment variable JAM_PLAYERPREFS overrides it.
        /// </summary>
        public static string PlayerPrefsPath { get; set; } = DefaultPlayerPrefsPath();
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// This event passes only the scene, unlike Unity's SceneManager.sceneLoaded, which also
        /// passes the LoadSceneMode.
        /// </summary>
        public static event Action<Scene> SceneLoaded;
        internal static event Action InputUpdate;
        internal static event Action PhysicsStep;
        internal static event Action<float> FrameEnd;
        internal static event Action ResetState;

        internal static int SceneCount => _scenes.Count;
        internal static Scene ActiveScene => _activeScene;

        public static void RegisterScene(string path, Action build)
        {
            _scenes.Add((path, build));
        }

        /// <summary>
        /// The load runs to completion inside this call: the old roots are destroyed and the new
        /// scene is built before it returns. Unity's SceneManager.LoadScene instead finishes the
        /// load in the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            _pendingScene = -1;
            foreach (GameObject root in Roots().Where(root => !root.KeptAcrossLoads && !root.isAsset).ToList())
            {
                DestroyNow(root);
            }

            _activeScene = new Scene(buildIndex, _scenes[buildIndex].Path);
            using (DeferWake())
            {
                _scenes[buildIndex].Build();
            }

            SceneLoaded?.Invoke(_activeScene);
        }

        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameDuration);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.UnscaledDelta = FrameDuration;
            Time.UnscaledTime += FrameDuration;
            Time.ScaledDelta = FrameDuration * Time.timeScale;
            Time.ScaledTime += Time.ScaledDelta;

            InputUpdate?.Invoke();

            RunStarts();
            _fixedAccumulator += Time.ScaledDelta;
            // This catch-up loop runs until the accumulator is used up, with no upper bound per
            // frame, unlike Unity, which limits the fixed steps in one frame through
            // Time.maximumDeltaTime. The 1e-6 tolerance keeps rounding error from skipping a step.
            // For example, with the default fixedDeltaTime of 0.02 and timeScale 1, the first
            // frame adds about 0.0167 and runs no step, and the second reaches about 0.0333 and
            // runs one.
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.FixedTime += Time.fixedDeltaTime;
                Time.InFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    PhysicsStep?.Invoke();
                    Coroutines.ResumeAfterFixedUpdate();
                }
                finally
                {
                    Time.InFixedStep = false;
                }
            }

            RunStarts();
            Broadcast("Update");
            Coroutines.ResumeFrame();
            Broadcast("LateUpdate");
            FrameEnd?.Invoke(Time.UnscaledDelta);
            ProcessDestroys();

            if (_pendingScene >= 0)
            {
                LoadScene(_pendingScene);
            }
        }

        /// <summary>
        /// Ends everything, including objects kept across loads, so the next test or run starts
        /// from an empty world.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots().ToList())
            {
                DestroyNow(root);
            }

            _objects.Clear();
            _scenes.Clear();
            _pendingDestroys.Clear();
            _delayedDestroys.Clear();
            _pendingWakes.Clear();
            _deferDepth = 0;
            _fixedAccumulator = 0d;
            _pendingScene = -1;
            _activeScene = new Scene(-1, null);
            QuitRequested = false;
            Coroutines.Clear();
            Time.Reset();
            PlayerPrefs.Forget();
            ResetState?.Invoke();
        }

        internal static void RequestQuit()
        {
            QuitRequested = true;
        }

        internal static void RequestSceneLoad(int buildIndex)
        {
            _pendingScene = buildIndex;
        }

        internal static int FindSceneIndex(string name)
        {
            return _scenes.FindIndex(scene => scene.Path == name || SceneName(scene.Path) == name);
        }

        internal static string ScenePath(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < _scenes.Count ? _scenes[buildIndex].Path : string.Empty;
        }

        internal static string SceneName(string path)
        {
            return path == null ? string.Empty : Path.GetFileNameWithoutExtension(path);
        }

        internal static long NextCreationIndex()
        {
            return ++_creationIndex;
        }

        internal static void Register(GameObject gameObject)
        {
            _objects.Add(gameObject);
        }

        /// <summary>
        /// Live scene objects (not assets) in creation order.
        /// </summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(gameObject => !gameObject.IsDestroyed && !gameObject.isAsset).ToList();
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return _objects.Where(gameObject => !gameObject.IsDestroyed && gameObject.transform.parent == null);
        }

        internal static int RootIndex(Transform transform)
        {
            return Roots().ToList().IndexOf(transform.gameObject);
        }

        // Roots keep their sibling order as their place in the object list.
        internal static void MoveRootLast(Transform transform)
        {
            _objects.Remove(transform.gameObject);
            _objects.Add(transform.gameObject);
        }

        internal static void OnParentChanged(Transform transform)
        {
            // A transform that becomes a root goes last among the roots.
            if (transform.parent == null)
            {
                MoveRootLast(transform);
            }
        }

        public static IDisposable DeferWake()
        {
            _deferDepth++;
            return new WakeScope();
        }

        private sealed class WakeScope : IDisposable
        {
            private bool _disposed;

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _deferDepth--;
                if (_deferDepth > 0)
                {
                    return;
                }

                List<Component> pending = _pendingWakes
                    .OrderBy(ExecutionOrder)
                    .ThenBy(component => component.CreationIndex)
                    .ToList();
                _pendingWakes.Clear();
                foreach (Component component in pending)
                {
                    if (Object.IsAlive(component) && component.gameObject.activeInHierarchy && !component.gameObject.isAsset)
                    {
                        Wake(component);
                    }
                }
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            GameObject gameObject = component.gameObject;
            if (gameObject.isAsset || !gameObject.activeInHierarchy)
            {
                return;
            }

            if (_deferDepth > 0)
            {
                _pendingWakes.Add(component);
                return;
            }

            Wake(component);
        }

        private static void Wake(Component component)
        {
            if (!component.Awoken)
            {
                component.Awoken = true;
                InvokeMessage(component, "Awake", null);
            }

            if (Object.IsAlive(component) && component.IsEnabledForMessages && !component.EnableSent
                && component.gameObject.activeInHierarchy)
            {
                component.EnableSent = true;
                InvokeMessage(component, "OnEnable", null);
            }
        }

        private static void Sleep(Component component)
        {
            if (component.EnableSent)
            {
                component.EnableSent = false;
                InvokeMessage(component, "OnDisable", null);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            GameObject gameObject = behaviour.gameObject;
            if (gameObject == null || gameObject.isAsset || !gameObject.activeInHierarchy || !behaviour.Awoken)
            {
                return;
            }

            if (behaviour.enabled)
            {
                Wake(behaviour);
            }
            else
            {
                Sleep(behaviour);
            }
        }

        internal static void OnActiveChanged(GameObject gameObject, bool wasActive)
        {
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive == isActive || gameObject.isAsset)
            {
                return;
            }

            List<Component> components = new List<Component>();
            CollectHierarchy(gameObject, components);
            if (isActive)
            {
                if (_deferDepth > 0)
                {
                    _pendingWakes.AddRange(components);
                    return;
                }

                foreach (Component component in components)
                {
                    if (Object.IsAlive(component) && component.gameObject.activeInHierarchy)
                    {
                        Wake(component);
                    }
                }
            }
            else
            {
                foreach (Component component in components)
                {
                    Sleep(component);
                    if (component is MonoBehaviour behaviour)
                    {
                        Coroutines.StopAll(behaviour);
                    }
                }
            }
        }

        private static void CollectHierarchy(GameObject gameObject, List<Component> components)
        {
            components.AddRange(gameObject.Components);
            foreach (Transform child in gameObject.transform.Children.ToList())
            {
                // A child that is itself inactive is not affected by its parent's change.
                if (child.gameObject.activeSelf)
                {
                    CollectHierarchy(child.gameObject, components);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (delay > 0f)
            {
                _delayedDestroys.Add((target, Time.ScaledTime + delay));
            }
            else if (!_pendingDestroys.Contains(target))
            {
                _pendingDestroys.Add(target);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = _delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (_delayedDestroys[i].Time <= Time.ScaledTime + 1e-6)
                {
                    _pendingDestroys.Add(_delayedDestroys[i].Target);
                    _delayedDestroys.RemoveAt(i);
                }
            }

            while (_pendingDestroys.Count > 0)
            {
                Object target = _pendingDestroys[0];
                _pendingDestroys.RemoveAt(0);
                if (Object.IsAlive(target))
                {
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject gameObject:
                    DestroyGameObject(gameObject);
                    break;
                case Transform transform:
                    Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    InvokeMessage(target, "OnDestroy", null);
                    target.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject.IsDestroyed)
            {
                return;
            }

            var components = new List<Component>();
            CollectAll(gameObject, components);
            if (gameObject.activeInHierarchy)
            {
                foreach (Component component in components)
                {
                    Sleep(component);
                }
            }

            foreach (Component component in components)
            {
                if (component.Awoken && !component.IsDestroyed)
                {
                    InvokeMessage(component, "OnDestroy", null);
                }

                if (component is MonoBehaviour behaviour)
                {
                    Coroutines.StopAll(behaviour);
                }
            }

            Transform parent = gameObject.transform.parent;
            parent?.Children.Remove(gameObject.transform);
            foreach (Component component in components)
            {
                component.IsDestroyed = true;
                component.gameObject.IsDestroyed = true;
            }

            _objects.RemoveAll(candidate => candidate.IsDestroyed);
        }

        private static void CollectAll(GameObject gameObject, List<Component> components)
        {
            components.AddRange(gameObject.Components);
            foreach (Transform child in gameObject.transform.Children.ToList())
            {
                CollectAll(child.gameObject, components);
            }
        }

        private static void DestroyComponent(Component component)
        {
            Sleep(component);
            if (component.Awoken)
            {
                InvokeMessage(component, "OnDestroy", null);
            }

            if (component is MonoBehaviour behaviour)
            {
                Coroutines.StopAll(behaviour);
            }

            component.IsDestroyed = true;
            component.gameObject.Components.Remove(component);
        }

        private static void RunStarts()
        {
            foreach (Component component in ActiveComponents())
            {
                if (!component.Started && component.Awoken && component.EnableSent)
                {
                    component.Started = true;
                    InvokeMessage(component, "Start", null);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Component component in ActiveComponents())
            {
                if (component.Started && component.EnableSent && Object.IsAlive(component) && FindMessage(component.GetType(), message) != null)
                {
                    InvokeMessage(component, message, null);
                }
            }
        }

        private static List<Component> ActiveComponents()
        {
            var components = new List<Component>();
            foreach (GameObject gameObject in _objects)
            {
                if (!gameObject.IsDestroyed && !gameObject.isAsset && gameObject.activeInHierarchy)
                {
                    components.AddRange(gameObject.Components);
                }
            }

            return components
                .OrderBy(ExecutionOrder)
                .ThenBy(component => component.CreationIndex)
                .ToList();
        }

        private static int ExecutionOrder(Component component)
        {
            Type type = component.GetType();
            if (!_executionOrders.TryGetValue(type, out int order))
            {
                order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
                _executionOrders[type] = order;
            }

            return order;
        }

        /// <summary>
        /// Sends a message to every component on the object that declares it, e.g. the physics
        /// messages. As in Unity, disabled behaviours receive them too.
        /// </summary>
        internal static void SendMessage(GameObject gameObject, string method, object argument)
        {
            if (!Object.IsAlive(gameObject) || gameObject.isAsset)
            {
                return;
            }

            foreach (Component component in gameObject.Components.ToList())
            {
                if (Object.IsAlive(component))
                {
                    InvokeMessage(component, method, argument);
                }
            }
        }

        internal static void InvokeMessage(object target, string method, object argument)
        {
            MethodInfo info = FindMessage(target.GetType(), method);
            if (info == null)
            {
                return;
            }

            object[] arguments = info.GetParameters().Length == 0 ? null : new[] { argument };
            object result;
            try
            {
                result = info.Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
                return;
            }

            if (result is IEnumerator routine && target is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.StartCoroutine(routine);
            }
        }

        private static MethodInfo FindMessage(Type type, string method)
        {
            if (_messages.TryGetValue((type, method), out MethodInfo cached))
            {
                return cached;
            }

            MethodInfo found = null;
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                found = current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(candidate => candidate.Name == method && candidate.GetParameters().Length <= 1);
            }

            _messages[(type, method)] = found;
            return found;
        }

        /// <summary>
        /// Preferences go to a JSON file on disk, unlike Unity, which keeps PlayerPrefs in a
        /// platform store such as the registry on Windows.
        /// </summary>
        private static string DefaultPlayerPrefsPath()
        {
            string fromEnvironment = Environment.GetEnvironmentVariable("JAM_PLAYERPREFS");
            if (!string.IsNullOrEmpty(fromEnvironment))
            {
                return fromEnvironment;
            }

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetTempPath();
            }

            return Path.Combine(folder, "JamProject", "PlayerPrefs.json");
        }
    }
}
