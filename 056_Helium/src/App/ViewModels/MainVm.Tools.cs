using System.Linq;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The main window's commands whose windows are built with the filename-to-tag and Discogs-ids features.
    /// </summary>
    public partial class MainVm
    {
        partial void InitToolCommands()
        {
            FilenameToTagCommand = new RelayCommand(async _ =>
                await Helium.App.Features.NewFilenameToTag.NewFilenameToTagWindow.ShowFilenameToTag(await SelectedFilesAsync()));
            CalculateDiscogsIdsForReleasesCommand = new RelayCommand(async _ =>
                Helium.App.Features.TagDownloader.DiscogsIdsFromTagsWindow.ExecuteDiscogsIdsFromTags(await SelectedFilesAsync()));
        }
    }
}
