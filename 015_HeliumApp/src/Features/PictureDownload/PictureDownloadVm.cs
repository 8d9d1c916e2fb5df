using System;
using System.Collections.ObjectModel;
using System.IO;
using BrateRix.Abstractions.Entities;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.App.Features.PictureDownload;

/// <summary>
/// The picture download dialog: what is searched for (album, artist or label and their ids), the
/// pictures found, and the removal of the downloaded files not kept.
/// </summary>
public class PictureDownloadVm : ViewModelBase
{
    private string _artist;
    private string _album;
    private string _label;
    private bool _isDownloading;

    public PictureDownloadMode DownloadMode { get; set; }
    public string DiscogsReleaseId { get; set; }
    public string DiscogsArtistId { get; set; }
    public string OriginalArtist { get; set; }
    public string Barcode { get; set; }
    public string CatalogNumber { get; set; }

    public string Artist
    {
        get => _artist;
        set { _artist = value; OnPropertyChanged(() => Artist); }
    }

    public string Album
    {
        get => _album;
        set { _album = value; OnPropertyChanged(() => Album); }
    }

    public string Label
    {
        get => _label;
        set { _label = value; OnPropertyChanged(() => Label); }
    }

    public bool IsDownloading
    {
        get => _isDownloading;
        set { _isDownloading = value; OnPropertyChanged(() => IsDownloading); }
    }

    public ObservableCollection<PluginImage> Results { get; } = [];

    /// <summary>
    /// Deletes the downloaded picture files of the results, except fileToKeep (the one chosen).
    /// </summary>
    public void CleanupData(string fileToKeep)
    {
        foreach (var image in Results)
        {
            foreach (var file in new[] { image.Filename, image.LargeUrl })
            {
                if (string.IsNullOrEmpty(file) || string.Equals(file, fileToKeep, StringComparison.OrdinalIgnoreCase) || !File.Exists(file))
                {
                    continue;
                }

                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning($"Could not delete downloaded picture {file}: {ex.Message}");
                }
            }
        }
    }
}
