/*
 * Download engine contract: it lists scripts filtered by an optional type, returns a script's
 * metadata, and fetches pictures, album results and details, lyrics, artist and label info, each
 * fetch taking a payload or id plus a filename string.
 */
using Helium.Downloading;
using BrateRix.Abstractions.Entities;

namespace Helium.App.Features.TagDownloader;

public interface ITagDownloaderEngine
{
    /// <summary>
    /// scriptType may be null and useFilter defaults to false; the result maps strings to strings
    /// that may be null, and the picture and album-result lists below may themselves be null.
    /// </summary>
    Dictionary<string, string?> GetAllScripts(ScriptType? scriptType, bool useFilter = false);

    List<AlbumPictureResult>? GetAlbumPictures(AlbumPictureDownloadPayload payload, string filename);

    List<AlbumPictureResult>? GetArtistPictures(ArtistPictureDownloadPayload payload, string filename);

    List<AlbumPictureResult>? GetLabelPictures(LabelPictureDownloadPayload payload, string filename);

    List<PluginTrackSearchResult>? GetAlbumResults(TrackDownloadPayload payload, string filename);

    PluginAlbumInformation? GetPluginAlbumInformation(string id, int selectedCd, string filename);

    string GetLyrics(LyricsDownloadPayload payload, string filename);

    PluginArtist GetArtistInfo(ArtistInfoPayload payload, string filename);

    PluginLabelInformation GetLabelInfo(LabelInfoPayload payload, string filename);

    ScriptMetadata GetScript(string filename);
}
