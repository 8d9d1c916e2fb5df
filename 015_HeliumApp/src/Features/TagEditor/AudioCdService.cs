/*
 * Builds a list of tag rows for the tracks on an audio CD in the given drive, using the BASS CD
 * add-on. PopulateFromAudioCd first asks FreeDB through BASS. If no tracks come back and
 * skipMusicBrains is false, it looks up the disc ID with the MusicBrainz download plugin. When
 * both are empty it falls back to the disc's table of contents, which gives rows titled "Track N"
 * with no artist data. Every row gets a length from BASS, a file name of "N.mp3" and a zero-based
 * Row, is marked selected, and carries the supplied update callback.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Helium.Core.Utils.Extensions;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using ZalreLia.Abstractions.Types;
using System.Threading.Tasks;
using System.Windows;
using ABS = Helium.Abstractions.Models;

namespace Helium.App.Features.TagEditor;

public static class AudioCdService
{

    /// <summary>
    /// Static readonly, so CapitalizerActive is read once when the class is first used, and later
    /// changes to that setting are not seen here.
    /// </summary>
    private static readonly bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;

    /// <summary>
    /// Makes up to five reads with a one-second wait before each retry, so about four seconds of
    /// waiting at most. If every read is empty, the empty string goes to the parser.
    /// </summary>
    private static async Task<PluginAlbumInformation> GetByFreeDb(int drive)
    {
        var log = ServiceLocator.Instance.Log;
        log.Info("Get from FreeDb");
        
        var cdInfo = string.Empty;
        int retryCount = 0;

        // Set FreeDB server
        var pointer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi("gnudb.gnudb.org");
        Un4seen.Bass.Bass.BASS_SetConfigPtr(Un4seen.Bass.BASSConfig.BASS_CONFIG_CD_FREEDB_SERVER, pointer);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(pointer);
        
        while (string.IsNullOrEmpty(cdInfo) && retryCount < 5)
        {
            if (retryCount > 0)
            {
                log.Info("Retrying...");
                await Task.Delay(1000);
            }
            cdInfo = Un4seen.Bass.AddOn.Cd.BassCd.BASS_CD_GetID(drive, Un4seen.Bass.AddOn.Cd.BASSCDId.BASS_CDID_CDDB_READ);
            log.Info("CdInfo:" + cdInfo);
            retryCount++;
        }

        return FreeDbParser.ParseData(cdInfo);
    }

    /// <summary>
    /// Uses the same retry loop for the MusicBrainz disc ID, then passes it to the plugin named
    /// "MusicBrainz plugin". First throws if no such plugin is loaded, and that exception reaches
    /// the catch in PopulateFromAudioCd.
    /// </summary>
    private static async Task<PluginAlbumInformation> GetByMusicBrainz(int drive)
    {
        var log = ServiceLocator.Instance.Log;
        int retryCount = 0;
        var cdInfo = string.Empty;
        while (string.IsNullOrEmpty(cdInfo) && retryCount < 5)
        {
            if (retryCount > 0)
            {
                log.Info("Retrying...");
                await Task.Delay(1000);
            }
            cdInfo = Un4seen.Bass.AddOn.Cd.BassCd.BASS_CD_GetID(drive, Un4seen.Bass.AddOn.Cd.BASSCDId.BASS_CDID_MUSICBRAINZ);
            retryCount++;
        }
        var pluginEngine = ServiceLocator.Instance.Resolve<IHeliumDownloadPluginEngine>();
        var plugin = pluginEngine.AllTrackInfoPlugins.First(plugin => plugin.PluginName == "MusicBrainz plugin");
        log.Info("MusicDiscId: " + cdInfo);
        return await plugin.DownloadAlbumInformation(cdInfo, PluginExternalIds.MusicBrainzDiscId,default);
    }

    public static async Task<List<TagItem>> PopulateFromAudioCd(int drive, Action tagPropertyUpdatedAction, bool skipMusicBrains = false)
    {
        List<TagItem> result = new();
        var log = ServiceLocator.Instance.Log;
        log.Info("ScanCdDrive: " + drive);
        try
        {
            var res = await GetByFreeDb(drive);
            if (res.TrackList.Count == 0 && !skipMusicBrains)
            {
                log.Info("Retry with music brainz");
                res = await GetByMusicBrainz(drive);
            }
            if (res.TrackList.Count == 0)
            {
                log.Warning("Album information not found");
                result = PopulateFromToc(drive, tagPropertyUpdatedAction);
                return result;
            }
            result = GetResultFromMetaData(drive, res, tagPropertyUpdatedAction);
        }
        catch (Exception ex)
        {
            // Any failure is logged and an empty list is returned, because result is only assigned
            // once a lookup succeeds.
            log.Warning("Unable to parse data: " + ex.Message + ", st:" + ex.StackTrace);
        }
        return result;
    }

    /// <summary>
    /// Creates one row per track, up to the smaller of the metadata track count and the disc's
    /// track count, so 12 metadata tracks on a 10-track disc give 10 rows. TotalTracks is always
    /// the disc's count.
    /// </summary>
    private static List<TagItem> GetResultFromMetaData(
        int drive, 
        PluginAlbumInformation res, 
        Action tagPropertyUpdatedAction)
    {
        var track = 1;
        List<TagItem> tempTags = new();
        var replacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
        var totalTracks = Un4seen.Bass.AddOn.Cd.BassCd.BASS_CD_GetTracks(drive);
        var numberOfTracks = res.TrackList.Count > totalTracks ? totalTracks : res.TrackList.Count;
        for (var i = 0; i < numberOfTracks; i++)
        {
            // BASS gives the length in bytes, and CD audio is 44,100 frames per second of 4 bytes
            // each (16-bit stereo), so 176,400 bytes is one second.
            var tempDur = Un4seen.Bass.AddOn.Cd.BassCd.BASS_CD_GetTrackLength(drive, i) / 44100d / 4;
            var tempTrackInfo = res.TrackList[i];
            var track1 = new TagItem
            {
                TrackLength = TimeSpan.FromSeconds(tempDur),
                CurrentTrack = track,
                TotalTracks = totalTracks,
                Filename = $"{track}.mp3",
                IsSelected = true,
                Row = track - 1,
                Pictures = new List<ImPictureFrame>()
            };
            var capitalizerType = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ARTIST");
            var artist = _useCapitalizer 
                ? replacerCapitalizer.Process(tempTrackInfo.Artist, capitalizerType) 
                : tempTrackInfo.Artist;
            track1.Artist = artist;
            track1.MultipleArtists = TagEditorUtils.ToNativeMultipleArtists(tempTrackInfo.MultipleArtists);
            // If the metadata had no artist list, one is built from the single artist string,
            // which serves as both name and sort order.
            if (track1.MultipleArtists.Count == 0)
            {
                track1.MultipleArtists.Populate(artist, artist, string.Empty);
            }
            capitalizerType = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_TITLE");
            track1.Title = _useCapitalizer 
                ? replacerCapitalizer.Process(tempTrackInfo.Title, capitalizerType) 
                : tempTrackInfo.Title;
            capitalizerType = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ALBUM");
            track1.Album = _useCapitalizer 
                ? replacerCapitalizer.Process(res.Title, capitalizerType) 
                : res.Title;
            capitalizerType = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ALBUMARTIST");
            track1.AlbumArtist = _useCapitalizer 
                ? replacerCapitalizer.Process(res.Artist, capitalizerType) 
                : res.Artist;
            track1.ValueUpdatedAction = tagPropertyUpdatedAction;
            tempTags.Add(track1);
            track++;
        }

        return tempTags;
    }

    /// <summary>
    /// TOC entries with track number 170 are skipped and left out of TotalTracks. The length index
    /// is the running counter minus one, so it counts only the kept entries. If the TOC cannot be
    /// read, a message box is shown and an empty list is returned.
    /// </summary>
    private static List<TagItem> PopulateFromToc(int drive, Action tagPropertyUpdatedAction)
    {
        var log = ServiceLocator.Instance.Log;
        log.Info("PopulateFromToc");
        List<TagItem> tempTags = new();
        var toc = new Un4seen.Bass.AddOn.Cd.BASS_CD_TOC();
        if (Un4seen.Bass.AddOn.Cd.BassCd.BASS_CD_GetTOC(drive, Un4seen.Bass.AddOn.Cd.BASSCDTOCMode.BASS_CD_TOC_TIME, toc))
        {
            log.Info($"TOC trakcs: {toc.tracks.Count}");
            var track = 1;
            foreach (var nativeTrackTemp in toc.tracks)
            {
                if (nativeTrackTemp.track == 170)
                {
                    continue;
                }
                var tempDur = Un4seen.Bass.AddOn.Cd.BassCd.BASS_CD_GetTrackLength(drive, track-1) / 44100d / 4;
                var track1 = new TagItem
                {
                    MultipleArtists = new ABS.MultipleArtists(),
                    TrackLength = TimeSpan.FromSeconds(tempDur),
                    CurrentTrack = track,
                    TotalTracks = toc.tracks.Count(t => t.track != 170),
                    Filename = $"{track}.mp3",
                    IsSelected = true,
                    Row = track - 1,
                    Pictures = new List<ImPictureFrame>(),
                    Title = $"Track {track}",
                    ValueUpdatedAction = tagPropertyUpdatedAction
                };
                tempTags.Add(track1);
                track++;
            }
        }
        else
        {
            log.Warning("Could not get TOC");
            MessageBox.Show("Could not get information from CD");
        }
        return tempTags;
    }
}
