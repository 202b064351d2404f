// Stand-in for the Unity engine (not the engine): Component, Behaviour, MonoBehaviour (messages are sent by
// EngineHost), ScriptableObject and the coroutine types.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        internal override string GetObjectName() { return m_gameObject.name; }
        internal override void SetObjectName(string value) { m_gameObject.name = value; }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public bool TryGetComponent<T>(out T component) { return m_gameObject.TryGetComponent(out component); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        /// <summary>A disabled behaviour gets no Update/LateUpdate; switching it sends OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb) EngineHost.RefreshEnabled(mb);
            }
        }

        /// <summary>
        /// Internal in this stub, so code outside the assembly cannot read it, while Unity's
        /// Behaviour.isActiveAndEnabled is public.
        /// </summary>
        internal bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnabled;          // OnEnable sent, OnDisable not yet
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now, then once per frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    /// <summary>
    /// An empty class here: Unity's ScriptableObject also has the static CreateInstance methods,
    /// which this stub does not provide.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        float m_resumeAt = -1f;         // scaled Time.time at which a WaitForSeconds ends
        Coroutine m_waitFor;
        AsyncOperation m_waitOp;
        int m_stepFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal void Stop()
        {
            m_done = true;
            m_stack.Clear();
        }

        internal bool Ready { get { return !m_done && Time.frameCount > m_stepFrame && Time.time >= m_resumeAt && (m_waitFor == null || m_waitFor.m_done) && (m_waitOp == null || m_waitOp.isDone); } }

        /// <summary>Advances the routine to its next yield.</summary>
        internal void Step()
        {
            m_resumeAt = -1f;
            m_waitFor = null;
            m_waitOp = null;
            m_stepFrame = Time.frameCount;
            while (m_stack.Count > 0 && !m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    break;
                }
                if (m_done) break;
                if (!more) { m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                if (y is WaitForSeconds w) m_resumeAt = Time.time + w.m_seconds;
                else if (y is Coroutine c) m_waitFor = c;
                else if (y is AsyncOperation op) m_waitOp = op;
                return;
            }
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }
    }
}
