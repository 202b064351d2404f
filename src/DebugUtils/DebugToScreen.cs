/*
 * Keeps one shared instance holding the newest posted messages. PostException hands each message
 * to that instance. The instance drops the message until RegisterHandler has run; otherwise it
 * queues it under a lock and trims the oldest, so at most MaxMessages remain.
 */
using System.Collections.Generic;

namespace DebugUtils
{
    /// <summary>
    /// The errors shown on the screen: the last MaxMessages posted after RegisterHandler. Messages may
    /// be posted from any thread.
    /// </summary>
    public class DebugToScreen
    {
        private const int MaxMessages = 10;

        private static readonly DebugToScreen s_instance = new DebugToScreen();

        public static DebugToScreen Instance
        {
            get { return s_instance; }
        }

        private readonly Queue<string> m_messages = new Queue<string>();
        private bool m_registered;

        public void RegisterHandler()
        {
            m_registered = true;
        }

        public static void PostException(string message)
        {
            s_instance.Post(message);
        }

        private void Post(string message)
        {
            lock (m_messages)
            {
                if (!m_registered)
                {
                    return;
                }
                m_messages.Enqueue(message);
                // With MaxMessages 10, an eleventh post makes the count 11, and one Dequeue
                // removes the first message.
                while (m_messages.Count > MaxMessages)
                {
                    m_messages.Dequeue();
                }
            }
        }
    }
}
