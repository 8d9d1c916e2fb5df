/*
 * Converts between a file's embedded subtrack data and editable tag rows.
 * AddTracksFromSubtracksAsync loads the file, parses its subtrack XML and fetches the file's
 * database track ids, then replaces the whole tag collection with one row per subtrack.
 * GetSubtracks goes the other way, building one subtrack per row in collection order. ToXml builds
 * on GetSubtracks, passing ratings and obscure values through caller-supplied functions before
 * serializing.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.Core.Utils;
using Helium.Core.Utils.Extensions;

namespace Helium.App.Features.TagEditor;

public static class SubtrackService
{
    public static async Task AddTracksFromSubtracksAsync(string filename,
        ObservableCollection<TagItem> tags)
    {
        var af = AudioFileFactory.GetInstance(false);
        af.LoadFile(filename, false);
        var subtrackManager = new SubtrackManager();
        subtrackManager.ParseXml(af.Subtracks);
        // The ids are awaited before the collection is cleared, so the rows are only emptied once
        // loading and parsing have completed.
        var trackIds = await ServiceLocator.Instance.TrackViewBusiness.SubtracksForFileAsync(filename);
        tags.Clear();
        // cnt is the 1-based track number; runningTotal sums the lengths in seconds of the
        // subtracks already added, which gives each subtrack's start.
        var cnt = 1;
        var runningTotal = 0;
        // Each subtrack becomes one selected row with a zero-based Row, a one-based CurrentTrack
        // and TotalTracks set to the subtrack count.
        foreach (var sub in subtrackManager.Subtracks)
        {
            var ti = new TagItem
            {
                Artist = sub.Artist,
                MultipleArtists = new MultipleArtists(),
                Title = sub.Title,
                CurrentTrack = cnt,
                TotalTracks = subtrackManager.Subtracks.Count,
                Album = af.Album,
                AlbumArtist = af.AlbumArtist,
                Filename = "1.mp3",
                Subtitle = sub.Subtitle,
                Remix = sub.Remix,
                Genre = sub.Genre,
                RecordingYear = sub.RecordingYear,
                Rating = TalrofenHelpers.DownsizeRating(sub.Rating),
                ReleaseYear = sub.ReleaseYear,
                CurrentCd = sub.CurrentCd,
                TotalCds = sub.TotalCds,
                Mood = sub.Mood,
                Preference = sub.Preference,
                Situation = sub.Situation,
                Tempo = sub.Tempo,
                Lyricist = sub.Lyricist,
                Composer = sub.Composer,
                Studio = sub.Studio,
                BandOrch = sub.BandOrchestra,
                Conductor = sub.Conductor,
                Popularity = TalrofenHelpers.DownsizeObscure(sub.Obscure),
                TitleSortOrder = sub.TitleSortOrder,
                ArtistSortOrder = sub.ArtistSortOrder,
                AlbumArtistSortOrder = sub.AlbumArtistSortOrder,
                AlbumSortOrder = sub.AlbumSortOrder,
                Language = TagEditorUtils.Flatten(sub.Language),
                Lyrics = TagEditorUtils.Flatten(sub.Lyrics),
                Custom1 = TagEditorUtils.Flatten(sub.Custom1),
                Custom2 = TagEditorUtils.Flatten(sub.Custom2),
                Custom3 = TagEditorUtils.Flatten(sub.Custom3),
                Custom4 = TagEditorUtils.Flatten(sub.Custom4),
                Custom5 = TagEditorUtils.Flatten(sub.Custom5),
                Custom6 = TagEditorUtils.Flatten(sub.Custom6),
                Custom7 = TagEditorUtils.Flatten(sub.Custom7),
                Custom8 = TagEditorUtils.Flatten(sub.Custom8),
                Custom9 = TagEditorUtils.Flatten(sub.Custom9),
                Custom10 = TagEditorUtils.Flatten(sub.Custom10),
                IsSelected = true,
                Row = cnt - 1
            };
            // Database ids are matched to subtracks by position; when there are fewer ids than
            // subtracks, the later rows keep their default DatabaseId.
            if (cnt - 1 < trackIds.Count)
            {
                ti.DatabaseId = trackIds[cnt - 1];
            }

            ti.Bpm = sub.Bpm.ParseFloat();
            // Offsets are times of day counted from midnight of today's date, so lengths of 180
            // and 240 seconds give 00:00:00 to 00:03:00 and 00:03:00 to 00:07:00.
            var date = DateTime.Now;
            var offset = new DateTime(date.Year, date.Month, date.Day);
            offset = offset.AddSeconds(runningTotal);
            ti.StartOffset = offset;
            offset = offset.AddSeconds(sub.SongLength);
            ti.EndOffset = offset;
            // TrackLength clamps a negative length to zero, but the end offset and the running
            // total use the raw value.
            ti.TrackLength = TimeSpan.FromSeconds(sub.SongLength < 0 ? 0 : sub.SongLength);
            // MultipleArtists starts empty in the initializer and is filled here from the artist
            // and the subtrack's multiple-artist data.
            ti.MultipleArtists.Populate(sub.Artist, sub.Artist, sub.MultipleArtists);
            tags.Add(ti);
            runningTotal += sub.SongLength;
            cnt++;
        }
    }

    /// <summary>
    /// Builds subtracks from the rows in their collection order; CurrentTrack and TotalTracks are
    /// copied as edited, not renumbered.
    /// </summary>
    /// <summary>
    /// The subtracks of the rows as tag XML, ratings and obscure values scaled to the tag's range.
    /// </summary>
    public static string ToXml(this ObservableCollection<TagItem> tags, Func<int, int> upsizeRating, Func<int, int> upsizeObscure)
    {
        var subtrackManager = GetSubtracks(tags);
        foreach (var subtrack in subtrackManager.Subtracks)
        {
            // Rows hold ratings and obscure values in the editor's scale, and the caller's
            // functions convert each one before the XML is produced. The rows themselves keep
            // their values because GetSubtracks copies them into new subtrack objects.
            subtrack.Rating = upsizeRating(subtrack.Rating);
            subtrack.Obscure = upsizeObscure(subtrack.Obscure);
        }
        // ToXml here is a property of the manager, read once after every subtrack has been
        // adjusted.
        return subtrackManager.ToXml;
    }

    public static SubtrackManager GetSubtracks(ObservableCollection<TagItem> tags)
    {
        var subtrackManager = new SubtrackManager();
        foreach (var ti in tags)
        {
            // Rows with HasMultipleArtists false store an empty multiple-artist string. Bpm is
            // formatted with the invariant culture, so its decimal separator is a point, not a
            // comma. SongLength truncates the track length to whole seconds, so 185.9 seconds
            // become 185.
            subtrackManager.Subtracks.Add(new Subtrack
            {
                Artist = ti.Artist,
                MultipleArtists = ti.HasMultipleArtists ? ti.MultipleArtists.GetContentStringForSave : string.Empty,
                BandOrchestra = ti.BandOrch,
                Bpm = ti.Bpm.ToString(CultureInfo.InvariantCulture),
                Composer = ti.Composer,
                Conductor = ti.Conductor,
                CurrentCd = ti.CurrentCd,
                CurrentTrack = ti.CurrentTrack,
                Genre = ti.Genre,
                Lyricist = ti.Lyricist,
                Mood = ti.Mood,
                Preference = ti.Preference,
                Obscure = ti.Popularity,
                Rating = ti.Rating,
                RecordingYear = ti.RecordingYear,
                ReleaseYear = ti.ReleaseYear,
                Remix = ti.Remix,
                Situation = ti.Situation,
                Studio = ti.Studio,
                Subtitle = ti.Subtitle,
                Tempo = ti.Tempo,
                Title = ti.Title,
                TotalCds = ti.TotalCds,
                TotalTracks = ti.TotalTracks,
                SongLength = (int)ti.TrackLength.TotalSeconds,
                TitleSortOrder = ti.TitleSortOrder,
                ArtistSortOrder = ti.ArtistSortOrder,
                AlbumArtistSortOrder = ti.AlbumArtistSortOrder,
                AlbumSortOrder = ti.AlbumSortOrder,
                Language = ti.Language,
                Lyrics = ti.Lyrics,
                Custom1 = ti.Custom1,
                Custom2 = ti.Custom2,
                Custom3 = ti.Custom3,
                Custom4 = ti.Custom4,
                Custom5 = ti.Custom5,
                Custom6 = ti.Custom6,
                Custom7 = ti.Custom7,
                Custom8 = ti.Custom8,
                Custom9 = ti.Custom9,
                Custom10 = ti.Custom10,
                AlbumArtist = ti.AlbumArtist
            });
        }
        // The manager is returned without serialization or rating scaling; ToXml adds both.
        return subtrackManager;
    }
}
