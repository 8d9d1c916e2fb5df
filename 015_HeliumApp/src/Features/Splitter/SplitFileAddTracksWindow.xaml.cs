/*
 * A dialog that lets the user pick one of four ways to split ActiveFile into tracks: a CUE file,
 * equal parts, a fixed length, or the file's embedded subtracks. The caller sets ActiveFile and Vm
 * before showing the window. On load, the subtrack option is shown only when the loaded audio file
 * reports non-empty Subtracks. The confirm button records DialogResult and closes, and the caller
 * then awaits ProcessResultAsync, which turns the checked radio button into a single call on Vm.
 * Failures there are shown to the user and logged, not rethrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Helpers;
using ZalreLia;

namespace Helium.App.Features.Splitter
{
    /// <summary>
    /// Interaction logic for SplitFileAddTracksWindow.xaml
    /// </summary>
    public partial class SplitFileAddTracksWindow
    {
        public string ActiveFile { get; set; }
        public ISplitTracksSource Vm { get; set; }

        public SplitFileAddTracksWindow()
        {
            InitializeComponent();

            // The window is always owned by the application's main window, whichever window opened
            // it.
            Owner = (Window)Application.Current.MainWindow;

            // Starts the length picker at today's date with the time of day at 00:00:00; the whole
            // DateTime is later passed to AddTracksWithSameLength.
            var now = DateTime.Now;
            DateTime? date = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            SameLengthInput.Value = date;
        }

        private void BrowseCueButton_Click(object sender, RoutedEventArgs e)
        {
            string path = String.Empty;
            string cueFile;

            try
            {
                // GetDirectoryName throws ArgumentException on invalid path characters, and that
                // is swallowed so the dialog opens with no start folder; a bare "\" root or a
                // missing folder also leaves path empty.
                var dir = Path.GetDirectoryName(ActiveFile);
                if (dir != @"\" && Directory.Exists(dir))
                {
                    path = dir;
                }
            }
            catch (ArgumentException)
            {
            }
            // Only a confirmed selection replaces the text box; cancelling keeps the previous CUE
            // path.
            if (GeneralToolHelpers.OpenFileDialogNew(out cueFile, path, String.Empty, @"CUE files (*.cue)|*.cue", ".cue"))
            {
                CueTextBox.Text = cueFile;
            }
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // ProcessResultAsync acts only when DialogResult is true, so this is the sole path
            // that leads to tracks being created.
            DialogResult = true;
            Close();
        }

        public async Task ProcessResultAsync()
        {
            if (DialogResult == true)
            {
                try
                {
                    // Radio buttons are tested in a fixed order and only the first checked one is
                    // used; if none is checked, nothing is added.
                    if (CueRadioButton.IsChecked == true)
                    {
                        Vm.AddTracksFromCueFile(CueTextBox.Text, ActiveFile);
                    }
                    else if (EqualPartsRadioButton.IsChecked == true)
                    {
                        // Value.Value unwraps a nullable, so an empty input throws
                        // InvalidOperationException, which the catch below reports like any other
                        // failure.
                        Vm.AddTracksFromEqualParts(ActiveFile, (int)PartsNumericUpDown.Value.Value);
                    }
                    else if (SameLengthRadioButton.IsChecked == true)
                    {
                        Vm.AddTracksWithSameLength(ActiveFile, SameLengthInput.Value.Value);

                    }
                    else if (SubtracksRadioButton.IsChecked == true)
                    {
                        await Vm.AddTracksFromSubtracksAsync(ActiveFile);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the branches ends here: the user sees a generic message,
                    // and the log gets the exception message and stack trace.
                    Dialogs.MessageBoxWindow.ShowMessage("Unable to create tracks", "");
                    Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Error("Could not create tracks in splitter: " + e.Message + "\nst:" + e.StackTrace);
                }
            }
        }

        private void SplitFileAddTracksWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // If ActiveFile does not exist, the subtrack option keeps the visibility set in XAML.
            if (File.Exists(ActiveFile))
            {
                var frame = AudioFileFactory.GetInstance(false);
                frame.LoadFile(ActiveFile, false);
                SubtracksRadioButton.Visibility = !string.IsNullOrEmpty(frame.Subtracks) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
