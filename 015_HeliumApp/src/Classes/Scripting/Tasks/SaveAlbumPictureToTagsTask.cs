/*
 * Writes an album's picture, unresized, into the tags of its tracks and passes the result to the
 * database update. The per-track tag work is done by
 * GeneralAppHelpers.InternalSaveAlbumPictureToTags, using a HeliumAlbum built from the script
 * album.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Models;
using NeonScripting.Models;

namespace Helium.App.Classes.Scripting.Tasks;

public static class SaveAlbumPictureToTagsTask
{
    public static async Task SaveAlbumPictureToTagsAsync(NeonScriptAlbum? album, bool overwrite)
    {
        if (album is null)
        {
            MessageBoxWindow.ShowMessage("No album selected", "");
            return;
        }

        if (!File.Exists(album.AlbumPicturePath))
        {
            MessageBoxWindow.ShowMessage("Album picture not found", "");
            return;
        }

        var tracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);

        // An album without tracks ends the task with nothing written and no message shown.
        if (tracks == null || tracks.Count == 0)
        {
            return;
        }

        var imFileList =
            GeneralAppHelpers.InternalSaveAlbumPictureToTags(tracks, HeliumAlbum.FromScriptAlbum(album), overwrite);
        await GeneralToolHelpers.UpdateTagsInDatabase(imFileList);
    }
}
