using System.IO;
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
                if (dlg.ShowDialog() != true)
                    return;

                // A cancelled or failed part leaves no file.
                var newFiles = dlg.NewFiles.Where(File.Exists).ToList();
                if (dlg.AddToLibrary && newFiles.Count > 0)
                    GeneralAppHelpers.GeneralAddToDbDirect(newFiles);

                // The source goes when asked for (FileToDelete is then set), and only once every part was written.
                if (!string.IsNullOrEmpty(dlg.FileToDelete) && newFiles.Count > 0 && newFiles.Count == dlg.NewFiles.Count && File.Exists(dlg.FileToDelete))
                    File.Delete(dlg.FileToDelete);
            });
        }
    }
}
