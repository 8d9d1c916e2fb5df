/*
 * Wraps the open and save file dialogs in GeneralToolHelpers so that each method returns the
 * chosen path, or an empty string when the helper reports false. The save methods pass the default
 * path as the starting folder only when it is usable, and the text variants fix the filter to .txt
 * files.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.IO;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Helium.App.Helpers
{
    public class FileDialogHelper
    {
        /// <summary>
        /// The out path is discarded whenever the helper returns false, so callers test for an
        /// empty string rather than null.
        /// </summary>
        public static string SelectFile(string filter, string defaultExtension)
        {
            if (!GeneralToolHelpers.OpenFileDialogNew(
                    out string filePath, string.Empty, string.Empty, filter,
                    defaultExtension))
            {
                return string.Empty;
            }
            
            return filePath;
        }

        public static string SaveFile(string defaultPath, string filter, string defaultExtension)
        {
            // A bare backslash or a folder that does not exist (for example "C:\missing") becomes
            // an empty string instead of the starting directory.
            var initialDirectory = defaultPath != @"\" && Directory.Exists(defaultPath) ? defaultPath : string.Empty;

            if (!GeneralToolHelpers.SaveFileDialogNew(
                    out string filePath, initialDirectory, string.Empty, filter,
                    defaultExtension))
            {
                return string.Empty;
            }

            return filePath;
        }

        public static string SelectTextFile()
        {
            // The filter holds two label-and-pattern pairs separated by '|', so the second entry
            // lets any file be picked.
            if (!GeneralToolHelpers.OpenFileDialogNew(
                    out string filePath, string.Empty, string.Empty, "Textfile (*.txt)|*.txt|All files|*.*",
                    ".txt"))
            {
                return string.Empty;
            }

            return filePath;
        }

        public static string SaveTextFile(string defaultPath)
        {
            // This follows the same starting-folder rule as SaveFile.
            var initialDirectory = defaultPath != @"\" && Directory.Exists(defaultPath) ? defaultPath : string.Empty;

            if (!GeneralToolHelpers.SaveFileDialogNew(
                    out string filePath, initialDirectory,
                    string.Empty, "Textfile (*.txt)|*.txt|All files|*.*", ".txt"))
            {
                return string.Empty;
            }

            return filePath;
        }
    }
}
