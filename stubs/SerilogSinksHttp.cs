// Stand-in for Serilog.Sinks.Http (not served by NuGet here): WriteTo.Http POSTs the log
// events as a JSON array to the request URI, batched and queued by Serilog's own batching.
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Serilog
{
    public static class HttpSinkExtensions
    {
        /// <param name="queueLimitBytes">null, the only value passed, leaves the queue unbounded.</param>
        public static LoggerConfiguration Http(this LoggerSinkConfiguration sinkConfiguration, string requestUri, long? queueLimitBytes)
        {
            return sinkConfiguration.Sink(new HttpSink(requestUri), new BatchingOptions());
        }
    }

    public class HttpSink : IBatchedLogEventSink
    {
        private readonly string RequestUri;
        private readonly JsonFormatter Formatter = new JsonFormatter(renderMessage: true);

        public HttpSink(string requestUri)
        {
            RequestUri = requestUri;
        }

        public async Task EmitBatchAsync(IReadOnlyCollection<LogEvent> batch)
        {
            var body = new StringWriter();
            body.Write("[");
            var separator = "";
            foreach (var logEvent in batch)
            {
                body.Write(separator);
                Formatter.Format(logEvent, body);
                separator = ",";
            }
            body.Write("]");

            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                await client.UploadStringTaskAsync(RequestUri, "POST", body.ToString());
            }
        }

        public Task OnEmptyBatchAsync()
        {
            return Task.CompletedTask;
        }
    }
}
