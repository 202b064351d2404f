using System;
using System.IO;
using UnityEngine;

namespace DebugUtils
{
    /// <summary>
    /// Writes log lines to a new file, Log/log_&lt;start time&gt;.txt under Application.persistentDataPath.
    /// Lines may be written from any thread; after Release they are dropped.
    /// </summary>
    public class LogWriter
    {
        private readonly object m_lock = new object();
        private StreamWriter m_writer;

        public LogWriter()
        {
            string folder = Path.Combine(Application.persistentDataPath, "Log");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt");
            m_writer = new StreamWriter(file, true);
            m_writer.AutoFlush = true;
        }

        public void WriteLog(string message)
        {
            lock (m_lock)
            {
                if (m_writer != null)
                {
                    m_writer.WriteLine(message);
                }
            }
        }

        public void Release()
        {
            lock (m_lock)
            {
                if (m_writer != null)
                {
                    m_writer.Dispose();
                    m_writer = null;
                }
            }
        }
    }
}
