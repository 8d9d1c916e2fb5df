/*
 * Shows a modal dialog that collects FLAC repair options: whether to back up, the backup folder,
 * and a repair threshold. RepairFlacFiles opens the window, and its Loaded handler fills the
 * controls from the HeliumGlobal settings. After the window closes, the choices are packaged into
 * a FlacRepairSettings and written back to HeliumGlobal whether the user confirmed or cancelled.
 */
using System.Windows.Controls;
using Helium.App.Models;
using Helium.App.UserControls;
using System.Windows;
using Helium.App.Helpers;

namespace Helium.App.Dialogs
{
    public class FlacRepairSettings
    {
        public bool Cancelled { get; set; }
        public bool Backup { get; set; }
        public string BackupPath { get; set; }
    }

    /// <summary>
    /// Interaction logic for RepairFlacWindow.xaml
    /// </summary>
    public partial class RepairFlacWindow : ImBaseWindow
    {
        public RepairFlacWindow()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
        }

        /// <summary>
        /// Cancelled is true unless the OK button set DialogResult to true, so closing the window
        /// any other way also counts as cancelled.
        /// </summary>
        public static FlacRepairSettings RepairFlacFiles()
        {
            var dlg = new RepairFlacWindow();
            dlg.ShowDialog();

            var settings =  new FlacRepairSettings
            {
                Backup = dlg.BackupCheckbox.IsChecked.Value,
                Cancelled = (dlg.DialogResult != true),
                BackupPath = dlg.DestPathTextBox.Text,
            };
            HeliumGlobal.Instance.FlacBackup = dlg.BackupCheckbox.IsChecked.Value;
            HeliumGlobal.Instance.FlacBackupPath = dlg.DestPathTextBox.Text;
            HeliumGlobal.Instance.FlacRepairThreshold = (int)dlg.ThresholdUpDown.Value.Value;

            return settings;
        }

        private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void RepairFlacWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            BringToFront();
            BackupCheckbox.IsChecked = HeliumGlobal.Instance.FlacBackup;
            DestPathTextBox.Text = HeliumGlobal.Instance.FlacBackupPath;
            var currThreshold = HeliumGlobal.Instance.FlacRepairThreshold;
            ThresholdUpDown.Minimum = 32;
            // A stored threshold below 32 is replaced by 64, so a stored 0 shows as 64. The
            // minimum of 32 bounds any value the user enters.
            ThresholdUpDown.Value = currThreshold >= 32 ? currThreshold : 64;
        }

        private void BrowseButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralToolHelpers.SelectFolder(string.Empty, folder =>
            {
                DestPathTextBox.Text = folder;
            });
        }
    }
}
