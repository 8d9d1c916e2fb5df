/*
 * Saves Last.fm and ListenBrainz logins, then reopens the settings to see that they were kept. It
 * clears both and reopens again to check the cleared values, using a fresh repository for every
 * read, as a later start would.
 */
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Job: the options' Last.fm and ListenBrainz pages sign the user in (login saved) and out (ClearLastFm /
    /// ClearListenBrainz), and a later start reads what was saved.
    /// </summary>
    public class ServiceSettingsTests
    {
        /// <summary>
        /// Every repository the test opens acts for the same user id, 1.
        /// </summary>
        private sealed class FirstUser : ICurrentUser
        {
            public int UserId => 1;
        }

        [Fact]
        public void SignOut_ClearsTheSavedLoginsForTheNextStart()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();

            var settings = Open(db);
            settings.UseLastFm = true;
            settings.LastFmSession = "session-key";
            settings.LastFmUser = "listener";
            settings.UseListenBrainz = true;
            settings.ListenBrainzToken = "token";
            settings.ListenBrainzUser = "listener";
            // Saved here so that the separate repository opened next can read the values back.
            settings.SaveSettings();

            var signedIn = Open(db);
            Assert.True(signedIn.UseLastFm);
            Assert.Equal("session-key", signedIn.LastFmSession);
            Assert.Equal("token", signedIn.ListenBrainzToken);

            signedIn.ClearLastFm();
            // Neither clear is followed by SaveSettings, so each must store its change itself for
            // the next Open to see it.
            signedIn.ClearListenBrainz();

            var signedOut = Open(db);
            Assert.False(signedOut.UseLastFm);
            Assert.Equal(string.Empty, signedOut.LastFmSession);
            Assert.Equal(string.Empty, signedOut.LastFmUser);
            Assert.False(signedOut.UseListenBrainz);
            Assert.Equal(string.Empty, signedOut.ListenBrainzToken);
        }

        private static ServiceSettingsRepository Open(TestDatabase db)
        {
            return new ServiceSettingsRepository(new Connection(db.ConnectionData, db.Props), null, new FirstUser(),
                new DatabaseHelpers(db.ConnectionData), new TestLogging());
        }
    }
}
