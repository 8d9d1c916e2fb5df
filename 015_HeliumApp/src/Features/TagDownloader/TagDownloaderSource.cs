/*
 * Three sources; Discogs is 0 and the default, then MusicBrainz and External.
 */
namespace Helium.App.Features.TagDownloader;

public enum TagDownloaderSource
{
    Discogs,
    
    MusicBrainz,
    
    External
}
