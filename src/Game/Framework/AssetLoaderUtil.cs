using System;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace Game.Framework
{
    /// <summary>
    /// Loads the game's assets and scenes through Addressables.
    /// Asset paths are given under ABAsset, with or without the "ABAsset/" prefix
    /// ("MainScene/Fx/a.prefab" and "ABAsset/MainScene/Fx/a.prefab" are the same asset); a path without
    /// an extension is a prefab. The address is the asset's path in the project:
    /// "Assets/ABAsset/&lt;path&gt;", e.g. "ABAsset/Config/Item.json" and "Config/Item.json" both load
    /// "Assets/ABAsset/Config/Item.json". A path that already starts with "Assets/" is the address.
    /// Scenes are loaded by scene name.
    /// </summary>
    public static class AssetLoaderUtil
    {
        private const string AssetRoot = "ABAsset/";
        private const string ProjectRoot = "Assets/";
        private const string DefaultExtension = ".prefab";

        /// <summary>
        /// Loads at once; null when the asset can't be loaded.
        /// </summary>
        public static T LoadAsset<T>(string path) where T : UnityEngine.Object
        {
            return Addressables.LoadAssetAsync<T>(ToAddress(path)).WaitForCompletion();
        }

        /// <summary>
        /// onDone gets (asset, true, path) on a later frame, or (null, false, path) when the asset
        /// can't be loaded; path is the one given.
        /// </summary>
        public static void LoadAssetAsync<T>(string path, Action<T, bool, string> onDone) where T : UnityEngine.Object
        {
            AsyncOperationHandle<T> handle = Addressables.LoadAssetAsync<T>(ToAddress(path));
            handle.Completed += h =>
            {
                T asset = h.Status == AsyncOperationStatus.Succeeded ? h.Result : null;
                onDone?.Invoke(asset, asset != null, path);
            };
        }

        /// <summary>
        /// Loads the scene on a later frame, alone (the objects not kept by DontDestroyOnLoad go) or
        /// additive; onDone gets (loaded, sceneName).
        /// </summary>
        public static void LoadSceneAsync(string sceneName, Action<bool, string> onDone, bool additive)
        {
            AsyncOperationHandle handle = Addressables.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            handle.Completed += h =>
            {
                onDone?.Invoke(h.Status == AsyncOperationStatus.Succeeded, sceneName);
            };
        }

        /// <summary>
        /// The Addressables address of an asset path (see the class comment).
        /// </summary>
        internal static string ToAddress(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(ProjectRoot))
            {
                return path;
            }
            if (!path.StartsWith(AssetRoot))
            {
                path = AssetRoot + path;
            }
            if (!Path.HasExtension(path))
            {
                path += DefaultExtension;
            }
            return ProjectRoot + path;
        }
    }
}
