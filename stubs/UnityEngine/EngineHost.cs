// Stand-in for the Unity engine (not the engine): the host side that Unity itself would be. It owns the object
// registry, sends the Unity messages, runs the frame loop, coroutines, end-of-frame destruction and the
// [RuntimeInitializeOnLoadMethod] methods, and serves the content that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();          // creation order
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>(); // creation order
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static List<Action> s_nextFrame = new List<Action>();
        static readonly HashSet<Assembly> s_scannedAssemblies = new HashSet<Assembly>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_messages = new Dictionary<(Type, string, int), MethodInfo>();
        static string s_dataFolder;

        /// <summary>Raised once per frame after MonoBehaviour.Update (Time.deltaTime set); plug-in stand-ins run on it.</summary>
        internal static event Action Tick;

        /// <summary>Raised at the end of Reset; plug-in stand-ins drop their pending work on it.</summary>
        internal static event Action ResetDone;

        /// <summary>Folder holding Assets/...: text assets are read from it. Default: the app's base directory.</summary>
        public static string ContentRoot { get; set; } = AppContext.BaseDirectory;

        /// <summary>Folder of the PlayerPrefs file and Application.persistentDataPath. Default: a temp folder.</summary>
        public static string DataFolder
        {
            // The default name includes the process ID, so each run gets a new folder and saved
            // data does not carry over, unlike Unity's persistentDataPath, which stays the same
            // across runs of an app.
            get { return s_dataFolder ?? (s_dataFolder = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId)); }
            set { s_dataFolder = value; }
        }

        /// <summary>Runs one frame: Starts, Updates, finished loads, coroutines, Tick, LateUpdates, then the destroys.</summary>
        public static void Frame(float deltaTime)
        {
            // Called on every frame, but it invokes only methods of assemblies not yet scanned,
            // and Reset forgets the scanned ones so they run again; Unity runs these methods once
            // as the player starts.
            RunRuntimeInitializers();
            Time.frameCount++;
            // The step is not capped here; Unity limits Time.deltaTime to Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // Loads asked for during this frame finish on the next one.
            List<Action> due = s_nextFrame;
            s_nextFrame = new List<Action>();

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started && Runs(mb))
                {
                    mb.m_started = true;
                    Send(mb, "Start");
                }
            }
            // No FixedUpdate is sent and no physics step runs, whereas Unity calls FixedUpdate
            // zero or more times each frame before Update.
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && Runs(mb)) Send(mb, "Update");

            foreach (Action a in due) Guard(a);

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                foreach (Coroutine co in mb.m_coroutines.ToArray())
                    if (co.Ready && !mb.m_destroyed) co.Step();

            if (Tick != null)
                foreach (Action a in Tick.GetInvocationList()) Guard(a);

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && Runs(mb)) Send(mb, "LateUpdate");

            while (s_pendingDestroy.Count > 0)
            {
                Object[] list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
            s_objects.RemoveAll(go => go.m_destroyed);
        }

        /// <summary>Engine content under an address (a prefab's GameObject, a sprite, a ScriptableObject...).
        /// A GameObject registered here leaves the scene: it gets no messages, is not found by look-ups and
        /// survives scene loads, like a prefab asset.</summary>
        public static void Register(string address, Object asset)
        {
            s_assets[address] = asset;
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null) MarkAsset(go);
        }

        /// <summary>What loading the named scene builds (its objects).</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            s_scenes[sceneName] = build;
        }

        /// <summary>A restart: destroys every object, clears registrations, time and pending work, and drops
        /// PlayerPrefs from memory so they are read back from the file.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject go in s_objects.ToArray())
                    if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyGameObject(go);
            foreach (GameObject go in s_objects) go.m_destroyed = true;
            foreach (Object asset in s_assets.Values) asset.m_destroyed = true;
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            s_nextFrame.Clear();
            s_assets.Clear();
            s_scenes.Clear();
            s_scannedAssemblies.Clear();
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            if (ResetDone != null)
                foreach (Action a in ResetDone.GetInvocationList()) Guard(a);
        }

        /// <summary>The size of the screen, in pixels, that Screen reports from now on.</summary>
        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (Runs(mb)) Send(mb, "OnApplicationPause", paused);
        }

        // ---- internals ------------------------------------------------------------------------------------

        internal static void NextFrame(Action action) { s_nextFrame.Add(action); }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_destroyed && !mb.m_gameObject.m_isAsset && mb.m_enabled && mb.m_gameObject.activeInHierarchy;
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void RunRuntimeInitializers()
        {
            string stubs = typeof(EngineHost).Assembly.GetName().Name;
            var methods = new List<(MethodInfo, RuntimeInitializeLoadType)>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!s_scannedAssemblies.Add(asm) || asm.IsDynamic) continue;
                if (asm != typeof(EngineHost).Assembly && !asm.GetReferencedAssemblies().Any(n => n.Name == stubs)) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        // Every load type but SubsystemRegistration runs in one group below, in
                        // scan order, whereas Unity runs AfterAssembliesLoaded,
                        // BeforeSplashScreen, BeforeSceneLoad and AfterSceneLoad as separate
                        // stages, the last after the first scene has loaded.
                        if (attr != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) methods.Add((m, attr.loadType));
                    }
            }
            // Unity's order: SubsystemRegistration before BeforeSceneLoad.
            foreach (var (m, _) in methods.OrderBy(x => x.Item2 == RuntimeInitializeLoadType.SubsystemRegistration ? 0 : 1))
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        /// <summary>Calls the most-derived declaration of a Unity message, private ones included.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, args);
                // Any message that returns an IEnumerator is run as a coroutine here, Awake and
                // Update included, while Unity lets Start be a coroutine but not Awake or Update.
                if (r is IEnumerator routine && !mb.m_destroyed) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static MethodInfo FindMessage(Type type, string message, int argc)
        {
            if (s_messages.TryGetValue((type, message, argc), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argc && !m.ContainsGenericParameters);
                if (found != null) break;
            }
            s_messages[(type, message, argc)] = found;
            return found;
        }

        // ---- objects, activation, destruction -------------------------------------------------------------

        internal static void AddGameObject(GameObject go) { s_objects.Add(go); }

        /// <summary>Live scene objects in hierarchy order (roots in creation order, depth-first).</summary>
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && !go.m_isAsset && go.m_transform.m_parent == null) AddTree(go, list);
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.m_transform.m_children) AddTree(c.m_gameObject, list);
        }

        /// <summary>Objects and components of the given type on active scene objects.</summary>
        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        static void MarkAsset(GameObject go)
        {
            go.m_isAsset = true;
            foreach (Component c in go.m_components)
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            foreach (Transform c in go.m_transform.m_children) MarkAsset(c.m_gameObject);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type)) return EnsureRectTransform(go);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is read here, while Unity's
                // attribute can name up to three required components.
                if (req.m_Type0 == typeof(RectTransform)) EnsureRectTransform(go);
                else if (req.m_Type0 != null && !go.m_components.Any(req.m_Type0.IsInstanceOfType)) AddComponent(go, req.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                if (!go.m_isAsset && go.activeInHierarchy) WakeAndEnable(mb);
            }
            return c;
        }

        /// <summary>Gives a UI object a RectTransform in place of its Transform, keeping parent, children and TRS.</summary>
        static RectTransform EnsureRectTransform(GameObject go)
        {
            if (go.m_transform is RectTransform rect) return rect;
            Transform old = go.m_transform;
            rect = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rect.m_gameObject = go;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rect;
            foreach (Transform child in old.m_children)
            {
                child.m_parent = rect;
                rect.m_children.Add(child);
            }
            old.m_children.Clear();
            old.m_destroyed = true;
            go.m_components[0] = rect;
            go.m_transform = rect;
            return rect;
        }

        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (go.m_isAsset || go.m_destroyed || now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) WakeAndEnable(mb);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.activeInHierarchy) Activate(child.m_gameObject);
        }

        static void WakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_gameObject.activeInHierarchy) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_onEnabled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopCoroutines(mb);
                if (mb.m_onEnabled)
                {
                    mb.m_onEnabled = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) Deactivate(child.m_gameObject);
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (mb.m_destroyed || mb.m_gameObject.m_isAsset) return;
            if (mb.m_enabled) WakeAndEnable(mb);
            else if (mb.m_onEnabled)
            {
                mb.m_onEnabled = false;
                Send(mb, "OnDisable");
            }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.m_coroutines) co.Stop();
            mb.m_coroutines.Clear();
        }

        static bool IsAsset(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.m_gameObject;
            return go != null ? go.m_isAsset : s_assets.ContainsValue(obj);
        }

        static bool Refused(Object obj)
        {
            if (IsAsset(obj))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return true;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return true;
            }
            return false;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!Refused(obj) && !s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed || Refused(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            if (!go.m_isAsset && go.activeInHierarchy) Deactivate(go);
            SendDestroy(go);
            Transform parent = go.m_transform.m_parent;
            if (parent != null) parent.m_children.Remove(go.m_transform);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed && !go.m_isAsset) Send(mb, "OnDestroy");
            foreach (Transform child in go.m_transform.m_children.ToArray()) SendDestroy(child.m_gameObject);
            foreach (Component c in go.m_components)
            {
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.m_onEnabled)
                {
                    mb.m_onEnabled = false;
                    Send(mb, "OnDisable");
                }
                if (mb.m_awoken) Send(mb, "OnDestroy");
            }
            c.m_gameObject.m_components.Remove(c);
            c.m_destroyed = true;
        }
    }
}
