/*
 * Runs the dialog that makes a new SQLite database file. The browse command fills
 * DatabaseSettings.SQLiteDatabaseFilename from a save dialog. The create command refuses an
 * existing file, builds ConnectionData and runs the repository's CreateDatabase on a worker
 * thread. Every property change on the assigned settings re-queries the create command, which is
 * enabled only while a filename is set. On failure the user sees a message, the exception is
 * logged and the dialog stays open.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Models;
using Microsoft.Win32;
using Streamer.Launcher.Annotations;
using Streamer.Launcher.Commands.Base;
using Streamer.Launcher.Infrastructure.Commands.Base;
using Streamer.Launcher.Infrastructure.Helpers;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.ViewModels.Partials;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.ViewModels;

/// <summary>
/// View model for the create database dialog: a new SQLite library at a chosen file. The caller
/// assigns DatabaseSettings; on success they hold the new file and the dialog closes with true.
/// </summary>
public class CreateDatabaseWindowViewModel : IViewModel, INotifyPropertyChanged
{
    private readonly ICreateDatabaseRepository _createDatabaseRepository;
    private readonly IImLog _logger;

    private DatabaseSettings _databaseSettings;
    private ICommand _browseForSQLiteDatabaseCommand;
    private AsyncCommand<object> _createCommand;

    public CreateDatabaseWindowViewModel(ICreateDatabaseRepository createDatabaseRepository, IImLog logger)
    {
        _createDatabaseRepository = createDatabaseRepository;
        _logger = logger;
    }

    public DatabaseSettings DatabaseSettings
    {
        get => _databaseSettings;
        set
        {
            _databaseSettings = value;
            // The handler is attached to each settings object that is assigned and is never
            // removed, so any property change on it re-queries CreateCommand. Assigning null
            // throws NullReferenceException here.
            _databaseSettings.PropertyChanged += (sender, args) => _createCommand?.RaiseCanExecuteChanged();
            OnPropertyChanged();
        }
    }

    public ICommand BrowseForSQLiteDatabaseCommand => _browseForSQLiteDatabaseCommand ??= new RelayCommand(() =>
    {
        var dialog = new SaveFileDialog { DefaultExt = ".db", Filter = "SQLite database (*.db)|*.db" };

        // ShowDialog returns bool?, and only an explicit true (Save pressed) sets the filename;
        // cancelling leaves the previous name unchanged.
        if (dialog.ShowDialog() == true)
            DatabaseSettings.SQLiteDatabaseFilename = dialog.FileName;
    });

    /// <summary>
    /// Creates the library (tables, default user and settings) off the UI thread while the busy
    /// window shows. An existing file is not overwritten.
    /// </summary>
    public ICommand CreateCommand => _createCommand ??= new AsyncCommand<object>(async window =>
    {
        if (File.Exists(DatabaseSettings.SQLiteDatabaseFilename))
        {
            MessageBox.Show("The file already exists. Please choose a new file name.");
            return;
        }

        try
        {
            using (new BusyWindowFactory("Creating database", "Creating the Helium database..."))
            {
                var connectionData = new ConnectionData
                {
                    DatabaseType = DatabaseTypes.SQLite,
                    Filename = DatabaseSettings.SQLiteDatabaseFilename
                };
                // Task.Run keeps CreateDatabase off the UI thread. The await resumes on the
                // captured UI context, so the settings and window below are touched from the UI
                // thread. An exception from CreateDatabase comes through the await into the catch.
                await Task.Run(() => _createDatabaseRepository.CreateDatabase(connectionData, true));
            }

            // Set only after CreateDatabase has returned, so a failed creation leaves the selected
            // type as it was.
            DatabaseSettings.SelectedType = DatabaseTypes.SQLite;

            // A parameter that is not a RadWindow leaves the dialog open, even though the database
            // was created.
            if (window is RadWindow radWindow)
            {
                radWindow.DialogResult = true;
                radWindow.Close();
            }
        }
        catch (Exception exception)
        {
            MessageBox.Show("An error occurred while creating the database. This error has been logged.");
            _logger.Error("Unable to create database.", exception, false);
        }
    }, window => !string.IsNullOrEmpty(DatabaseSettings?.SQLiteDatabaseFilename));

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
}
