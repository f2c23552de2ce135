/*
 * Gives the current UTC time, read afresh from the system on each access.
 */
using System;

namespace Lornetec.Utilities.Core
{
    public static class DateTimeProvider
    {
        public static DateTime UtcNow => DateTime.UtcNow;
    }
}
