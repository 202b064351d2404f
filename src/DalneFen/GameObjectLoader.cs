/*
 * Caches one loaded prefab per path together with its AAS handle, and hands out clones of it. Each
 * clone is tracked in a per-path list and in a reverse map from clone to path. The first request
 * for a path, synchronous or asynchronous, loads through AAS and fills all three path maps. Later
 * requests clone from the cache without calling AAS. Destroying clones through this class shrinks
 * the list. When the last clone of a path goes, the handle is released and the cached prefab
 * dropped, so the next request loads again. DestroyAllGameObjectsByPath and Cleanup do this
 * wholesale.
 */
using System;
using System.Collections.Generic;
using DalneFen.AASAssets;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DalneFen
{
    public static class GameObjectLoader
    {
        /// aasPath => aasHandle
        private static Dictionary<string, int> _pathToHandle = new Dictionary<string, int>();

        /// aasPath => loadedGameObject   用于复制实例的GameObject
        private static Dictionary<string, GameObject> _pathToGameObjects = new Dictionary<string, GameObject>();

        /// aasPath => instanceList  复制出来的实例只能GameObjectLoader管理
        private static Dictionary<string, List<GameObject>> _pathToInstancesList =
            new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Reverse map from each clone to its path, used by DestroyGameObjectByInstance. An
        /// instance missing here is not managed by this class.
        /// </summary>
        private static Dictionary<GameObject, string> _instanceToPath = new Dictionary<GameObject, string>();

        /// <summary>
        /// Reuses a scene object named GameObjectCacheRoot if one exists. Otherwise it creates one
        /// and marks it to survive scene loads. Either way it then keeps its transform.
        /// </summary>
        static GameObjectLoader()
        {
            // 创建预设资源的缓存父节点
            GameObject gameObjectCacheRoot = GameObject.Find("GameObjectCacheRoot");
            if (!gameObjectCacheRoot)
            {
                gameObjectCacheRoot = new GameObject("GameObjectCacheRoot");
                Object.DontDestroyOnLoad(gameObjectCacheRoot);
            }

            cacheRootTransform = gameObjectCacheRoot.transform;
        }

        static Transform cacheRootTransform;

        public static GameObject GetGameObjectSync(string path)
        {
            if (_pathToGameObjects.TryGetValue(path, out var gameObject)) // 缓存中已有的gameObject
            {
                // A cache hit clones the stored prefab without calling AAS, so every clone of a
                // path shares one handle.
                var inst = Object.Instantiate(gameObject);
                _instanceToPath[inst] = path;
                if (_pathToInstancesList.TryGetValue(path, out var instanceList))
                {
                    instanceList.Add(inst);
                }
                else
                {
                    instanceList = new List<GameObject>();
                    instanceList.Add(inst);
                    _pathToInstancesList.Add(path, instanceList);
                }

                return inst;
            }

            // 使用AAS加载资源
            int handle = AAS.LoadAssetSync<GameObject>(path);

            GameObject loadedGO = AAS.GetLoaderData<GameObject>(handle).GetValidResult();
            // 将addressable资源放入缓存
            // 映射 path=>handle
            _pathToHandle.Add(path, handle);
            // 映射 path => loadedGameObject
            _pathToGameObjects.Add(path, loadedGO);

            // 映射 path => list<inst>
            var instList = new List<GameObject>();
            var go = Object.Instantiate(loadedGO);
            instList.Add(go);
            _pathToInstancesList.Add(path, instList);

            _instanceToPath[go] = path;
            return go;
        }

        public static void GetGameObjectAsync(string path, Action<int, GameObject> callback = null,
            bool autoRelease = false)
        {
            // 缓存有了
            if (_pathToGameObjects.TryGetValue(path, out var gameObject))
            {
                var inst = Object.Instantiate(gameObject);
                _instanceToPath[inst] = path;
                if (_pathToInstancesList.TryGetValue(path, out var instanceList))
                {
                    instanceList.Add(inst);
                }
                else
                {
                    instanceList = new List<GameObject>();
                    instanceList.Add(inst);
                    _pathToInstancesList.Add(path, instanceList);
                }

                if (callback != null)
                {
                    // The callback receives the cache's handle for this path, the same one every
                    // clone shares, not a new handle.
                    callback(_pathToHandle[path], inst);
                }
            }
            else
            {
                AAS.LoadAssetAsync<GameObject>(path, (handle, go) =>
                {
                    // A second request made while the first load was pending clones from the cache.
                    if (_pathToGameObjects.ContainsKey(path))
                    {
                        AAS.ReleaseHandle(handle);
                        // The recursive call takes the cached branch and reports the first load's
                        // handle, since this one was just released. autoRelease is not passed on,
                        // so it falls back to false.
                        GetGameObjectAsync(path, callback);
                        return;
                    }
                    _pathToHandle.Add(path, handle);
                    _pathToGameObjects.Add(path, go);

                    var instList = new List<GameObject>();
                    var newGo = Object.Instantiate(go);
                    instList.Add(newGo);
                    _pathToInstancesList.Add(path, instList);

                    _instanceToPath[newGo] = path;
                    if (callback != null)
                    {
                        callback(handle, newGo);
                    }
                }, autoRelease);
            }
        }

        /// <summary>
        /// When path has no instance list, nothing happens and inst is not destroyed. Example: with
        /// two clones of a path, destroying one leaves a count of 1 and the prefab stays cached.
        /// Destroying the other brings the count to 0, which releases the handle and empties the
        /// cache for that path.
        /// </summary>
        public static void DestroyGameObject(string path, GameObject inst)
        {
            if (_pathToInstancesList.TryGetValue(path, out var instList))
            {
                _instanceToPath.Remove(inst);
                // Unity's Object.Destroy takes effect at the end of the frame, but the bookkeeping
                // here is updated at once.
                Object.Destroy(inst);
                instList.Remove(inst);
                // 缓存管理的资源的实例已经全部被Destory了！ 资源已经没在使用
                if (instList.Count == 0)
                {
                    _pathToInstancesList.Remove(path);

                    AAS.ReleaseHandle(_pathToHandle[path]);
                    _pathToHandle.Remove(path);
                    _pathToGameObjects.Remove(path);
                }
            }
        }

        public static void DestroyGameObjectByInstance(GameObject inst)
        {
            // The path comes from the reverse map. An instance never handed out by this class, or
            // already destroyed through it, returns with nothing done.
            _instanceToPath.TryGetValue(inst, out string path);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (_pathToInstancesList.TryGetValue(path, out var instList))
            {
                _instanceToPath.Remove(inst);
                Object.Destroy(inst);
                instList.Remove(inst);
                // 缓存管理的资源的实例已经全部被Destory了！ 资源已经没在使用
                if (instList.Count == 0)
                {
                    _pathToInstancesList.Remove(path);
                    AAS.ReleaseHandle(_pathToHandle[path]);
                    _pathToHandle.Remove(path);
                    _pathToGameObjects.Remove(path);
                }
            }
        }

        // 如果reource里还有被Instantiate出来的GameObject，
        // 则该资源不会被卸载， 而缓存里起码有一个对象
        //（即缓存 把复制出来的prefab缓存 当作模型，当使用时才进行Instantiate，
        // 以此让resrouce能卸载UnloadUnusedAssets）
        public static void DestroyAllGameObjectsByPath(string path)
        {
            if (_pathToInstancesList.TryGetValue(path, out var list))
            {
                // Every clone of the path is destroyed whatever the count. The handle and cached
                // prefab go too, so the next request loads afresh through AAS.
                foreach (var inst in _pathToInstancesList[path])
                {
                    _instanceToPath.Remove(inst);
                    Object.Destroy(inst);
                }

                _pathToInstancesList.Remove(path);
            }

            // A path never loaded, or released with its last instance, has no handle left.
            if (_pathToHandle.TryGetValue(path, out var handle))
            {
                AAS.ReleaseHandle(handle);
            }
            _pathToHandle.Remove(path);
            _pathToGameObjects.Remove(path);
        }

        /// <summary>
        /// Destroys every clone, then releases every held handle. _pathToHandle is cleared only
        /// after its loop, because changing a dictionary inside its own foreach throws.
        /// </summary>
        public static void Cleanup()
        {
            _instanceToPath.Clear();
            foreach (var kvp in _pathToInstancesList)
            {
                foreach (var instance in kvp.Value)
                {
                    Object.Destroy(instance);
                }
            }

            _pathToInstancesList.Clear();
            _pathToGameObjects.Clear();

            foreach (var handleKvp in _pathToHandle)
            {
                AAS.ReleaseHandle(handleKvp.Value);
            }

            _pathToHandle.Clear();
        }
    }
}
