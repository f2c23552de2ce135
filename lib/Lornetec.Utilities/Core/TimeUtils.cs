using System;

namespace Lornetec.Utilities.Core
{
    public static class TimeUtils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Time from the Unix time (seconds) to now; negative when the Unix time lies in the future.
        /// </summary>
        public static TimeSpan SinceUnixTime(DateTime now, long unixTime)
        {
            return now - UnixEpoch.AddSeconds(unixTime);
        }
    }
}
