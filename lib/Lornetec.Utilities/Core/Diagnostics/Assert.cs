/*
 * Checks a run-time condition, throwing InvalidOperationException with the given message when it
 * is false.
 */
using System;

namespace Lornetec.Utilities.Core.Diagnostics
{
    public static class Assert
    {
        public static void That(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }
}
