using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Core.Utils.Win.Convert;
using NeonScripting.Models;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Classes;

/// <summary>
/// Audio calls of the script host: AcoustId, BPM and temperature, replay gain (through the gain tools the
/// normalization dialog runs) and the removal of tag kinds from files (through the tag library's writer).
/// </summary>
public partial class NeonRemoteCalls
{
    #region Audio Metadata

    public string CalculateAcoustId(string filename) => AcoustId.GetFingerprint(filename, out _);

    public (float Bpm, float Temperature) CalculateBpmAndTemperature(string filename, float existingBpm = 0)
    {
        var result = AudioAnalysisService.Analyze(filename, CancellationToken.None, existingBpm);
        return result == null ? (0f, 0f) : (result.Bpm, result.Temperature);
    }

    public void CalculateAlbumGain(string filename)
    {
        ConvertFile.ApplyAlbumGain(filename, CustomGainSettings.Instance, ServiceLocator.Instance.Log);
        _audioTranscodeGain([filename]);
    }

    // Each folder's files are one album; the gains are then read back into the library.
    public void CalculateAlbumGain(IEnumerable<NeonScriptTrack> tracks)
    {
        var existing = tracks.Where(t => File.Exists(t.FullFilename)).ToList();
        foreach (var album in existing.Select(t => t.FullFilename).GroupBy(Path.GetDirectoryName))
        {
            ConvertFile.ApplyAlbumGain(album.ToList(), CustomGainSettings.Instance, ServiceLocator.Instance.Log);
            _audioTranscodeGain(album);
        }

        UpdateReplayGain(existing);
    }

    public void CalculateTrackGain(string filename)
    {
        ConvertFile.ApplyTrackGain(filename, CustomGainSettings.Instance, ServiceLocator.Instance.Log);
        _audioTranscodeGain([filename]);
    }

    // As the normalization dialog does: without a custom gain tool, an MP3's tags are transcoded in place after
    // the gain run, so the gain is held where the library reads it.
    private static void _audioTranscodeGain(IEnumerable<string> files)
    {
        if (CustomGainSettings.Instance.HasCustomTool) return;
        foreach (var file in files.Where(f => Path.GetExtension(f).Equals(".mp3", StringComparison.OrdinalIgnoreCase) && File.Exists(f)))
            TagTranscoder.TranscodeTags(file, file);
    }

    #endregion Audio Metadata

    #region Audio Encoding

    public Task DeleteSpecificTags(IEnumerable<NeonScriptTrack> tracks, ScriptTagDeleteTypes[] tags) =>
        _audioDeleteTagsAsync(tracks, tags);

    public void DeleteSpecificTagsSync(IEnumerable<NeonScriptTrack> tracks, ScriptTagDeleteTypes[] tags) =>
        _tagsWait(() => DeleteSpecificTags(tracks, tags));

    public Task DeleteSpecificTagsForFile(NeonScriptTrack track, ScriptTagDeleteTypes[] tags) => DeleteSpecificTags([track], tags);

    public void DeleteSpecificTagsForFileSync(NeonScriptTrack track, ScriptTagDeleteTypes[] tags) => DeleteSpecificTagsSync([track], tags);

    public Task DeleteAllTags(IEnumerable<NeonScriptTrack> tracks) => DeleteSpecificTags(tracks, Enum.GetValues<ScriptTagDeleteTypes>());

    public void DeleteAllTagsSync(IEnumerable<NeonScriptTrack> tracks) => _tagsWait(() => DeleteAllTags(tracks));

    public Task DeleteAllTagsForFile(NeonScriptTrack track) => DeleteAllTags([track]);

    public void DeleteAllTagsForFileSync(NeonScriptTrack track) => DeleteAllTagsSync([track]);

    // The gains are read back from each file into the library, its cache and the script track, as the
    // normalization dialog does after a gain run.
    public void UpdateReplayGain(IEnumerable<NeonScriptTrack> tracks)
    {
        var tvb = ServiceLocator.Instance.TrackViewBusiness;
        var audioFile = AudioFileFactory.GetInstance();
        foreach (var track in tracks.Where(t => File.Exists(t.FullFilename)))
        {
            audioFile.LoadFile(track.FullFilename);
            track.TrackGain = audioFile.TrackGain;
            track.AlbumGain = audioFile.AlbumGain;
            tvb.UpdateReplayGain(track.DetailId, track.TrackGain, track.AlbumGain);
            var cached = tvb.FromCacheById(track.DetailId);
            if (cached != null)
            {
                cached.TrackGain = track.TrackGain;
                cached.AlbumGain = track.AlbumGain;
            }
        }
    }

