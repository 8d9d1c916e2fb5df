using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Restore;

/// <summary>
/// The restore wizard (menu and toolbar Restore). Step one picks a backup zip written by
/// BackupService.PerformBackupAsync; Next extracts it and reads its index.json, and the page of the
/// backup's database type shows what the backup holds. Restore then copies the user settings back,
/// restores the database through the page, copies pictures and scripts back, and restarts Helium so
/// the restored settings and connection are read.
/// </summary>
public partial class RestoreWizardWindow : ImBaseWindow, IRestoreWizard
{
    private RestoreSteps _step = RestoreSteps.SelectRestoreFile;

    private string _restoreFile;

    private DatabaseTypes _databaseType;

    private IRestorePage _page;

    public BackupHolder? BackupHolder { get; set; }

    /// <summary>
    /// The folder the backup zip is extracted into; the pages read the database file from it.
    /// </summary>
    public string RootPath { get; private set; }

    /// <summary>
    /// The folder holding the chosen backup zip.
    /// </summary>
    public string RestoreFileFolder { get; private set; }

    public RestoreWizardWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        ShowStep();
    }

    public static void ShowRestoreWizard()
    {
        new RestoreWizardWindow().ShowDialog();
    }

    public void EnableNext(bool isEnabled)
    {
        NextButton.IsEnabled = isEnabled;
    }

    public void SetRestoreFile(string file)
    {
        _restoreFile = file;
        RestoreFileTb.Text = file;
        RestoreFileFolder = Path.GetDirectoryName(file);
        EnableNext(File.Exists(file));
    }

    /// <summary>
    /// Chooses the settings page for the backup's database type.
    /// </summary>
    public void SetDatabaseType(DatabaseTypes databaseTypes)
    {
        _databaseType = databaseTypes;
        _page = databaseTypes switch
        {
            DatabaseTypes.SQLite => new RestoreSQLitePage(this),
            DatabaseTypes.SQLServer => new RestoreSqlServerPage(this),
            DatabaseTypes.MySQL => new RestoreMySqlPage(this),
            DatabaseTypes.PostgreSQL => new RestorePostgrePage(this),
            DatabaseTypes.SQLServerCompact => new RestoreSqlServerCompactPage(this),
            _ => null
        };
    }

    private void ShowStep()
    {
        SelectFilePanel.Visibility = _step == RestoreSteps.SelectRestoreFile ? Visibility.Visible : Visibility.Collapsed;
        PageFrame.Visibility = _step == RestoreSteps.SettingsStep ? Visibility.Visible : Visibility.Collapsed;
        BackButton.IsEnabled = _step == RestoreSteps.SettingsStep;
        NextButton.Content = _step == RestoreSteps.SettingsStep ? "Restore" : "Next";
        EnableNext(_step == RestoreSteps.SettingsStep || File.Exists(_restoreFile));
    }

    private void BrowseButton_OnClick(object sender, RoutedEventArgs e)
    {
        var file = FileDialogHelper.SelectFile("Backup (*.zip)|*.zip", ".zip");
        if (!string.IsNullOrEmpty(file))
        {
            SetRestoreFile(file);
        }
    }

    private void BackButton_OnClick(object sender, RoutedEventArgs e)
    {
        _step = RestoreSteps.SelectRestoreFile;
        ShowStep();
    }

    private async void NextButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (_step == RestoreSteps.SelectRestoreFile)
        {
            await OpenBackupAsync();
        }
        else
        {
            await RestoreAsync();
        }
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Extracts the zip into a fresh GUID folder under the temp path (as the backup builds it) and
    /// reads the backup holder from its index.json.
    /// </summary>
    private async Task OpenBackupAsync()
    {
        EnableNext(false);
        StatusText.Text = "Extracting backup files...";
        DeleteRootPath();
        RootPath = Path.Combine(HeliumGlobal.Instance.TempPath, Guid.NewGuid().ToString());
        var file = _restoreFile;
        var rootPath = RootPath;
        try
        {
            BackupHolder = await Task.Run(() =>
            {
                ZipFile.ExtractToDirectory(file, rootPath);
                var index = Path.Combine(rootPath, "index.json");
                return File.Exists(index) ? JsonSerializer.Deserialize<BackupHolder>(File.ReadAllText(index)) : null;
            });
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Restore: " + ex.Message);
            BackupHolder = null;
        }

        StatusText.Text = string.Empty;
        if (BackupHolder?.ConnectionData == null)
        {
            MessageBoxWindow.ShowMessage("The file is not a Helium backup: " + _restoreFile, "Restore");
            EnableNext(true);
            return;
        }

        SetDatabaseType(BackupHolder.ConnectionData.DatabaseType);
        if (_page == null)
        {
            MessageBoxWindow.ShowMessage("A backup of a " + _databaseType + " database cannot be restored.", "Restore");
            EnableNext(true);
            return;
        }

        PageFrame.Content = _page;
        _page.Populate();
        _step = RestoreSteps.SettingsStep;
        ShowStep();
    }

    /// <summary>
    /// The database target is checked before anything is copied, so a wrong server entry leaves the
    /// wizard open. The user settings go first, so a restored database connection is not overwritten
    /// by the backup's db.json. A part that fails is listed in the closing message.
    /// </summary>
    private async Task RestoreAsync()
    {
        if (!_page.CanProceed())
        {
            MessageBoxWindow.ShowMessage("The database in use cannot be restored over. Please choose another target.", "Restore");
            return;
        }

        if (!CheckDatabaseTarget(out var databaseExists))
        {
            return;
        }

        var problems = new List<string>();
        EnableNext(false);
        BackButton.IsEnabled = false;
        StatusText.Text = "Restoring backup...";

        var restoredSettings = false;
        if (_page.UserSettings)
        {
            restoredSettings = RunPart("User settings", problems, RestoreUserSettings);
        }

        var restoredDatabase = false;
        if (RestoreDatabaseChosen)
        {
            try
            {
                restoredDatabase = await RestoreDatabaseAsync(databaseExists);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Restore database: " + ex.Message);
            }

            if (!restoredDatabase)
            {
                problems.Add("Database: " + BackupHolder!.LocalDatabaseName);
            }
        }

        if (_page.Pictures)
        {
            RunPart("Pictures", problems, RestorePictures);
        }

        if (_page.Scripts)
        {
            RunPart("Scripts", problems, () => GeneralToolHelpers.CopyFolderAndSubFolders(Path.Combine(RootPath, "scripts"), TalrofenHelpers.AppScriptsFolder));
        }

        StatusText.Text = string.Empty;
        RestoreProgressBar.Visibility = Visibility.Collapsed;
        MessageBoxWindow.ShowMessage(problems.Count == 0
            ? TranslationHelper.GetString("BackupRestoredNoProblems")
            : string.Format(TranslationHelper.GetString("BackupRestoredWithProblems"), string.Join("\n", problems)), "Restore");

        Close();

        // As after opening another library: the new process reads the restored settings and
        // connection, the running one stays bound to the old ones until it ends.
        if (restoredSettings || restoredDatabase)
        {
            ServiceLocator.Instance.BassPlayer.Stop();
            ServiceLocator.Instance.BassPlayer.FreeBass();
            Process.Start(Environment.ProcessPath!);
            Application.Current.Shutdown();
        }
    }

    /// <summary>
    /// The page's Database box (each page has one; the interface carries the other three parts).
    /// </summary>
    private bool RestoreDatabaseChosen => _page switch
    {
        RestoreSQLitePage page => page.DatabaseCheckbox.IsChecked == true,
        RestoreSqlServerCompactPage page => page.DatabaseCheckbox.IsChecked == true,
        RestoreSqlServerPage page => page.DatabaseCheckbox.IsChecked == true,
        RestoreMySqlPage page => page.DatabaseCheckbox.IsChecked == true,
        RestorePostgrePage page => page.DatabaseCheckbox.IsChecked == true,
        _ => false
    };

    /// <summary>
    /// For the server databases: the entries are complete, the server answers and, where the
    /// database already exists, the user agrees to restore into it. The pages' tests pass at once
    /// when the database part is not chosen.
    /// </summary>
    private bool CheckDatabaseTarget(out bool databaseExists)
    {
        databaseExists = false;
        switch (_page)
        {
            case RestoreSqlServerPage sqlServerPage:
                if (sqlServerPage.DatabaseCheckbox.IsChecked == true && !sqlServerPage.AllFieldsAreFilled)
                {
                    MessageBoxWindow.ShowMessage("Please fill in the server, the database and the destination folder.", "Restore");
                    return false;
                }

                return sqlServerPage.TestDatabaseConnection(out databaseExists) && ConfirmExisting(databaseExists, sqlServerPage.DatabaseTb.Text);

            case RestoreMySqlPage mySqlPage:
                return mySqlPage.TestDatabaseConnection(out databaseExists) && ConfirmExisting(databaseExists, mySqlPage.DatabaseTb.Text);

            case RestorePostgrePage postgrePage:
                return postgrePage.TestDatabaseConnection(out databaseExists) && ConfirmExisting(databaseExists, postgrePage.DatabaseTb.Text);
        }

        return true;
    }

    /// <summary>
    /// Runs the page's restore; the page shows what went wrong.
    /// </summary>
    private async Task<bool> RestoreDatabaseAsync(bool databaseExists)
    {
        switch (_page)
        {
            case RestoreSQLitePage sqlitePage:
                return sqlitePage.RestoreSqliteDatabase();

            case RestoreSqlServerCompactPage compactPage:
                return compactPage.RestoreSqlCompactDatabase();

            case RestoreSqlServerPage sqlServerPage:
                return sqlServerPage.RestoreSqlServerDatabase();

            case RestoreMySqlPage mySqlPage:
                // mysql reads the dump into an existing database.
                if (!databaseExists)
                {
                    mySqlPage.CreateDatabase();
                }

                RestoreProgressBar.Value = 0;
                RestoreProgressBar.Visibility = Visibility.Visible;
                return await mySqlPage.RestoreMySqlDatabase(percent => GeneralAppHelpers.InvokeOnUiThread(() => RestoreProgressBar.Value = percent));

            case RestorePostgrePage postgrePage:
                // pg_restore restores into an existing database.
                if (!databaseExists)
                {
                    postgrePage.CreateDatabase();
                }

                return await postgrePage.RestorePostgreDatabase();
        }

        return false;
    }

    private static bool ConfirmExisting(bool databaseExists, string database)
    {
        return !databaseExists || MessageBoxWindow.ShowMessageQuery($"The database {database} already exists. Restore the backup into it?",
            "Restore", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
    }

    private static bool RunPart(string part, List<string> problems, Action restore)
    {
        try
        {
            restore();
            return true;
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Restore {part}: {ex.Message}");
            problems.Add(part);
            return false;
        }
    }

    /// <summary>
    /// The backup holds the settings files of the application folder in its root, beside index.json.
    /// </summary>
    private void RestoreUserSettings()
    {
        foreach (var file in Directory.GetFiles(RootPath, "*.json"))
        {
            if (Path.GetFileName(file).Equals("index.json", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            File.Copy(file, Path.Combine(TalrofenHelpers.AppRootFolder, Path.GetFileName(file)), true);
        }
    }

    private void RestorePictures()
    {
        var picturesRoot = Path.Combine(RootPath, "pictures");
        GeneralToolHelpers.CopyAllFilesFromFolder(Path.Combine(picturesRoot, "Album Pictures"), HeliumGlobal.Instance.AlbumImageFolder);
        GeneralToolHelpers.CopyAllFilesFromFolder(Path.Combine(picturesRoot, "Artist Pictures"), HeliumGlobal.Instance.ArtistImageFolder);
        GeneralToolHelpers.CopyAllFilesFromFolder(Path.Combine(picturesRoot, "Label Pictures"), HeliumGlobal.Instance.LabelImageFolder);
    }

    private void DeleteRootPath()
    {
        if (!string.IsNullOrEmpty(RootPath) && Directory.Exists(RootPath))
        {
            Directory.Delete(RootPath, true);
        }
    }

    private void RestoreWizardWindow_OnClosed(object sender, WindowClosedEventArgs e)
    {
        DeleteRootPath();
    }
}
