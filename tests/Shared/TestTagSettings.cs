/*
 * Tag-library settings for tests: the user named "Default", a rating user id of -1, the system
 * temp folder, ";" as the WMA artist separator, and every switch off.
 */
using System.IO;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Tests.Shared
{
    /// <summary>
    /// Tag settings for the tests: the default user, no forced rating user.
    /// </summary>
    public sealed class TestTagSettings : IIMTagSettings
    {
        /// <summary>
        /// Starts null; a test that needs a user manager assigns one.
        /// </summary>
        public IUserManager UserManager { get; set; }
        public int ForceRatingUserId { get; set; } = -1;
        public string ActiveUserName { get; set; } = "Default";
        public bool IsDefaultUser { get; set; } = true;
        public bool ApplyUnmatchedRating { get; set; }
        public string TempPath { get; set; } = Path.GetTempPath();
        public bool PadTrackNumbersWithZeros { get; set; }
        public bool StoreITunesTags { get; set; }
        public bool SaveAPICDescInUnicode { get; set; }
        public string WmaArtistSeparator { get; set; } = ";";
        public bool SaveTaggingTime { get; set; }
        public bool OverrideReadOnlyAttributeOnSave { get; set; }
        public bool AvoidLoadingPictureData { get; set; }
    }
}