    // The files are written off the calling thread, then read again into the library, as CommitAllChangesTask does.
    private static async Task _audioDeleteTagsAsync(IEnumerable<NeonScriptTrack> tracks, ScriptTagDeleteTypes[] tags)
    {
        var files = tracks.Select(t => t.FullFilename).Where(File.Exists).ToList();
        await Task.Run(() =>
        {
            foreach (var file in files)
            {
                try
                {
                    _audioDeleteTags(file, tags);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("DeleteTags: Error removing tags: " + file + " error: " + ex.Message);
                }
            }
        });
        await ServiceLocator.Instance.UpdateLibraryBusiness.PerformUpdateFiles(files,
            ServiceLocator.Instance.SupportedFileExtensions.AllAudioFilesFilterList, _ => false);
    }

    // WriteTagsToFile writes a tag kind from the cache file named for it and leaves a kind named by none as it is, so
    // a kind is removed by naming an empty cache file for it. MPEG files keep their APEv2 tag on every write.
    // Musepack, Monkey's Audio and WavPack files get their APEv2 tag from the ID3v2 cache (none: no APEv2 tag), so
    // their fields are handed on unless APEv2 goes. The other formats' own tag (Vorbis comments, M4A, WAV, WMA) is
    // built from the ID3v2 cache: an empty one empties it.
    private static void _audioDeleteTags(string filename, ICollection<ScriptTagDeleteTypes> tags)
    {
        var audioFile = AudioFileFactory.GetInstance(false);
        audioFile.LoadFile(filename, false);
        var temp = HeliumGlobal.Instance.TempPath + Guid.NewGuid().ToString("N");
        var empty = temp + ".empty";
        string Pick(ScriptTagDeleteTypes type) => tags.Contains(type) ? empty : string.Empty;

        string id3V2;
        switch (audioFile.ActiveFileType)
        {
            case AudioFileTypes.MPEG:
            case AudioFileTypes.AAC:
            case AudioFileTypes.Ac3:
                if (!tags.Any(t => t is ScriptTagDeleteTypes.Id3v2 or ScriptTagDeleteTypes.Id3v1 or ScriptTagDeleteTypes.Lyrics3)) return;
                id3V2 = Pick(ScriptTagDeleteTypes.Id3v2);
                break;
            case AudioFileTypes.MPEGPlus:
            case AudioFileTypes.Monkey:
            case AudioFileTypes.WavePack:
                id3V2 = string.Empty;
                if (!tags.Contains(ScriptTagDeleteTypes.Apev2))
                {
                    if (!tags.Any(t => t is ScriptTagDeleteTypes.Id3v1 or ScriptTagDeleteTypes.Lyrics3)) return;
                    id3V2 = temp + ".id32";
                    audioFile.CopyActiveTagTypeToId3V2();
                    audioFile.SaveId3V2CacheAsFile(id3V2, true);
                }
                break;
            default:
                ScriptTagDeleteTypes? own = audioFile.ActiveFileType switch
                {
                    AudioFileTypes.FLAC or AudioFileTypes.OGG or AudioFileTypes.Oga => ScriptTagDeleteTypes.Vorbis,
                    AudioFileTypes.M4A => ScriptTagDeleteTypes.M4A,
                    AudioFileTypes.WAVE => ScriptTagDeleteTypes.WAV,
                    AudioFileTypes.WMA => ScriptTagDeleteTypes.WMA,
                    _ => null
                };
                if (own == null || !tags.Contains(own.Value)) return;
                id3V2 = empty;
                break;
        }

        File.WriteAllBytes(empty, []);
        try
        {
            audioFile.WriteTagsToFile(filename, id3V2, Pick(ScriptTagDeleteTypes.Id3v1), Pick(ScriptTagDeleteTypes.Lyrics3), false);
        }
        finally
        {
            File.Delete(empty);
            if (id3V2 == temp + ".id32") File.Delete(id3V2);
        }
    }

    #endregion Audio Encoding
}
