using System;
using System.Collections.Generic;

namespace Tetris
{
    /// <summary>
    /// The mini-game's events. GameManager makes one for each copy of the game, so the listeners
    /// go with the copy that registered them.
    /// </summary>
    public class EventManager
    {
        private Dictionary<UIEvent, List<Action<object>>> m_listeners = new Dictionary<UIEvent, List<Action<object>>>();

        /// <summary>
        /// PlayPanel listens again at the start of every round, so a handler that is already
        /// registered for the event is not added twice. The owner is not kept: the listeners end
        /// with the game's copy.
        /// </summary>
        public void Listen(UIEvent evt, Action<object> handler, object owner)
        {
            List<Action<object>> handlers;
            if (!m_listeners.TryGetValue(evt, out handlers))
            {
                handlers = new List<Action<object>>();
                m_listeners.Add(evt, handlers);
            }

            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Calls the handlers of the event at once, in the order they were registered.
        /// </summary>
        public void Fire(UIEvent evt, object arg)
        {
            List<Action<object>> handlers;
            if (!m_listeners.TryGetValue(evt, out handlers))
            {
                return;
            }

            // By index: a handler may listen to the same event while it runs.
            for (int i = 0; i < handlers.Count; i++)
            {
                handlers[i](arg);
            }
        }
    }
}
