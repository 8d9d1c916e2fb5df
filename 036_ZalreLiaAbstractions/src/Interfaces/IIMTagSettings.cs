namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// Options the tag readers and writers follow.
    /// </summary>
    public interface IIMTagSettings
    {
        IUserManager UserManager { get; }

        /// <summary>
        /// Id of the user whose rating is read and written; -1 for the active user.
        /// </summary>
        int ForceRatingUserId { get; }
        string ActiveUserName { get; }
        bool IsDefaultUser { get; }
        bool ApplyUnmatchedRating { get; }

        string TempPath { get; }
        bool PadTrackNumbersWithZeros { get; }
        bool StoreITunesTags { get; }
        bool SaveAPICDescInUnicode { get; }
        string WmaArtistSeparator { get; }
        bool SaveTaggingTime { get; }
        bool OverrideReadOnlyAttributeOnSave { get; }
        bool AvoidLoadingPictureData { get; }
    }
}
