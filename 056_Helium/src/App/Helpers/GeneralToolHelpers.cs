/*
 * Wraps the Windows common dialogs for choosing a folder, opening a file and saving a file, each
 * reporting the chosen path only when the user confirms the dialog.
 */
using Microsoft.Win32;
using Application = System.Windows.Application;

namespace Helium.App.Helpers;

public static class GeneralToolHelpers
{
    /// <summary>
    /// Shows the dialog on the UI thread through InvokeOnUiThread. completeAction runs only when
    /// the user confirms; cancelling does nothing.
    /// </summary>
    public static void SelectFolder(string initialDirectory, Action<string> completeAction, string title = "")
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var dialog = new OpenFolderDialog { Title = title };

            if (dialog.ShowDialog() == true)
                completeAction.Invoke(dialog.FolderName);
        });
    }

    /// <summary>
    /// result stays empty unless the user confirms. The dialog is owned by the application's main
    /// window, and the return value tells whether a file was chosen.
    /// </summary>
    public static bool OpenFileDialogNew(out string result, string initialDir = "", string title = "",
        string filter = "", string defaultExt = "")
    {
        result = string.Empty;

        var dialog = new OpenFileDialog
        {
            InitialDirectory = initialDir,
            Title = title,
            Filter = filter,
            DefaultExt = defaultExt
        };

        if (dialog.ShowDialog(Application.Current.MainWindow) == true)
        {
            result = dialog.FileName;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Works like OpenFileDialogNew, but with a save dialog, so the returned path may name a file
    /// that does not exist yet.
    /// </summary>
    public static bool SaveFileDialogNew(out string result, string initialDir = "", string title = "",
        string filter = "", string defaultExt = "")
    {
        result = string.Empty;

        var dialog = new SaveFileDialog
        {
            InitialDirectory = initialDir,
            Title = title,
            Filter = filter,
            DefaultExt = defaultExt
        };

        if (dialog.ShowDialog(Application.Current.MainWindow) == true)
        {
            result = dialog.FileName;
            return true;
        }

        return false;
    }
}
