/*
 * Imports the library of an installed Helium11 into an empty current library, then restarts the
 * app. The load handler refuses to go on when the current library has any tracks, albums or
 * artists, or when Helium11 is not installed. Otherwise it reads Helium11's connection settings,
 * shows the pane for that database type and checks that the database is valid. The OK handler
 * relies on the connection data and visible pane set during load. It runs the import modally,
 * copies the picture folders, and starts a new instance of the app.
 */
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.Business;
using Helium.App.Models.Helpers;
using Helium.Abstractions.Types;
using Telerik.Windows.Controls;
using Helium.Models;
namespace Helium.App.Features.Helium11Import
{
    /// <summary>
    /// Interaction logic for Helium11ImportWindow.xaml
    /// </summary>
    public partial class Helium11ImportWindow : RadWindow
    {
        /// <summary>
        /// Pane shown for the detected database type; it is hidden again when validation fails or
        /// when the import starts.
        /// </summary>
        private UIElement _visiblePane;
        /// <summary>
        /// Helium11 connection settings read during load and handed to the progress window on OK.
        /// </summary>
        private ConnectionData _importConnectionData;

        public Helium11ImportWindow()
        {
            InitializeComponent();

            // Set the owner
            Owner = (ContentControl)Application.Current.MainWindow;
        }

        private void Helium11ImportWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The same instance supplies the library counts here and the import validation further
            // down.
            GeneralBusiness generalBusiness = new GeneralBusiness();
            StatusBarHelper sbd = generalBusiness.StatusbarData;

            // first check if there is data in the current database
            if (sbd.Tracks != 0 || sbd.Albums != 0 || sbd.Artists != 0)
            {
                // Returning here skips every line that enables OK, so no import can start into a
                // non-empty library.
                NotEmptyErrorPane.Visibility = Visibility.Visible;
                return;
            }

            if (!GeneralAppHelpers.IsHelium11Installed())
            {
                Helium11NotFoundPane.Visibility = Visibility.Visible;
                return;
            }

            // read the connection settings
            _importConnectionData = GeneralAppHelpers.Helium11ConnectionData();

            // Each recognised type shows its pane, writes the import target and enables OK. For
            // SQL Server with server S and database D, the second line reads "S\D". Compact shows
            // the file name instead.
            switch (_importConnectionData.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    SqlCompactPane.Visibility = Visibility.Visible;
                    CEFilename.Text = string.Format("{0}\r\n{1}", "-Import the Sql Server Compact database:", _importConnectionData.Filename);
                    _visiblePane = SqlCompactPane;
                    OKButton.IsEnabled = true;
                    break;
                case DatabaseTypes.SQLServer:
                    SqlServerPane.Visibility = Visibility.Visible;
                    MSSQL_Server.Text = string.Format("{0}\r\n{1}\\{2}", "-Import the Sql Server database:", _importConnectionData.Server, _importConnectionData.Database);
                    _visiblePane = SqlServerPane;
                    OKButton.IsEnabled = true;
                    break;
                case DatabaseTypes.MySQL:
                    MySqlPane.Visibility = Visibility.Visible;
                    MYSQL_Server.Text = string.Format("{0}\r\n{1}\\{2}", "-Import the MySql database:", _importConnectionData.Server, _importConnectionData.Database);
                    _visiblePane = MySqlPane;
                    OKButton.IsEnabled = true;
                    break;
            }

            // Validation runs after the switch, so a failure hides the pane just shown and turns
            // OK off again.
            string errorMsg = string.Empty;
            if (!generalBusiness.IsValidImportDatabase(_importConnectionData, out errorMsg))
            {
                MessageBoxWindow.ShowMessage(errorMsg, "");
                _visiblePane.Visibility = Visibility.Hidden;
                InvalidDatabase.Visibility = Visibility.Visible;
                OKButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Copies only the top-level files of the album, artist and label picture folders into the
        /// matching image folders. File.Copy is called without overwrite, so a file already in the
        /// target throws. Like any other copy failure, it is swallowed and that file is skipped. A
        /// missing source folder is skipped as a whole.
        /// </summary>
        private void CopyPicturesFromHelium11()
        {
            // copy the album images
            StatusTb.Text = "Copying album pictures";
            string sourcePath = GeneralAppHelpers.Helium11AlbumPicturePaths;
            string destPath = HeliumGlobal.Instance.AlbumImageFolder;

            if (Directory.Exists(sourcePath))
            {
                foreach (string f in Directory.GetFiles(sourcePath))
                {
                    try { File.Copy(f, Path.Combine(destPath, Path.GetFileName(f))); }
                    catch { }
                }
            }

            // copy the artist images
            StatusTb.Text = "Copying artist pictures";
            sourcePath = GeneralAppHelpers.Helium11ArtistPicturePaths;
            destPath = HeliumGlobal.Instance.ArtistImageFolder;

            if (Directory.Exists(sourcePath))
            {
                foreach (string f in Directory.GetFiles(sourcePath))
                {
                    try { File.Copy(f, Path.Combine(destPath, Path.GetFileName(f))); }
                    catch { }
                }
            }

            // copy the label images
            StatusTb.Text = "Copying label pictures";
            sourcePath = GeneralAppHelpers.Helium11LabelPicturePaths;
            destPath = HeliumGlobal.Instance.LabelImageFolder;

            if (Directory.Exists(sourcePath))
            {
                foreach (string f in Directory.GetFiles(sourcePath))
                {
                    try { File.Copy(f, Path.Combine(destPath, Path.GetFileName(f))); }
                    catch { }
                }
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Disabling OK first stops a second click from starting another import.
            OKButton.IsEnabled = false;
            _visiblePane.Visibility = Visibility.Hidden;
            ProgressPane.Visibility = Visibility.Visible;

            Dialogs.ImportDbProgressWindow window = new Dialogs.ImportDbProgressWindow();
            window.ImportConnectionData = _importConnectionData;
            window.ImportCapitalization = true;
            // ShowDialog blocks until the progress window closes, so pictures are copied only
            // after the database import finishes.
            window.ShowDialog();
            CopyPicturesFromHelium11();

            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_LibraryImported", StringCasing.Normal), "");
            // Cached explorer nodes belong to the old library and are cleared before shutdown.
            HeliumGlobal.Instance.ClearMusicExplorerNodeData();

            // Playback is stopped and the audio library freed before the process exits.
            Classes.BassPlayer.Instance.Stop();
            Classes.BassPlayer.Instance.FreeBass();

            // Launches a new instance from the app's own assembly path and then shuts this one
            // down, so the next session opens on the imported library.
            System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }
    }
}
