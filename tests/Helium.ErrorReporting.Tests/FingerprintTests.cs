/*
 * Checks how ExceptionFingerprinter reduces an exception to a hex fingerprint. The fingerprint
 * depends on the throw site and type rather than the message text, falls back to the message when
 * there is no usable stack, and counts inner exceptions only to a given depth. The two helpers
 * throw and catch the same type from different methods, so only their stacks differ.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Helium.ErrorReporting;
using Helium.ErrorReporting.Fingerprinting;

namespace Helium.ErrorReporting.Tests
{
    public sealed class FingerprintTests
    {
        /// <summary>
        /// Without NoInlining the JIT could fold this method into its caller, and the two throw
        /// sites would no longer be separate frames on the stack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Exception ThrowFromLoad(string message)
        {
            try
            {
                throw new InvalidOperationException(message);
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Exception ThrowFromSave(string message)
        {
            try
            {
                throw new InvalidOperationException(message);
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        [Fact]
        public void SameThrowSite_GivesTheSameFingerprint_OtherSiteADifferentOne()
        {
            // The message text differs between first and again, but the fingerprint does not. The
            // last argument is the inner-exception depth.
            var first = ExceptionFingerprinter.Compute(ThrowFromLoad("file a.mp3 missing"), 5, 3);
            var again = ExceptionFingerprinter.Compute(ThrowFromLoad("file b.mp3 missing"), 5, 3);
            var otherSite = ExceptionFingerprinter.Compute(ThrowFromSave("file a.mp3 missing"), 5, 3);

            // The fingerprint is always 64 lower-case hex digits. The validator in PayloadTests
            // rejects the upper-case form.
            Assert.Matches("^[0-9a-f]{64}$", first);
            Assert.Equal(first, again);
            Assert.NotEqual(first, otherSite);
            // The type-and-message variant ignores the stack, so the two throw sites give the same
            // value.
            Assert.Equal(
                ExceptionFingerprinter.ComputeTypeAndMessageOnly(ThrowFromLoad("x"), 3),
                ExceptionFingerprinter.ComputeTypeAndMessageOnly(ThrowFromSave("x"), 3));
        }

        [Fact]
        public void StackWithoutUsableFrames_FingerprintFollowsTheMessage()
        {
            // A report message is never thrown, so it has no frames and its text decides the
            // fingerprint. Severity plays no part.
            var warning = new ExceptionReportMessage("disk full", ExceptionReportSeverity.Warning);

            Assert.Equal(ExceptionFingerprinter.Compute(warning, 5, 3),
                ExceptionFingerprinter.Compute(new ExceptionReportMessage("disk full", ExceptionReportSeverity.Error), 5, 3));
            Assert.NotEqual(ExceptionFingerprinter.Compute(warning, 5, 3),
                ExceptionFingerprinter.Compute(new ExceptionReportMessage("disk empty", ExceptionReportSeverity.Warning), 5, 3));
        }

        [Fact]
        public void NormalizeStackTrace_DropsLocationsAndFrameworkFramesAndKeepsTheTopFrames()
        {
            const string Stack =
                "   at System.Number.ThrowFormatException(ReadOnlySpan`1 value)\n" +
                "   at Helium.Tags.Reader.Load(String path) in C:\\Build (x86)\\Reader.cs:line 12\n" +
                "--- End of stack trace from previous location ---\n" +
                "   at Helium.Tags.Scanner.Scan() in /src/Scanner.cs:line 40\n" +
                "   at Helium.App.Main()";

            // The System frame is dropped and every " in path:line" suffix is cut, even with
            // spaces and parentheses in the path. The separator line is skipped, and the limit of
            // 2 keeps the first two remaining frames, so App.Main falls off.
            Assert.Equal("Helium.Tags.Reader.Load(String path)\nHelium.Tags.Scanner.Scan()",
                ExceptionFingerprinter.NormalizeStackTrace(Stack, 2));
            // A stack of only System and Microsoft frames normalizes to an empty string.
            Assert.Equal(string.Empty, ExceptionFingerprinter.NormalizeStackTrace(
                "   at System.Int32.Parse(String s)\n   at Microsoft.Extensions.Host.Run()", 5));
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void InnerExceptions_CountOnlyUpToTheDepth(int maxInnerExceptionDepth, bool same)
        {
            var first = new Exception("outer", new ArgumentException("inner"));
            var second = new Exception("outer", new FormatException("inner"));

            // Depth 1 takes in the inner exceptions, whose types differ, so the fingerprints
            // differ. Depth 0 ignores them, so the two outer exceptions match.
            Assert.Equal(same, ExceptionFingerprinter.Compute(first, 5, maxInnerExceptionDepth)
                == ExceptionFingerprinter.Compute(second, 5, maxInnerExceptionDepth));
        }
    }
}
