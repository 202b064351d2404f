using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace DalneFen.AASAssets
{
    /// <summary>
    /// One Addressables load, kept under its handle until the handle is released.
    /// </summary>
    public class AASLoaderData<T> where T : UnityEngine.Object
    {
        internal AsyncOperationHandle<T> operation;

        /// <summary>
        /// The loaded asset; null while loading or when the load failed.
        /// </summary>
        public T GetValidResult()
        {
            return operation.IsDone && operation.Status == AsyncOperationStatus.Succeeded ? operation.Result : null;
        }
    }

    /// <summary>
    /// Addressables loads known by an int handle. Paths are asset paths as for
    /// Game.Framework.AssetLoaderUtil (the address is "Assets/ABAsset/&lt;path&gt;").
    /// </summary>
    public static class AAS
    {
        private static Dictionary<int, object> s_loaders = new Dictionary<int, object>();
        private static int s_nextHandle = 1;

        /// <summary>
        /// Loads at once; GetLoadedAsset gives the asset, null when it can't be loaded.
        /// </summary>
        public static int LoadAssetSync<T>(string path) where T : UnityEngine.Object
        {
            int handle = Add(path, out AASLoaderData<T> data);
            data.operation.WaitForCompletion();
            return handle;
        }

        /// <summary>
        /// Returns the handle at once. onLoaded gets (handle, asset) on a later frame, and is not called
        /// when the asset can't be loaded. autoRelease releases the handle after onLoaded.
        /// </summary>
        public static int LoadAssetAsync<T>(string path, Action<int, T> onLoaded, bool autoRelease) where T : UnityEngine.Object
        {
            int handle = Add(path, out AASLoaderData<T> data);
            data.operation.Completed += op =>
            {
                if (op.Status != AsyncOperationStatus.Succeeded || op.Result == null)
                {
                    return;
                }
                onLoaded?.Invoke(handle, op.Result);
                if (autoRelease)
                {
                    ReleaseHandle(handle);
                }
            };
            return handle;
        }

        public static T GetLoadedAsset<T>(int handle) where T : UnityEngine.Object
        {
            AASLoaderData<T> data = GetLoaderData<T>(handle);
            return data != null ? data.GetValidResult() : null;
        }

        /// <summary>
        /// null for a handle that is unknown, released, or of another asset type.
        /// </summary>
        public static AASLoaderData<T> GetLoaderData<T>(int handle) where T : UnityEngine.Object
        {
            s_loaders.TryGetValue(handle, out object data);
            return data as AASLoaderData<T>;
        }

        public static void ReleaseHandle(int handle)
        {
            s_loaders.Remove(handle);
        }

        private static int Add<T>(string path, out AASLoaderData<T> data) where T : UnityEngine.Object
        {
            data = new AASLoaderData<T>();
            data.operation = Addressables.LoadAssetAsync<T>(global::Game.Framework.AssetLoaderUtil.ToAddress(path));
            int handle = s_nextHandle++;
            s_loaders.Add(handle, data);
            return handle;
        }
    }
}
