/*
 * Offers the tag download sources for CD ripping in a bindable list with a selected entry.
 * Populate always lists Discogs and then MusicBrainz. Premium versions also get one External entry
 * per tag downloader script found by the engine. The first entry is then selected. SelectDiscogs
 * populates on first use and relies on Discogs being first.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.App.Features.CdRipper;

/// <summary>
/// Filename is set only for External sources and holds the script key from the engine.
/// </summary>
public class DownloadSource
{
    public string? DisplayName { get; set; }
    public TagDownloaderSource DownloadSourceType { get; set; }
    public string? Filename { get; set; }
}

public class CdRipSelectSourceViewModel : ViewModelBase
{
    private DownloadSource? _selectedItem;

    private System.Collections.ObjectModel.ObservableCollection<DownloadSource>? _sources;

    /// <summary>
    /// Only SelectDiscogs checks this. Calling Populate directly always rebuilds the list and
    /// resets the selection.
    /// </summary>
    private bool IsPopulated { get; set; }

    private ITagDownloaderEngine TagDownloaderEngine { get; init; }

    public DownloadSource? SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(() => SelectedItem);
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<DownloadSource>? Sources
    {
        get => _sources;
        set
        {
            _sources = value;
            OnPropertyChanged(() => Sources);
        }
    }

    public CdRipSelectSourceViewModel()
    {
        TagDownloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
    }

    /// <summary>
    /// Populate always puts Discogs first, so First() selects it. If Sources was later replaced
    /// with an empty collection, First() throws.
    /// </summary>
    public void SelectDiscogs()
    {
        if (!IsPopulated)
        {
            Populate();
        }

        SelectedItem = _sources!.First();
    }

    public void Populate()
    {
        var sources = new List<DownloadSource>
        {
            new()
            {
                DisplayName = "Discogs (internal)",
                DownloadSourceType = TagDownloaderSource.Discogs
            },
            new()
            {
                DisplayName = "MusicBrainz (internal)",
                DownloadSourceType = TagDownloaderSource.MusicBrainz
            }
        };

        if (GeneralAppHelpers.IsPremiumVersion)
        {
            // Each key becomes the script's Filename and its value becomes the displayed name.
            var scripts = TagDownloaderEngine.GetAllScripts(ScriptType.ScriptTypeTagDownloader, false);
            foreach (var key in scripts.Keys)
            {
                sources.Add(new DownloadSource
                {
                    DisplayName = scripts[key],
                    DownloadSourceType = TagDownloaderSource.External,
                    Filename = key,
                });
            }
        }

        // Replacing the whole collection raises one Sources change. The two built-in entries keep
        // Count above zero, so a selection is always made.
        Sources = new System.Collections.ObjectModel.ObservableCollection<DownloadSource>(sources);
        if (Sources.Count > 0)
        {
            SelectedItem = Sources.First();
        }

        IsPopulated = true;
    }
}
