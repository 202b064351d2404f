// Stand-in for the Unity engine (not the engine): its Addressables package and the operation handles. Loads by
// address from what the host registers (or text files under ContentRoot); every load finishes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>Done on the next frame with PercentComplete 1.</summary>
        public static AsyncOperationHandle<object> InitializeAsync()
        {
            var op = new AsyncOp();
            EngineHost.NextFrame(() => op.Complete(null, true, true));
            return new AsyncOperationHandle<object>(op);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new AsyncOp();
            op.Load = () =>
            {
                // Only a string key is looked up here; any other key, such as an AssetReference,
                // gives null and a failed load, whereas Unity resolves those keys too.
                Object asset = EngineHost.LoadAsset(key as string, typeof(TObject));
                if (asset == null) Debug.LogError("UnityEngine.AddressableAssets.InvalidKeyException: No Location found for Key=" + key + ", Type=" + typeof(TObject));
                return (asset, asset != null);
            };
            EngineHost.NextFrame(() => op.Run(true));
            return new AsyncOperationHandle<TObject>(op);
        }

        /// <summary>Builds the registered scene on a later frame; Single mode first destroys the objects not kept by DontDestroyOnLoad.</summary>
        public static AsyncOperationHandle LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var op = new AsyncOp();
            string name = key as string;
            EngineHost.NextFrame(() =>
            {
                if (!EngineHost.HasScene(name))
                {
                    Debug.LogError("UnityEngine.AddressableAssets.InvalidKeyException: No Location found for Key=" + key + ", Type=UnityEngine.ResourceManagement.ResourceProviders.SceneInstance");
                    op.Complete(null, false, true);
                    return;
                }
                EngineHost.LoadScene(name, loadMode);
                // activateOnLoad and priority are ignored and Result stays null, whereas in Unity
                // the handle's result is a SceneInstance.
                op.Complete(null, true, true);
            });
            return new AsyncOperationHandle(op);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1,
        Failed = 2,
    }

    /// <summary>The shared state behind the handles.</summary>
    internal sealed class AsyncOp
    {
        internal bool IsDone;
        internal AsyncOperationStatus Status;
        internal object Result;
        internal Func<(object, bool)> Load;
        readonly List<(Delegate key, Action call)> m_handlers = new List<(Delegate, Action)>();

        internal void Run(bool fromFrame)
        {
            if (IsDone) return;
            (object result, bool ok) = Load();
            Complete(result, ok, fromFrame);
        }

        /// <summary>Completed handlers run now when the frame completes the load, or next frame when WaitForCompletion did.</summary>
        internal void Complete(object result, bool ok, bool fromFrame)
        {
            if (IsDone) return;
            IsDone = true;
            Result = result;
            Status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            var handlers = m_handlers.ToArray();
            m_handlers.Clear();
            foreach (var h in handlers)
            {
                if (fromFrame) h.call();
                else EngineHost.NextFrame(h.call);
            }
        }

        internal void AddHandler(Delegate key, Action call)
        {
            if (IsDone) EngineHost.NextFrame(call);
            else m_handlers.Add((key, call));
        }

        internal void RemoveHandler(Delegate key)
        {
            int i = m_handlers.FindIndex(h => Equals(h.key, key));
            if (i >= 0) m_handlers.RemoveAt(i);
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly AsyncOp m_op;

        internal AsyncOperationHandle(AsyncOp op) { m_op = op; }

        public bool IsDone { get { return m_op.IsDone; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1 in this stub, whereas Unity reports values in
        /// between while a load runs.
        /// </summary>
        public float PercentComplete { get { return m_op.IsDone ? 1f : 0f; } }
        public AsyncOperationStatus Status { get { return m_op.Status; } }
        public TObject Result { get { return m_op.Result is TObject r ? r : default(TObject); } }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; m_op.AddHandler(value, () => value(self)); }
            remove { m_op.RemoveHandler(value); }
        }

        /// <summary>Finishes a pending asset load at once.</summary>
        public TObject WaitForCompletion()
        {
            if (!m_op.IsDone && m_op.Load != null) m_op.Run(false);
            return Result;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) { return new AsyncOperationHandle(h.m_op); }
    }

    public struct AsyncOperationHandle
    {
        readonly AsyncOp m_op;

        internal AsyncOperationHandle(AsyncOp op) { m_op = op; }

        public bool IsDone { get { return m_op.IsDone; } }
        public float PercentComplete { get { return m_op.IsDone ? 1f : 0f; } }
        public AsyncOperationStatus Status { get { return m_op.Status; } }
        public object Result { get { return m_op.Result; } }

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; m_op.AddHandler(value, () => value(self)); }
            remove { m_op.RemoveHandler(value); }
        }
    }
}
