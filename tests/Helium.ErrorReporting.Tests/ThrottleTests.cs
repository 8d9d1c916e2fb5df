/*
 * Checks that FingerprintThrottleCache passes each fingerprint once per window, tracks
 * fingerprints separately, and passes one again once its window ends.
 */
using System;
using System.Threading;
using Helium.ErrorReporting.Throttling;

namespace Helium.ErrorReporting.Tests
{
    public sealed class ThrottleTests
    {
        [Fact]
        public void Fingerprint_IsSuppressedWithinTheWindowOnly()
        {
            var throttle = new FingerprintThrottleCache(TimeSpan.FromMilliseconds(500));

            Assert.True(throttle.ShouldReport("a"));
            Assert.False(throttle.ShouldReport("a"));
            Assert.True(throttle.ShouldReport("b"));

            // 700 ms is past the 500 ms window, with margin.
            Thread.Sleep(700);

            Assert.True(throttle.ShouldReport("a"));
            Assert.False(throttle.ShouldReport("a"));
        }
    }
}
