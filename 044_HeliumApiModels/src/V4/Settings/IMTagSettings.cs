/*
 * Tag-handling settings implementing IIMTagSettings, built from a user manager and the current
 * user. The user identity members read through the stored user object on every access, so they
 * follow that object rather than a snapshot taken at construction. The other members are flags and
 * strings set by callers, or get-only values with no initializer that read as false or null.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using Streamer.Models.Api;

namespace Helium.Api.Models.V4.Settings
{
    public class IMTagSettings : IIMTagSettings
    {
        /// <summary>
        /// Must be non-null before ActiveUserName, ActiveUserId or IsDefaultUser are read, because
        /// each of them dereferences it.
        /// </summary>
        private readonly IHeliumUser _heliumUser;
        
        public IMTagSettings(IUserManager userManager, IHeliumUser currentUser)
        {
            _heliumUser = currentUser;
            UserManager = userManager;
        }

        public bool SaveAsId3v23 { get; }

        public int ForceRatingUserId { get; set; }

        public string ActiveUserName => _heliumUser.Username;

        public int ActiveUserId => _heliumUser.Id;

        /// <summary>
        /// True only when the current user's Id is exactly 1. Any other Id, including 0, gives
        /// false.
        /// </summary>
        public bool IsDefaultUser => _heliumUser.Id == 1;

        public bool ApplyUnmatchedRating { get; set; }

        public bool SaveAPICDescInUnicode { get; set; }

        public bool StoreITunesTags { get; set; }

        public string ActiveAudioFile { get; set; }

        public string WmaArtistSeparator { get; set; }

        public bool PadTrackNumbersWithZeros { get; set; }

        public bool ForceClearWaveIntergerTags { get; set; }

        public bool UpdateFileTimeOnSave { get; set; }
        
        public bool RemoveExistingVorbisFieldsOnSave { get; set; }

        public bool ForceSaveGainTags { get; set; }

        public bool SaveTaggingTime { get; set; }

        public bool ForceClearSubtracks { get; set; }

        public bool SaveVorbisArtistsSeparated { get; set; }

        public bool OverrideReadOnlyAttributeOnSave { get; set; }
        
        /// <summary>
        /// Set by the constructor but publicly settable, so it can be replaced after construction.
        /// </summary>
        public IUserManager UserManager { get; set; }

        public bool AvoidLoadingPictureData { get; set; }

        public string TempPath { get; }

        public bool UseOldOggReader { get; }

        public Dictionary<ReleaseTypes, string> ReleaseTypeMapper { get; }

        public bool FallbackYear { get; }

        public bool ConvertTdrcToTyer { get; }

        public bool SaveInCompatibleID3v2Mode { get; set; }

        public bool ReadAlbumArtistFromTPE2 { get; set; }

        public bool UseSegmentedOggReader { get; }

        public bool SaveBpmAsInt { get; }

        public bool ClearId3v1 { get; }

        public bool DoNotClearApeTagsWhenSavingId3v2 { get; }
    }
}
