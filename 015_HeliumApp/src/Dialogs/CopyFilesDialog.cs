using System.IO;
using Helium.App.Models.Helpers;
using Microsoft.VisualBasic.FileIO;

namespace Helium.App.Dialogs;

/// <summary>
/// Copies files into a folder through the Windows shell, with its progress and conflict dialogs.
/// </summary>
public static class CopyFilesDialog
{
    /// <summary>Copies each file of the list into <paramref name="folder"/>; no folder (the picker was cancelled) copies nothing.</summary>
    public static void CopyFiles(IMFileList files, string folder)
    {
        if (string.IsNullOrEmpty(folder))
        {
            return;
        }
        foreach (var file in files.FileList)
        {
            FileSystem.CopyFile(file.Filename, Path.Combine(folder, Path.GetFileName(file.Filename)), UIOption.AllDialogs, UICancelOption.DoNothing);
        }
    }
}
