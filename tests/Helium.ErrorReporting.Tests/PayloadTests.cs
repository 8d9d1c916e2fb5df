/*
 * Checks the reporting path around the payload. HttpReportingService builds, throttles and posts a
 * payload; ExceptionReportPayloadBuilder trims values to their limits;
 * ExceptionReportPayloadValidator rejects values outside them; and the factory checks its options.
 * RecordingHandler takes the network's place, so the posted bodies can be read back with the
 * payload's own JSON context. Context is shared, and tests derive changed copies of it with
 * "with".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Helium.ErrorReporting;
using Helium.ErrorReporting.Configuration;
using Helium.ErrorReporting.Throttling;

namespace Helium.ErrorReporting.Tests
{
    public sealed class PayloadTests
    {
        /// <summary>
        /// The validator must know this ApplicationName. The lower-case variant is rejected in
        /// Validator_RejectsPayloadsOutsideTheLimits.
        /// </summary>
        private static readonly ExceptionReportContext Context = new ExceptionReportContext
        {
            ApplicationName = "Helium App",
            ApplicationVersion = "18.0.0",
            Environment = "Production",
        };

        private static Exception Thrown()
        {
            try
            {
                // The exception is thrown and caught so it carries a stack trace and an inner
                // exception for the summary.
                throw new InvalidOperationException("boom", new FormatException("bad number"));
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        private sealed class RecordingHandler : HttpMessageHandler
        {
            public List<string> Bodies { get; } = new List<string>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Each request body is recorded and answered with Accepted, so every post counts
                // as sent.
                Bodies.Add(await request.Content.ReadAsStringAsync(cancellationToken));
                return new HttpResponseMessage(HttpStatusCode.Accepted);
            }
        }

        [Fact]
        public async Task HttpReporting_PostsAValidPayloadOncePerCoolDown()
        {
            var handler = new RecordingHandler();
            // The 15-minute window outlasts the test, so the second report of the same exception
            // falls inside it.
            var service = new HttpReportingService(new HttpClient(handler), new Uri("http://127.0.0.1/ingest"),
                new FingerprintThrottleCache(TimeSpan.FromMinutes(15)));
            var exception = Thrown();

            await service.ReportExceptionAsync(exception, Context);
            await service.ReportExceptionAsync(exception, Context);

            // There is one body for two calls, because the second call has the same fingerprint
            // within the window.
            var body = Assert.Single(handler.Bodies);
            var payload = JsonSerializer.Deserialize(body, ExceptionReportJsonContext.Default.ExceptionReportPayload);
            Assert.True(ExceptionReportPayloadValidator.IsValid(payload, out var error), error);
            Assert.Equal("System.InvalidOperationException", payload.ExceptionTypeFullName);
            Assert.True(payload.HasStackTrace);
            // The inner exception is summarized as its short type name and message.
            Assert.Equal("FormatException: bad number", payload.InnerExceptionSummary);
        }

        [Fact]
        public void Builder_CapsOverlongValuesToWhatTheValidatorAccepts()
        {
            // 60 tags with 71- or 72-character keys and 600-character values, a 600-character
            // machine name, and a 30003-character log tail that starts with "old".
            var tags = Enumerable.Range(0, 60).ToDictionary(i => new string('k', 70) + i, i => new string('v', 600));
            var context = Context with { Tags = tags, MachineName = new string('m', 600), LogTail = "old" + new string('x', 30000) };

            var payload = ExceptionReportPayloadBuilder.Build(new Exception(new string('e', 5000)), context, 5, 3);

            Assert.True(ExceptionReportPayloadValidator.IsValid(payload, out var error), error);
            // The log tail is cut to 30000 characters from the front, keeping the end and dropping
            // "old". A tail of 30001 fails validation below.
            Assert.Equal(30000, payload.LogTail.Length);
            Assert.DoesNotContain("old", payload.LogTail);
            // The 5000-character message is cut to 4000.
            Assert.Equal(4000, payload.Message.Length);
            // An Exception that was never thrown has no stack trace.
            Assert.False(payload.HasStackTrace);
        }

        /// <summary>
        /// Each row pairs one change with the exact error text the validator must return.
        /// </summary>
        public static TheoryData<string, string> Rejected => new TheoryData<string, string>
        {
            { "app", "Unknown ApplicationName." },
            { "fingerprint", "Invalid fingerprint." },
            { "type", "ExceptionTypeFullName is required." },
            { "logtail", "A field exceeds its maximum length." },
            { "tags", "Tags exceed their limits." },
        };

        [Theory]
        [MemberData(nameof(Rejected))]
        public void Validator_RejectsPayloadsOutsideTheLimits(string change, string expected)
        {
            var payload = ExceptionReportPayloadBuilder.Build(Thrown(), Context, 5, 3);
            // Each case breaks one rule on an otherwise valid payload: the application name's
            // case, an upper-case fingerprint, an empty type, a log tail one over the limit, or a
            // 65-character tag key.
            payload = change switch
            {
                "app" => payload with { ApplicationName = "helium app" },
                "fingerprint" => payload with { Fingerprint = payload.Fingerprint.ToUpperInvariant() },
                "type" => payload with { ExceptionTypeFullName = "" },
                "logtail" => payload with { LogTail = new string('x', 30001) },
                _ => payload with { Tags = new Dictionary<string, string> { { new string('k', 65), "v" } } },
            };

            Assert.False(ExceptionReportPayloadValidator.IsValid(payload, out var error));
            Assert.Equal(expected, error);
        }

        [Fact]
        public void Factory_RefusesAzureTableWithoutAnEndpoint()
        {
            var options = new ExceptionReportingOptions
            {
                Provider = ExceptionReportingProvider.AzureTable,
                AzureTable = new AzureTableReportingOptions { TableEndpointWithSas = " ", ConnectionString = null },
            };

            // A blank endpoint with no connection string gives AzureTable nothing to connect to,
            // so Create must throw rather than build a service.
            Assert.Throws<InvalidOperationException>(() => ExceptionReportingServiceFactory.Create(options));
        }
    }
}
