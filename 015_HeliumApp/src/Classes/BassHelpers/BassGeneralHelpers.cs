/*
 * Builds an API now-playing record from a track and its album, mostly copying fields one to one.
 */
using Helium.Models;
using Helium.Abstractions.Models.Api.Hub.Models;
using Helium.App.Models.Types;

namespace Helium.App.Classes.BassHelpers;

public static class BassGeneralHelpers
{
    /// <summary>
    /// CurrentTrack and album must be non-null, because they are read without checks; only Artists
    /// may be null, and then it gives an empty list. The track and album ids come from the
    /// parameters, and the album name comes from the track while artist, year and picture come from
    /// the album.
    /// </summary>
    public static NowPlayingInfo GetNowPlayingInfo(HeliumTrack CurrentTrack, HeliumAlbum album, int CurrentTrackId, int CurrentAlbumId)
    {
        // HasSubtracks comes from MixMaster, IsSubtrack is true when ParentDetailId is positive,
        // and SubtrackIndex comes from the track's CurrentTrack.
        return new NowPlayingInfo
        {
            DetailId = CurrentTrackId,
            Title = CurrentTrack.Title,
            Artists = CurrentTrack.Artists != null
                ? CurrentTrack.Artists
                    .Select(a => new HeliumApiArtist
                    {
                        Name = a.Name,
                        Id = a.ArtistId,
                        Function = a.Function,
                    }).ToList()
                : new List<HeliumApiArtist>(),

            Album = new HeliumApiAlbum
            {
                Id = CurrentAlbumId,
                Name = CurrentTrack.Album,
                AlbumArtist = album.AlbumArtist,
                ReleaseYear = album.ReleaseYear,
                HasPicture = album.HasPicture
            },

            Label = CurrentTrack.Publisher,
            Genre = CurrentTrack.Genre,
            Situation = CurrentTrack.Situation,
            Filename = CurrentTrack.FullFilename,
            IsFavourite = CurrentTrack.IsFavourite,
            ReleaseType = CurrentTrack.ReleaseType,
            Duration = CurrentTrack.Songlength,
            ReleaseYear = CurrentTrack.ReleaseYear,
            Bpm = CurrentTrack.Bpm,
            Rating = CurrentTrack.Rating,
            Mood = CurrentTrack.Mood,
            SongOffset = CurrentTrack.SongOffset,
            HasSubtracks = CurrentTrack.MixMaster,
            IsSubtrack = CurrentTrack.ParentDetailId > 0,
            ParentCurrentTrack = CurrentTrack.ParentCurrentTrack,
            RecordingYear = CurrentTrack.RecordingYear,
            SubtrackIndex = CurrentTrack.CurrentTrack,
            PlayQueueIndex = CurrentTrack.PlayQueueIndex
        };
    }
}
