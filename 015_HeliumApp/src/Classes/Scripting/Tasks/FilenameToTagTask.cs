/*
 * Fills empty tag fields of script tracks from values parsed out of each track's filename. One
 * StringToTag parser is built from the filename-to-tag settings and the word replacer/capitalizer.
 * Each track uses either the given template or one chosen from the system templates, and parsed
 * fields are merged in only when the filename matches that template. The Fn2T helpers keep any
 * value already present and use the parsed one only for blank strings or non-positive numbers.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.FilenameToTag;
using NeonScripting.Models;

namespace Helium.App.Classes.Scripting.Tasks;

public static class FilenameToTagTask
{
    public static void FilenameToTag(IEnumerable<NeonScriptTrack>? tracks, string? template)
    {
        var wrc = ServiceLocator.Instance.WordReplacerCapitalizer;
        var fn2t = new StringToTag(ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>(), wrc, ParseMode.Normal);
        // A null or empty template makes the parser pick a template per track from the system
        // templates, based on that track's filename.
        bool doNotUseTemplate = string.IsNullOrEmpty(template);
        foreach (var track in tracks)
        {
            var templ = doNotUseTemplate ? fn2t.GetTemplateUsingSystemTemplates(track.Filename) : template;
            // Tracks whose filename does not fit the template are left untouched.
            if (fn2t.CheckTemplateMatch(templ, track.Filename))
            {
                var rs = fn2t.GetResultSet(templ, track.Filename);
                track.Artist = Fn2TString(track.Artist, rs.Artist);
                track.AlbumArtist = Fn2TString(track.AlbumArtist, rs.AlbumArtist);
                track.Title = Fn2TString(track.Title, rs.Title);
                track.Subtitle = Fn2TString(track.Subtitle, rs.Subtitle);
                track.Remix = Fn2TString(track.Remix, rs.Remix);
                track.Comment = Fn2TString(track.Comment, rs.Comment);
                track.Album = Fn2TString(track.Album, rs.Album);
                track.AlbumSubtitle = Fn2TString(track.AlbumSubtitle, rs.AlbumSubtitle);
                track.CurrentTrack = Fn2Tint(track.CurrentTrack, rs.CurrentTrack);
                track.TotalTracks = Fn2Tint(track.TotalTracks, rs.TotalTracks);
                track.CurrentCd = Fn2Tint(track.CurrentCd, rs.CurrentCD);
                track.TotalCds = Fn2Tint(track.TotalCds, rs.TotalCDs);
                track.RecordingYear = Fn2Tint(track.RecordingYear, rs.RecordingYear);
                track.ReleaseYear = Fn2Tint(track.ReleaseYear, rs.ReleaseYear);
                track.Bpm = Fn2TFloat(track.Bpm, rs.BPM);
                track.Composer = Fn2TString(track.Composer, rs.Composer);
                track.Lyricist = Fn2TString(track.Lyricist, rs.Lyricist);
                track.Genre = Fn2TString(track.Genre, rs.Genre);
                track.Mood = Fn2TString(track.Mood, rs.Mood);
                track.Situation = Fn2TString(track.Situation, rs.Situation);
                track.Language = Fn2TString(track.Language, rs.Language);
                track.Tempo = Fn2TString(track.Tempo, rs.Tempo);
                track.Preference = Fn2TString(track.Preference, rs.Preference);
                track.BandOrchestra = Fn2TString(track.BandOrchestra, rs.BandOrchestra);
                track.Conductor = Fn2TString(track.Conductor, rs.Conductor);
                track.Media = Fn2TString(track.Media, rs.Media);
                // Some result fields are named differently from the track fields: ProducedNotice
                // goes into Produced, Label into Publisher, and the Original values into the Org
                // fields.
                track.Produced = Fn2TString(track.Produced, rs.ProducedNotice);
                track.Publisher = Fn2TString(track.Publisher, rs.Label);
                track.Copyright = Fn2TString(track.Copyright, rs.Copyright);
                track.EncodedBy = Fn2TString(track.EncodedBy, rs.EncodedBy);
                track.SoftwareSettings = Fn2TString(track.SoftwareSettings, rs.SoftwareSettings);
                track.OrgArtist = Fn2TString(track.OrgArtist, rs.OriginalArtist);
                track.OrgTitle = Fn2TString(track.OrgTitle, rs.OriginalTitle);
                track.OrgYear = Fn2Tint(track.OrgYear, rs.OriginalYear);
                track.OrgLyricist = Fn2TString(track.OrgLyricist, rs.OriginalLyricist);
                track.Isrc = Fn2TString(track.Isrc, rs.ISRC);
            }
        }
    }

    /// <summary>
    /// A non-empty existing string is kept; otherwise the parsed value is used, even if it is empty
    /// too. For example, Title "" with parsed "X" gives "X", while Title "Y" stays "Y".
    /// </summary>
    private static string Fn2TString(string source, string dest)
    {
        return string.IsNullOrEmpty(source) ? dest : source;
    }

    /// <summary>
    /// If dest is not an integer, TryParse leaves result at 0. For example, source 0 with dest "07"
    /// gives 7, source 3 gives 3, and source 0 with dest "" gives 0.
    /// </summary>
    private static int Fn2Tint(int source, string dest)
    {
        int.TryParse(dest, out int result);
        return source > 0 ? source : result;
    }

    private static float Fn2TFloat(float source, string dest)
    {
        var result = Core.Utils.Extensions.StringParseExtensions.ParseFloat(dest);
        // Zero or negative counts as unset. Bpm 0 takes whatever ParseFloat returns for dest,
        // while a positive Bpm such as 120 is kept.
        return source <= 0f ? result : source;
    }
}
