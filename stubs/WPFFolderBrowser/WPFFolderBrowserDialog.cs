// Stand-in for WPFFolderBrowser: WPFFolderBrowserDialog with a title, shown through WPF's own
// Microsoft.Win32.OpenFolderDialog; FileName is the chosen folder.
using Microsoft.Win32;

namespace WPFFolderBrowser
{
    public class WPFFolderBrowserDialog
    {
        private readonly OpenFolderDialog _dialog;

        public WPFFolderBrowserDialog(string title)
        {
            _dialog = new OpenFolderDialog { Title = title };
        }

        public string FileName => _dialog.FolderName;

        public bool? ShowDialog() => _dialog.ShowDialog();
    }
}
