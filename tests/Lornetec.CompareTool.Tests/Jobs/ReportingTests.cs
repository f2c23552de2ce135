/*
 * Checks that exceptions and usage events published through the process-wide pub-sub singletons
 * reach their processors and come out in the right form. Each test subscribes a handler that
 * forwards the event args to a processor taken from a fresh ProgramContainer. It captures the
 * output in memory, either a log4net MemoryAppender on the root logger or a telemetry channel that
 * records what is sent. The subscriptions and the changed global configuration are undone in
 * finally before any assertion, so a failing test leaves the singletons as it found them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Lornetec.AppInsights;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.ExceptionHandling;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    /// <summary>
    /// The pub-subs joined to their processors as App.InitializeLogging joins them.
    /// </summary>
    public class ReportingTests
    {
        [Fact]
        public void ReportedExceptionsAreLoggedByLevel()
        {
            using (var program = new ProgramContainer())
            {
                var processor = program.Get<ExceptionsProcessor>();
                // Each lambda adapts the pub-sub's EventArgs signature to the processor's
                // single-exception method; the fatal path hands over the exception cast with as.
                EventHandler<ExceptionEventArgs> error = (a, args) => processor.ProcessException(args.Exception);
                EventHandler<ExceptionEventArgs> fatal = (a, args) => processor.ProcessAccessViolationException(args.Exception as AccessViolationException);
                var log = new MemoryAppender();
                // The appender is added to the root of the repository that ExceptionsProcessor's
                // assembly logs to, so whatever logger it uses reports into the memory appender.
                var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(ExceptionsProcessor).Assembly);
                // log4net drops events from a hierarchy that is not marked configured, so the flag
                // is forced on here and the saved value is put back in finally.
                var configured = hierarchy.Configured;
                hierarchy.Root.AddAppender(log);
                hierarchy.Configured = true;
                ExceptionsPubSub.Instance.HandlingRequested += error;
                ExceptionsPubSub.Instance.HandlingAccessViolationRequested += fatal;
                try
                {
                    ExceptionsPubSub.Instance.RequestHandling(new InvalidOperationException("Reported"));
                    ExceptionsPubSub.Instance.RequestHandling(new AccessViolationException("Reported"));
                }
                finally
                {
                    // Unsubscribing matters because the pub-sub is a singleton; left attached,
                    // later tests would call into this container's processor after it is disposed.
                    ExceptionsPubSub.Instance.HandlingRequested -= error;
                    ExceptionsPubSub.Instance.HandlingAccessViolationRequested -= fatal;
                    hierarchy.Root.RemoveAppender(log);
                    hierarchy.Configured = configured;
                }

                // Only events carrying the two "Reported" exceptions are kept, since the root
                // appender may also catch unrelated log lines; the ordinary exception is expected
                // at ERROR and the access violation at FATAL, in publish order.
                Assert.Equal(new[] { "ERROR InvalidOperationException", "FATAL AccessViolationException" }, log.GetEvents()
                    .Where(e => e.ExceptionObject?.Message == "Reported").Select(e => e.Level + " " + e.ExceptionObject.GetType().Name));
            }
        }

        [Fact]
        public void UsageIsSentWithTheSystemInformationOnlyWhileStatisticsAreOn()
        {
            // The shared client's channel is swapped for the recording Channel, so sent telemetry
            // lands in a list instead of leaving the machine; the original is restored in finally.
            var configuration = TelemetryClientProvider.Client.TelemetryConfiguration;
            var channel = configuration.TelemetryChannel;
            var sent = new Channel();
            configuration.TelemetryChannel = sent;
            // Pinning the version makes the "Build Version" property predictable.
            VersionProvider.ReplaceCurrentLogic(() => "9.8.7");
            using (var program = new ProgramContainer())
            {
                var sender = program.Get<AppInsightsSender>();
                EventHandler<LoggingEventArgs> track = (a, args) => sender.ProcessLogging(args.LoggingDto);
                TrackInsightsPubSub.Instance.LoggingHandlingRequested += track;
                try
                {
                    var settings = program.Get<SettingsWindowViewModel>();
                    // This first launcher-open is tracked while statistics are off, so
                    // Assert.Single below expects it to be dropped and only the one after the
                    // switch to be sent.
                    TrackInsightsPubSub.Instance.TrackCustomRequest(LoggingDtoBuilder.BuildForLauncherOpen("Off"));
                    settings.SendUsageStatistics = true;
                    TrackInsightsPubSub.Instance.TrackCustomRequest(LoggingDtoBuilder.BuildForLauncherOpen("HotKey"));
                    settings.SendUsageStatistics = false;
                    // The system information reports no license, which is the "(none)" the sent
                    // event must carry in its License property.
                    Assert.Contains("License                  = (none)\r\n", program.Get<ISystemInfoProvider>().SystemInformation);
                }
                finally
                {
                    TrackInsightsPubSub.Instance.LoggingHandlingRequested -= track;
                    VersionProvider.RevertToDefaultLogic();
                    configuration.TelemetryChannel = channel;
                }

                // Exactly one item must have been sent, and it must be an EventTelemetry.
                var usage = Assert.IsType<EventTelemetry>(Assert.Single(sent.Items));
                Assert.Equal(new[] { "LauncherOpen", "HotKey", "(none)", "9.8.7" }, new[] { usage.Name,
                    usage.Properties["Source"], usage.Properties["License"], usage.Properties["Build Version"] });
            }
        }

        /// <summary>
        /// Records each item handed to Send; Flush and Dispose do nothing, so the items stay
        /// available for the assertions after the channel is swapped back.
        /// </summary>
        private sealed class Channel : ITelemetryChannel
        {
            public readonly List<ITelemetry> Items = new List<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => Items.Add(item);
            public void Flush() { }
            public void Dispose() { }
        }
    }
}
