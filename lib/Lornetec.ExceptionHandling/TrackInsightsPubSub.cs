/*
 * Senders call TrackCustomRequest or RefreshSystemInfo on the shared Instance, and each call
 * raises the matching event for whoever has subscribed.
 */
using System;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Carries usage events and system-info refresh requests to the telemetry sender.
    /// </summary>
    public class TrackInsightsPubSub
    {
        public static TrackInsightsPubSub Instance { get; } = new TrackInsightsPubSub();

        public event EventHandler<LoggingEventArgs> LoggingHandlingRequested;

        public event EventHandler RefreshSystemInfoRequested;

        public void TrackCustomRequest(LoggingDto dto)
        {
            // Handlers run synchronously on the caller's thread. With no subscriber, the event is
            // simply dropped.
            LoggingHandlingRequested?.Invoke(this, new LoggingEventArgs(dto));
        }

        public void RefreshSystemInfo()
        {
            RefreshSystemInfoRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    public class LoggingEventArgs : EventArgs
    {
        public LoggingEventArgs(LoggingDto loggingDto)
        {
            LoggingDto = loggingDto;
        }

        public LoggingDto LoggingDto { get; }
    }
}
