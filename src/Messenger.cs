using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messages by name. The listeners of a name are kept as one delegate, so they all take the same
/// arguments. A broadcast reads that delegate once and calls it: a listener added during it is first
/// called by the next broadcast, and one removed during it is still called by this one.
/// Listeners are kept across scene loads.
/// </summary>
public static class Messenger
{
    private static readonly Dictionary<string, Delegate> m_listeners = new Dictionary<string, Delegate>();

    public static void AddListener(string message, Action listener)
    {
        Add(message, listener);
    }

    public static void AddListener<T1>(string message, Action<T1> listener)
    {
        Add(message, listener);
    }

    public static void AddListener<T1, T2>(string message, Action<T1, T2> listener)
    {
        Add(message, listener);
    }

    public static void AddListener<T1, T2, T3>(string message, Action<T1, T2, T3> listener)
    {
        Add(message, listener);
    }

    public static void AddListener<T1, T2, T3, T4>(string message, Action<T1, T2, T3, T4> listener)
    {
        Add(message, listener);
    }

    public static void RemoveListener(string message, Action listener)
    {
        Remove(message, listener);
    }

    public static void RemoveListener<T1>(string message, Action<T1> listener)
    {
        Remove(message, listener);
    }

    public static void RemoveListener<T1, T2>(string message, Action<T1, T2> listener)
    {
        Remove(message, listener);
    }

    public static void RemoveListener<T1, T2, T3>(string message, Action<T1, T2, T3> listener)
    {
        Remove(message, listener);
    }

    public static void RemoveListener<T1, T2, T3, T4>(string message, Action<T1, T2, T3, T4> listener)
    {
        Remove(message, listener);
    }

    public static void Broadcast(string message)
    {
        Listeners<Action>(message)?.Invoke();
    }

    public static void Broadcast<T1>(string message, T1 arg1)
    {
        Listeners<Action<T1>>(message)?.Invoke(arg1);
    }

    public static void Broadcast<T1, T2>(string message, T1 arg1, T2 arg2)
    {
        Listeners<Action<T1, T2>>(message)?.Invoke(arg1, arg2);
    }

    public static void Broadcast<T1, T2, T3>(string message, T1 arg1, T2 arg2, T3 arg3)
    {
        Listeners<Action<T1, T2, T3>>(message)?.Invoke(arg1, arg2, arg3);
    }

    public static void Broadcast<T1, T2, T3, T4>(string message, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        Listeners<Action<T1, T2, T3, T4>>(message)?.Invoke(arg1, arg2, arg3, arg4);
    }

    private static void Add(string message, Delegate listener)
    {
        m_listeners.TryGetValue(message, out Delegate listeners);
        if (Matches(message, listeners, listener.GetType()))
        {
            m_listeners[message] = Delegate.Combine(listeners, listener);
        }
    }

    /// <summary>Removing a listener that is not there does nothing; a name left without listeners goes.</summary>
    private static void Remove(string message, Delegate listener)
    {
        if (m_listeners.TryGetValue(message, out Delegate listeners) && Matches(message, listeners, listener.GetType()))
        {
            Delegate rest = Delegate.Remove(listeners, listener);
            if (rest == null)
            {
                m_listeners.Remove(message);
            }
            else
            {
                m_listeners[message] = rest;
            }
        }
    }

    /// <summary>The listeners of a name, or null when it has none or they take other arguments.</summary>
    private static D Listeners<D>(string message) where D : Delegate
    {
        m_listeners.TryGetValue(message, out Delegate listeners);
        return Matches(message, listeners, typeof(D)) ? (D)listeners : null;
    }

    /// <summary>False, with an error in the log, when the name's listeners are of another type.</summary>
    private static bool Matches(string message, Delegate listeners, Type type)
    {
        if (listeners == null || listeners.GetType() == type)
        {
            return true;
        }
        Debug.LogError(string.Format("Messenger: \"{0}\" has listeners of type {1}, not {2}", message, listeners.GetType().Name, type.Name));
        return false;
    }
}
