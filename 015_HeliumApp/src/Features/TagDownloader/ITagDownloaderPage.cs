/*
 * Page contract with back and next checks, a settable UI update action and a selected album that
 * may be null.
 */
using BrateRix.Abstractions.Entities;

namespace Helium.App.Features.TagDownloader;

public interface ITagDownloaderPage
{
    Action UpdateUiAction { get; set; }
    
    bool CanGoNext();
    
    bool CanGoBack();
    
    public PluginAlbumInformation? SelectedAlbum { get; }
}
