// Stand-in for Sentry.Serilog (not served by NuGet here); it hands on to the served Sentry SDK.
// The sink initialises the SDK with its options; an event at or above MinimumEventLevel is
// captured as a Sentry event, one at or above MinimumBreadcrumbLevel becomes a breadcrumb.
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using System;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    public class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions Options;
        private readonly IDisposable Sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            Options = options;
            Sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            if (logEvent.Level >= Options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception)
                {
                    Message = message,
                    Level = (SentryLevel)Math.Max(0, (int)logEvent.Level - 1)
                });
            }
            if (logEvent.Level >= Options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)Math.Max(-1, (int)logEvent.Level - 2));
            }
        }

        public void Dispose()
        {
            Sdk.Dispose();
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration sinkConfiguration, Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions(options);
            var minimumLevel = options.MinimumEventLevel < options.MinimumBreadcrumbLevel ? options.MinimumEventLevel : options.MinimumBreadcrumbLevel;
            return sinkConfiguration.Sink(new SentrySink(options), minimumLevel);
        }
    }
}
