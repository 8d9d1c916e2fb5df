using Helium.App.Models.Types;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.TagTools.Tests;

/// <summary>
/// The program's track model (HeliumTrack) filled from a tagged file, as the library holds it
/// after a scan: the tag fields plus the file's folder and name.
/// </summary>
public static class FileTrack
{
    public static HeliumTrack FromFile(IIMAudioFile file)
    {
        return new HeliumTrack
        {
            Filename = Path.GetFileName(file.ActiveFileName),
            Path = Path.GetDirectoryName(file.ActiveFileName),
            Artist = file.Artist,
            AlbumArtist = file.AlbumArtist,
            Album = file.Album,
            Title = file.Title,
            Remix = file.Remix,
            Subtitle = file.Subtitle,
            Genre = file.Genre,
            Comment = file.Comment,
            Composer = file.Composer,
            Publisher = file.Publisher,
            CurrentTrack = file.CurrentTrack,
            TotalTracks = file.TotalTracks,
            CurrentCd = file.CurrentCd,
            TotalCds = file.TotalCds,
            RecordingYear = file.RecordingDate.Year,
        };
    }
}
