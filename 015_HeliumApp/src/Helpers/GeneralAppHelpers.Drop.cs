using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;

namespace Helium.App.Helpers;

/// <summary>
/// A picture dropped on a picture tile (album, artist and label pictures, the picture downloader's albums).
/// </summary>
public static partial class GeneralAppHelpers
{
    private static readonly HttpClient DroppedPictureClient = new() { Timeout = TimeSpan.FromSeconds(30) };

    /// <summary>
    /// A picture dropped on the tile of item id: the command gets a DropHelper with the id and the picture's file.
    /// </summary>
    public static void ProcessDrop(IDataObject data, ICommand command, int id)
    {
        _ = ProcessDropAsync(data, command, id);
    }

    /// <summary>
    /// The first file of a file drop, or the picture behind a dropped web address (a picture dragged from a browser),
    /// downloaded to a temporary file. Anything else, or no command, does nothing.
    /// </summary>
    public static async Task ProcessDropAsync(IDataObject data, ICommand command, int id)
    {
        if (command == null || data == null)
            return;

        try
        {
            string filename = null;

            if (data.GetDataPresent(DataFormats.FileDrop) && data.GetData(DataFormats.FileDrop) is string[] files)
            {
                filename = files.FirstOrDefault(File.Exists);
            }
            else if (data.GetDataPresent(DataFormats.UnicodeText) && data.GetData(DataFormats.UnicodeText) is string text
                     && Uri.TryCreate(text.Trim(), UriKind.Absolute, out var uri)
                     && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var extension = Path.GetExtension(uri.AbsolutePath);
                if (string.IsNullOrEmpty(extension)) extension = ".jpg";
                filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
                await File.WriteAllBytesAsync(filename, await DroppedPictureClient.GetByteArrayAsync(uri));
            }

            if (string.IsNullOrEmpty(filename))
                return;

            command.Execute(new DropHelper { Id = id, Filename = filename });
        }
        catch (Exception ex)
        {
            Log.Warning($"Error in ProcessDropAsync: {ex.Message}");
        }
    }

    /// <summary>
    /// Saves the first picture embedded in the album's tracks as folder.jpg in the album folder; the saved path, or null
    /// when no track holds a picture.
    /// </summary>
    public static string SaveFirstTagPictureToAlbumFolder(int albumId, string albumPath)
    {
        foreach (var track in ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(albumId))
        {
            if (!File.Exists(track.FullFilename)) continue;
            var audioFile = AudioFileFactory.GetInstance(false);
            audioFile.LoadFile(track.FullFilename, false);
            if (audioFile.Pictures == null || audioFile.Pictures.Count == 0) continue;
            return audioFile.Pictures[0].SaveToFile(Path.Combine(albumPath, "folder.jpg"));
        }

        return null;
    }
}
