using System;

namespace ZalvaNor.Game
{
    public static class GameTimeUtil
    {
        /// <summary>
        /// Now, in seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetUnixTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Now, local time.
        /// </summary>
        public static DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }
    }
}
