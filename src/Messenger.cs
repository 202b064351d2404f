using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// String-keyed message system. Each message name keeps one multicast delegate; every listener of a
/// name must take the same argument types.
/// A broadcast calls the listeners registered when it starts: a listener added during a broadcast is
/// first called by the next one, and a listener removed during a broadcast is still called by it.
/// Listeners are kept across scene loads.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, Delegate> m_eventTable = new Dictionary<string, Delegate>();

    #region AddListener

    public static void AddListener(string eventType, Action handler)
    {
        if (OnListenerAdding(eventType, handler))
        {
            m_eventTable[eventType] = (Action)m_eventTable[eventType] + handler;
        }
    }

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        if (OnListenerAdding(eventType, handler))
        {
            m_eventTable[eventType] = (Action<T>)m_eventTable[eventType] + handler;
        }
    }

    public static void AddListener<T, U>(string eventType, Action<T, U> handler)
    {
        if (OnListenerAdding(eventType, handler))
        {
            m_eventTable[eventType] = (Action<T, U>)m_eventTable[eventType] + handler;
        }
    }

    public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler)
    {
        if (OnListenerAdding(eventType, handler))
        {
            m_eventTable[eventType] = (Action<T, U, V>)m_eventTable[eventType] + handler;
        }
    }

    public static void AddListener<T, U, V, X>(string eventType, Action<T, U, V, X> handler)
    {
        if (OnListenerAdding(eventType, handler))
        {
            m_eventTable[eventType] = (Action<T, U, V, X>)m_eventTable[eventType] + handler;
        }
    }

    #endregion

    #region RemoveListener

    public static void RemoveListener(string eventType, Action handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Action)m_eventTable[eventType] - handler);
        }
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Action<T>)m_eventTable[eventType] - handler);
        }
    }

    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Action<T, U>)m_eventTable[eventType] - handler);
        }
    }

    public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Action<T, U, V>)m_eventTable[eventType] - handler);
        }
    }

    public static void RemoveListener<T, U, V, X>(string eventType, Action<T, U, V, X> handler)
    {
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Action<T, U, V, X>)m_eventTable[eventType] - handler);
        }
    }

    #endregion

    #region Broadcast

    public static void Broadcast(string eventType)
    {
        // The delegate is read once: changes made by the listeners do not touch this call's list.
        Action callback = GetListeners<Action>(eventType);
        if (callback != null)
        {
            callback();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Action<T> callback = GetListeners<Action<T>>(eventType);
        if (callback != null)
        {
            callback(arg1);
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Action<T, U> callback = GetListeners<Action<T, U>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        Action<T, U, V> callback = GetListeners<Action<T, U, V>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2, arg3);
        }
    }

    public static void Broadcast<T, U, V, X>(string eventType, T arg1, U arg2, V arg3, X arg4)
    {
        Action<T, U, V, X> callback = GetListeners<Action<T, U, V, X>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2, arg3, arg4);
        }
    }

    #endregion

    /// <summary>
    /// Makes room for a listener. False (and an error in the log) when the name already holds
    /// listeners of another signature.
    /// </summary>
    private static bool OnListenerAdding(string eventType, Delegate listenerBeingAdded)
    {
        if (!m_eventTable.TryGetValue(eventType, out Delegate d))
        {
            m_eventTable.Add(eventType, null);
            return true;
        }
        if (d != null && d.GetType() != listenerBeingAdded.GetType())
        {
            Debug.LogError(string.Format("Messenger: listener of type {0} can't be added to \"{1}\", whose listeners are {2}",
                listenerBeingAdded.GetType().Name, eventType, d.GetType().Name));
            return false;
        }
        return true;
    }

    /// <summary>
    /// False when there is nothing to remove; an error in the log when the signature differs.
    /// </summary>
    private static bool OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
    {
        if (!m_eventTable.TryGetValue(eventType, out Delegate d) || d == null)
        {
            return false;
        }
        if (d.GetType() != listenerBeingRemoved.GetType())
        {
            Debug.LogError(string.Format("Messenger: listener of type {0} can't be removed from \"{1}\", whose listeners are {2}",
                listenerBeingRemoved.GetType().Name, eventType, d.GetType().Name));
            return false;
        }
        return true;
    }

    private static void OnListenerRemoved(string eventType, Delegate rest)
    {
        if (rest == null)
        {
            m_eventTable.Remove(eventType);
        }
        else
        {
            m_eventTable[eventType] = rest;
        }
    }

    /// <summary>
    /// The listeners of a name as the given signature; null when there are none, or (logged) when
    /// they take other arguments.
    /// </summary>
    private static D GetListeners<D>(string eventType) where D : Delegate
    {
        if (!m_eventTable.TryGetValue(eventType, out Delegate d) || d == null)
        {
            return null;
        }
        D callback = d as D;
        if (callback == null)
        {
            Debug.LogError(string.Format("Messenger: broadcast of \"{0}\" as {1}, but its listeners are {2}",
                eventType, typeof(D).Name, d.GetType().Name));
        }
        return callback;
    }
}
