/*
 * Shows a modal dialog where the user builds a list of file paths with a multi-select open-file
 * dialog, removes entries one at a time, then confirms or cancels. SelectFilesFromScript blocks on
 * ShowDialog and returns the collected list only when OK set DialogResult to true. The add and
 * remove handlers detach the list box's ItemsSource before changing _selectedFiles and reattach it
 * afterwards, because a plain List raises no change notifications.
 */
using System.Collections.Generic;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Startup;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    public partial class ScriptSelectFilesWindow : RadWindow
    {
        private readonly List<string> _selectedFiles;

        public ScriptSelectFilesWindow()
        {
            _selectedFiles = new List<string>();
            InitializeComponent();

            var gs = ServiceLocator.Instance.Resolve<IGlobalState>();
            // Uses the script owner window from global state when it is set, otherwise the
            // application's main window.
            Owner = gs.ScriptOwnerWindow ?? Application.Current.MainWindow;
        }

        public static List<string> SelectFilesFromScript()
        {
            var w = new ScriptSelectFilesWindow();
            w.ShowDialog();

            if (w.DialogResult.GetValueOrDefault())
            {
                // Returns the same list instance that the list box displayed, not a copy.
                return w._selectedFiles;
            }
            else
            {
                // Cancel or closing the window yields an empty list, not null.
                return new List<string>();
            }
        }

        private void AddFilesButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (GeneralToolHelpers.OpenFileDialogNewMulti(out var lst))
            {
                FilesListBox.ItemsSource = null;
                // Paths are appended, so earlier picks stay and a path chosen twice appears twice.
                foreach (var fn in lst)
                {
                    _selectedFiles.Add(fn);
                }
                FilesListBox.ItemsSource = _selectedFiles;
            }
        }

        private void RemoveFilesButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (FilesListBox.SelectedItem != null)
            {
                // The index is read before detaching ItemsSource, since detaching empties the box
                // and its selection.
                var index = FilesListBox.SelectedIndex;
                
                FilesListBox.ItemsSource = null;
                _selectedFiles.RemoveAt(index);
                FilesListBox.ItemsSource = _selectedFiles;
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
