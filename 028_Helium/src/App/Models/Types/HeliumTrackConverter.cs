/*
 * Converts Helium's library models into the NeonScripting types that user scripts and general
 * plug-ins receive, using extension methods. The track converter copies each property one to one.
 * If reading the source fails, it returns a fresh default NeonScriptTrack, so callers always get
 * an object back. The album and artist converters also copy field by field, but they replace null
 * text fields with empty strings. They have no exception guard, so a null album or artist throws
 * to the caller. A property added to a script type stays at its default until an assignment is
 * added here.
 */
using Helium.Abstractions.Interfaces.Models;
using NeonScripting.Models;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// Holds no state; each method builds a new script object from its argument and keeps no
    /// reference to it, so later changes to the script object do not reach the library model
    /// through this class.
    /// </summary>
    public static class HeliumTrackConverter
    {
        /// <summary>
        /// Extension method on INeonTrack that returns a NeonScriptTrack with every listed property
        /// copied as-is. Unlike the album and artist converters below, it does no null-to-empty
        /// substitution, so null strings reach the script unchanged. Because it never throws, a
        /// caller cannot tell a failed copy from a track whose values are simply defaults.
        /// </summary>
        public static NeonScriptTrack ToScriptTrack(this INeonTrack neonTrack)
        {
            // The guard covers every property read below. For example, calling this on a null
            // INeonTrack throws a NullReferenceException at the first read (Rating); that is
            // caught here and turned into the fallback below instead of reaching the caller.
            try
            {
                // The object initializer assigns to a hidden temporary, and scriptTrack is only
                // set once all assignments have finished. If any getter throws partway through,
                // the half-filled object is discarded rather than returned.
                var scriptTrack = new NeonScriptTrack
                {
                    Rating = neonTrack.Rating,
                    IsFavourite = neonTrack.IsFavourite,
                    DetailId = neonTrack.DetailId,
                    AlbumId = neonTrack.AlbumId,
                    Artist = neonTrack.Artist,
                    Album = neonTrack.Album,
                    Title = neonTrack.Title,
                    Genre = neonTrack.Genre,
                    Filename = neonTrack.Filename,
                    Path = neonTrack.Path,
                    Subtitle = neonTrack.Subtitle,
                    Remix = neonTrack.Remix,
                    RecordingYear = neonTrack.RecordingYear,
                    Songlength = neonTrack.Songlength,
                    Filesize = neonTrack.Filesize,
                    Bpm = neonTrack.Bpm,
                    Tags = neonTrack.Tags,
                    CurrentTrack = neonTrack.CurrentTrack,
                    TotalTracks = neonTrack.TotalTracks,
                    CurrentCd = neonTrack.CurrentCd,
                    TotalCds = neonTrack.TotalCds,
                    VbrCbr = neonTrack.VbrCbr,
                    Bitrate = neonTrack.Bitrate,
                    Frequency = neonTrack.Frequency,
                    Tempo = neonTrack.Tempo,
                    Mood = neonTrack.Mood,
                    Preference = neonTrack.Preference,
                    Situation = neonTrack.Situation,
                    ArtistSortOrder = neonTrack.ArtistSortOrder,
                    TitleSortOrder = neonTrack.TitleSortOrder,
                    AlbumSortOrder = neonTrack.AlbumSortOrder,
                    ItemType = neonTrack.ItemType,
                    Comment = neonTrack.Comment,
                    Composer = neonTrack.Composer,
                    Copyright = neonTrack.Copyright,
                    EncodedBy = neonTrack.EncodedBy,
                    Media = neonTrack.Media,
                    Produced = neonTrack.Produced,
                    Publisher = neonTrack.Publisher,
                    ReleaseYear = neonTrack.ReleaseYear,
                    SoftwareSettings = neonTrack.SoftwareSettings,
                    Lyricist = neonTrack.Lyricist,
                    AlbumSubtitle = neonTrack.AlbumSubtitle,
                    Language = neonTrack.Language,
                    OrgArtist = neonTrack.OrgArtist,
                    OrgTitle = neonTrack.OrgTitle,
                    OrgLyricist = neonTrack.OrgLyricist,
                    OrgYear = neonTrack.OrgYear,
                    Pics = neonTrack.Pics,
                    BandOrchestra = neonTrack.BandOrchestra,
                    Conductor = neonTrack.Conductor,
                    ParentDetailId = neonTrack.ParentDetailId,
                    MixMaster = neonTrack.MixMaster,
                    SongOffset = neonTrack.SongOffset,
                    ParentCurrentTrack = neonTrack.ParentCurrentTrack,
                    AlbumArtist = neonTrack.AlbumArtist,
                    Custom1 = neonTrack.Custom1,
                    Custom2 = neonTrack.Custom2,
                    Custom3 = neonTrack.Custom3,
                    Custom4 = neonTrack.Custom4,
                    Custom5 = neonTrack.Custom5,
                    Custom6 = neonTrack.Custom6,
                    Custom7 = neonTrack.Custom7,
                    Custom8 = neonTrack.Custom8,
                    Custom9 = neonTrack.Custom9,
                    Custom10 = neonTrack.Custom10,
                    Obscure = neonTrack.Obscure,
                    Isrc = neonTrack.Isrc,
                    InitialKey = neonTrack.InitialKey,
                    PlayCounter = neonTrack.PlayCounter,
                    AcoustId = neonTrack.AcoustId,
                    IgnoreChanges = neonTrack.IgnoreChanges,
                    AlbumArtistSortOrder = neonTrack.AlbumArtistSortOrder,
                    AlbumGain = neonTrack.AlbumGain,
                    TrackGain = neonTrack.TrackGain,
                    AlbumVersion = neonTrack.AlbumVersion,
                    FileTypeString = neonTrack.FileTypeString,
                    PartOfSeries = neonTrack.PartOfSeries
                };

                // Reached only when every property read succeeded, so the returned track is a full
                // copy of the source.
                return scriptTrack;
            }
            catch
            {
                // Catches every exception type and returns a default-constructed track. Its fields
                // hold whatever NeonScriptTrack initialises them to, not any values from
                // neonTrack, and the error itself is dropped without logging.
                return new NeonScriptTrack();
            }
        }

        /// <summary>
        /// The album as user scripts and general plug-ins see it (the selection handed to the script host).
        /// </summary>
        public static NeonScriptAlbum ToScriptAlbum(this Helium.Models.HeliumAlbum album) => new NeonScriptAlbum
        {
            AlbumId = album.AlbumId,
            AlbumArtist = album.AlbumArtist ?? string.Empty,
            AggregatedAlbumName = album.AggregatedAlbumName ?? string.Empty,
            AlbumPath = album.AlbumPath ?? string.Empty,
            AlbumSortOrder = album.AlbumSortOrder ?? string.Empty,
            AlbumSubtitle = album.AlbumSubtitle ?? string.Empty,
            AlbumPicturePath = album.AlbumPicturePath ?? string.Empty,
            AlbumLabel = album.AlbumLabel ?? string.Empty,
            AlbumVersion = album.AlbumVersion ?? string.Empty,
            ArtistSortOrder = album.ArtistSortOrder ?? string.Empty,
            PartOfSeries = album.PartOfSeries ?? string.Empty,
            TotalItems = album.TotalItems,
            TotalLength = album.TotalLength,
            TotalCds = album.TotalCds,
            ReleaseType = album.ReleaseType,
            ReleaseYear = album.ReleaseYear,
            RecordingYear = album.RecordingYear,
            AddedDate = album.AddedDate,
            Rating = album.Rating,
            IsFavourite = album.IsFavourite,
            IsVA = album.IsVA,
            AlbumImage = album.AlbumImage ?? string.Empty
        };

        /// <summary>
        /// The artist as user scripts and general plug-ins see it.
        /// </summary>
        public static NeonScriptArtist ToScriptArtist(this HeliumArtist artist) => new NeonScriptArtist
        {
            ArtistId = artist.ArtistId,
            ArtistName = artist.ArtistName ?? string.Empty,
            Country = artist.Country ?? string.Empty,
            CountryId = artist.CountryId,
            ArtistSortOrder = artist.ArtistSortOrder ?? string.Empty,
            ArtistPicturePath = artist.ArtistPicturePath ?? string.Empty,
            Formed = artist.Formed,
            Disbanded = artist.Disbanded,
            ArtistUrl = artist.ArtistUrl ?? string.Empty,
            BornName = artist.BornName ?? string.Empty,
            IsArtist = artist.IsArtist,
            TotalItems = artist.TotalItems,
            Rating = artist.Rating,
            IsFavourite = artist.IsFavourite,
            Biography = artist.Biography ?? string.Empty,
            IsChanged = artist.IsChanged,
            ArtistImage = artist.ArtistImage ?? string.Empty,
            FormedDate = artist.FormedDate ?? string.Empty,
            DisbandedDate = artist.DisbandedDate ?? string.Empty
        };
    }
}
