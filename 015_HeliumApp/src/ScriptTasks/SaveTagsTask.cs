/*
 * Loads the track's audio file, copies each metadata property of the script track onto it through
 * the matching setter, and then persists the result. The tags are first serialized into ID3v2 and
 * ID3v1 cache files in the application temp folder, and those files are passed to the final write
 * into the audio file. Only that final write is guarded: its failures are logged as warnings and
 * not rethrown, while errors from loading or saving the caches reach the caller.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using ZalreLia.Abstractions.Structs;
using NeonScripting.Models;

namespace Helium.App.ScriptTasks;

/// <summary>
/// Writes all metadata fields from a <see cref="NeonScriptTrack"/> back to the audio file's tags.
/// </summary>
public static class SaveTagsTask
{
    public static void SaveTags(NeonScriptTrack track)
    {
        var audioFile = AudioFileFactory.GetInstance(false);
        audioFile.LoadFile(track.FullFilename, false);

        audioFile.SetAlbum(track.Album);
        audioFile.SetAlbumArtist(track.AlbumArtist);
        audioFile.SetAlbumSortOrder(track.AlbumSortOrder);
        audioFile.SetAlbumSubtitle(track.AlbumSubtitle);
        audioFile.SetArtist(track.Artist);
        audioFile.SetArtistSortOrder(track.ArtistSortOrder);
        audioFile.SetBandOrchestra(track.BandOrchestra);
        audioFile.SetBpm(track.Bpm.ToString());
        // The disc number is stored as a current/total pair, so disc 1 of 2 becomes Current = 1,
        // Total = 2.
        audioFile.SetCD(new ImTrackNumber
        {
            Current = track.CurrentCd,
            Total = track.TotalCds
        });
        audioFile.SetComment(track.Comment);
        audioFile.SetComposer(track.Composer);
        audioFile.SetConductor(track.Conductor);
        audioFile.SetCopyright(track.Copyright);
        audioFile.SetCustomTagField1(track.Custom1);
        audioFile.SetCustomTagField2(track.Custom2);
        audioFile.SetCustomTagField3(track.Custom3);
        audioFile.SetCustomTagField4(track.Custom4);
        audioFile.SetCustomTagField5(track.Custom5);
        audioFile.SetCustomTagField6(track.Custom6);
        audioFile.SetCustomTagField7(track.Custom7);
        audioFile.SetCustomTagField8(track.Custom8);
        audioFile.SetCustomTagField9(track.Custom9);
        audioFile.SetCustomTagField10(track.Custom10);
        audioFile.SetEncodedBy(track.EncodedBy);
        audioFile.SetGenre(track.Genre);
        audioFile.SetISRC(track.Isrc);
        audioFile.SetInitialKey(track.InitialKey);
        audioFile.SetLanguage(track.Language);
        audioFile.SetLyricist(track.Lyricist);
        audioFile.SetBiography(track.Biography);
        audioFile.SetMedia(track.Media);
        audioFile.SetMood(track.Mood);
        audioFile.SetPreference(track.Preference);
        audioFile.SetProducedNotice(track.Produced);
        audioFile.SetPublisher(track.Publisher);
        audioFile.SetRating(track.Rating);
        // Only the year is filled in, so the written recording and release dates carry no month or
        // day from the track.
        audioFile.SetRecordingDate(new ImDate { Year = track.RecordingYear });
        audioFile.SetReleaseDate(new ImDate { Year = track.ReleaseYear });
        audioFile.SetRemix(track.Remix);
        audioFile.SetSituation(track.Situation);
        audioFile.SetSoftwareSettings(track.SoftwareSettings);
        audioFile.SetSubtitle(track.Subtitle);
        audioFile.SetTempo(track.Tempo);
        audioFile.SetTitle(track.Title);
        audioFile.SetTitleSortOrder(track.TitleSortOrder);
        audioFile.SetTrack(new ImTrackNumber
        {
            Current = track.CurrentTrack,
            Total = track.TotalTracks
        });

        // TempPath is joined directly to the name with no separator, so it must already end with
        // one; DetailId 42 gives "<temp>42.id32" and "<temp>42.id31".
        var temp = HeliumGlobal.Instance.TempPath;
        var idv2TempFilename = $"{temp}{track.DetailId}.id32";
        var idv1TempFilename = $"{temp}{track.DetailId}.id31";

        // Both cache files must exist before WriteTagsToFile, which reads them by these paths.
        audioFile.SaveId3V2CacheAsFile(idv2TempFilename, false);
        audioFile.SaveId3V1CacheAsFile(idv1TempFilename, true);

        try
        {
            audioFile.WriteTagsToFile(track.FullFilename, idv2TempFilename, idv1TempFilename, string.Empty, false);
        }
        catch (Exception ex)
        {
            // The failure is only logged, so the caller cannot tell that the tags were not
            // written.
            var log = ServiceLocator.Instance.Log;
            log.Warning("SaveTagsTask: Error saving tags: " + track.FullFilename + " error: " + ex.Message);
        }
    }
}
