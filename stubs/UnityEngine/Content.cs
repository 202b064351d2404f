// Stand-in for the Unity engine (not the engine): engine content served by address (what the host registers,
// or a text file under ContentRoot), Resources, TextAsset, AsyncOperation and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();

        /// <summary>The registered asset (or its component of the asked type), else a text file as TextAsset, else null.</summary>
        internal static Object LoadAsset(string address, Type type)
        {
            if (address == null) return null;
            if (s_assets.TryGetValue(address, out Object asset) && asset)
            {
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                    return go.m_components.FirstOrDefault(type.IsInstanceOfType);
                return null;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string path in new[] { Path.Combine(ContentRoot, address), Path.Combine(ContentRoot, "Assets", address) })
                if (File.Exists(path)) return new TextAsset(File.ReadAllBytes(path)) { name = Path.GetFileNameWithoutExtension(path) };
            return null;
        }

        internal static bool HasScene(string sceneName) { return sceneName != null && s_scenes.ContainsKey(sceneName); }

        /// <summary>Single mode destroys every root object not kept by DontDestroyOnLoad, then builds the scene.</summary>
        internal static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in SceneObjects())
                    if (go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad && !go.m_destroyed) DestroyGameObject(go);
            s_scenes[sceneName]();
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return EngineHost.LoadAsset(path, typeof(Object)); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    /// <summary>Finishes on a later frame; completed fires then.</summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_completed;

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) EngineHost.NextFrame(() => value(this));
                else m_completed += value;
            }
            remove { m_completed -= value; }
        }

        internal void Finish()
        {
            isDone = true;
            progress = 1f;
            m_completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public static class SceneManager
    {
        /// <summary>The scene is built on a later frame; an unregistered scene logs an error and gives null, as in Unity.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!EngineHost.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            EngineHost.NextFrame(() =>
            {
                EngineHost.LoadScene(sceneName, mode);
                op.Finish();
            });
            return op;
        }
    }
}
