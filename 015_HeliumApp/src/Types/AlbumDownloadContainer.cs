using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using BrateRix.Abstractions.Entities;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Types;

/// <summary>
/// One album of the picture download windows and the album picture manager: the album, the
/// picture it has now (ActivePictureFile), the pictures found for it (Results, SelectedIndex the
/// one chosen) and the state of its download.
/// </summary>
public class AlbumDownloadContainer : PictureDownloadContainer
{
    public HeliumAlbum Album { get; set; }

    public string DiscogsReleaseId { get; set; }

    /// <summary>
    /// Drops what was found or chosen; the album's own picture shows again.
    /// </summary>
    public void ResetImage()
    {
        InitialInit();
        ActivePictureFile = Album?.AlbumPicturePath;
        ShowMissingOriginal = !File.Exists(ActivePictureFile);
    }

    public void LoadImage()
    {
        var file = SelectPictureFileHelper.SelectFile(Album?.AlbumPath);
        if (!string.IsNullOrEmpty(file))
        {
            AssignResult(file);
        }
    }

    public void PasteImage()
    {
        if (!Clipboard.ContainsImage())
        {
            return;
        }

        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
        using (var stream = File.Create(file))
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Clipboard.GetImage()));
            encoder.Save(stream);
        }

        AssignResult(file);
    }

    /// <summary>
    /// Deletes the downloaded pictures still on disk when the window closes.
    /// </summary>
    public void DeleteTempFiles()
    {
        foreach (var file in Results ?? [])
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (System.Exception ex)
            {
                ServiceLocator.Instance.Log.Warning($"Could not delete downloaded picture {file}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Asks every album picture plug-in for this album, as the windows' Download button does for
    /// the selection.
    /// </summary>
    public async Task DownloadImageAsync()
    {
        var pluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        var request = new PluginAlbum
        {
            AlbumArtist = Album.AlbumArtist,
            AlbumName = Album.AlbumName,
            Id = Album.AlbumId,
            DiscogsReleaseId = DiscogsReleaseId
        };
        DownloadState = PictureDownloadStates.Downloading;
        var found = (await pluginEngine.DownloadAlbumPictureWithAllPlugins(request, CancellationToken.None,
            HeliumGlobal.Instance.MaximumPicturesToDownload, string.Empty)).ToList();
        Results = found;
        SelectedIndex = 0;
        IsDownloaded = found.Count > 0;
        HasResults = found.Count > 0;
        HasNoResults = found.Count == 0;
        IsChanged = found.Count > 0;
        DownloadState = found.Count > 0 ? PictureDownloadStates.Downloaded : PictureDownloadStates.Nomatch;
    }
}
