using System.Linq;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The main window's command whose window is built with the splitter feature.
    /// </summary>
    public partial class MainVm
    {
        partial void InitSplitterCommand()
        {
            // Splits the selected file into tracks (at its cue points); the new files go to the library when asked.
            SplitFileCommand = new RelayCommand(_ =>
            {
                var file = ActiveView?.SelectedFile;
                if (string.IsNullOrEmpty(file))
                    return;

                var dlg = new Helium.App.Features.Splitter.SplitterDialog();
                dlg.SetActiveFile(file);
                if (dlg.ShowDialog() == true && dlg.AddToLibrary && dlg.NewFiles.Count > 0)
                    GeneralAppHelpers.GeneralAddToDbDirect(dlg.NewFiles.ToList());
            });
        }
    }
}
