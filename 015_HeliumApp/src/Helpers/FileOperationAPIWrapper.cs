using Microsoft.VisualBasic.FileIO;

namespace Helium.App.Helpers;

/// <summary>
/// File operations through the Windows shell, with its progress and conflict dialogs.
/// </summary>
public static class FileOperationAPIWrapper
{
    /// <summary>
    /// Copies the folder sourceFolder, with all it holds, into destFolder (as destFolder\&lt;folder name&gt;), as the
    /// Explorer does.
    /// </summary>
    public static void CopyFolder(string sourceFolder, string destFolder)
    {
        var target = Path.Combine(destFolder, Path.GetFileName(sourceFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
        FileSystem.CopyDirectory(sourceFolder, target, UIOption.AllDialogs, UICancelOption.DoNothing);
    }
}
