/*
 * Shows the wizard page that restores a backed-up SQL Server database to a server and folder the
 * user picks. Populate fills the fields and checkboxes from the wizard's BackupHolder.
 * TestDatabaseConnection validates the inputs and checks the server through IDatabaseBusiness.
 * RestoreSqlServerDatabase then finds the backup file under the wizard's RootPath and restores it.
 * UpdateCanProceed, run on Populate and on text changes, sets the flag that CanProceed reports;
 * the flag blocks restoring over the connection the app is currently configured to use.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ConnectionData = Helium.Models.ConnectionData;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Features.Restore;

/// <summary>
/// Interaction logic for RestoreSqlServerPage.xaml
/// </summary>
public partial class RestoreSqlServerPage : Page, IRestorePage
{
	/// <summary>
	/// Shared wizard state; supplies BackupHolder, RootPath and RestoreFileFolder.
	/// </summary>
	private readonly IRestoreWizard _restoreWizard;

	/// <summary>
	/// Set only by UpdateCanProceed.
	/// </summary>
	private bool InternalCanProceed { get; set; }

	public RestoreSqlServerPage(IRestoreWizard restoreWizard)
	{
		InitializeComponent();
		_restoreWizard = restoreWizard;
	}

	public void Populate()
	{
		ServerNameTb.Text = _restoreWizard.BackupHolder.ConnectionData.Server;
		UserNameTb.Text = _restoreWizard.BackupHolder.ConnectionData.Username;
		DatabaseTb.Text = _restoreWizard.BackupHolder.ConnectionData.Database;
		// An empty stored username selects Windows authentication; any username selects SQL
		// authentication.
		if (string.IsNullOrEmpty(_restoreWizard.BackupHolder.ConnectionData.Username))
		{
			WaRadioButton.IsChecked = true;
		}
		else
		{
			SqlAuthRadioButton.IsChecked = true;
		}
		UserSettingsCheckbox.IsChecked = _restoreWizard.BackupHolder.UserSettings;
		DatabaseCheckbox.IsChecked = _restoreWizard.BackupHolder.Database;
		PicturesCheckbox.IsChecked = _restoreWizard.BackupHolder.Pictures;
		ScriptsCheckbox.IsChecked = _restoreWizard.BackupHolder.Scripts;

		// Parts missing from the backup stay unchecked and disabled, so the user can only deselect
		// what the backup contains.
		UserSettingsCheckbox.IsEnabled = _restoreWizard.BackupHolder.UserSettings;
		DatabaseCheckbox.IsEnabled = _restoreWizard.BackupHolder.Database;
		PicturesCheckbox.IsEnabled = _restoreWizard.BackupHolder.Pictures;
		ScriptsCheckbox.IsEnabled = _restoreWizard.BackupHolder.Scripts;
		// Restore options are relevant only when the backup holds a database.
		OptionsPanel.Visibility = _restoreWizard.BackupHolder.Database ? Visibility.Visible : Visibility.Collapsed;
		UpdateCanProceed();
	}

	public bool TestDatabaseConnection(out bool databaseExists)
	{
		// With no database to restore, the test passes and reports that no database exists.
		if (DatabaseCheckbox.IsChecked!.Value == false)
		{
			databaseExists = false;
			return true;
		}
		databaseExists = false;
		var errorMessage = string.Empty;
		if (string.IsNullOrEmpty(ServerNameTb.Text))
		{
			errorMessage = TranslationHelper.GetString("NoServerEntered");
		}
		else if (string.IsNullOrEmpty(DatabaseTb.Text))
		{
			errorMessage = TranslationHelper.GetString("NoDatabaseEntered");
		}
		// Later checks overwrite errorMessage, so only one message is shown. With SQL
		// authentication, an empty server and an empty username show NoUsernameEntered.
		if (SqlAuthRadioButton.IsChecked.GetValueOrDefault())
		{
			if (string.IsNullOrEmpty(UserNameTb.Text))
			{
				errorMessage = TranslationHelper.GetString("NoUsernameEntered");
			}
			else if (string.IsNullOrEmpty(PasswordBox.Password))
			{
				errorMessage = TranslationHelper.GetString("NoPasswordEntered");
			}
		}
		if (!string.IsNullOrEmpty(errorMessage))
		{
			MessageBoxWindow.ShowMessage(errorMessage);
			return false;
		}
		var connectionData = new ConnectionData { Database = DatabaseTb.Text, Server = ServerNameTb.Text, Username = UserNameTb.Text, Password = PasswordBox.Password };
		// databaseExists comes from the business layer and is valid only when this call is
		// reached.
		var success = ServiceLocator.Instance.Resolve<IDatabaseBusiness>().TestSqlServerConnection(connectionData, out var message, out databaseExists);
		if (!success)
		{
			MessageBoxWindow.ShowMessage(message);
		}
		return success;
	}

	/// <summary>
	/// The username and password are not required here; TestDatabaseConnection checks them for SQL
	/// authentication.
	/// </summary>
	public bool AllFieldsAreFilled => !string.IsNullOrEmpty(ServerNameTb.Text) && !string.IsNullOrEmpty(DatabaseTb.Text) && !string.IsNullOrEmpty(DestFolderTb.Text);

	public bool RestoreSqlServerDatabase()
	{
		var targetFolder = FileSystemHelper.IncludeTrailingBackslash(DestFolderTb.Text);
		if (!Directory.Exists(targetFolder))
		{
			MessageBoxWindow.ShowMessage("Source file not found: " + targetFolder);
			return false;
		}
		if (string.IsNullOrEmpty(_restoreWizard.RootPath))
		{
			MessageBoxWindow.ShowMessage("Root not properly set.");
			return false;
		}
		if (string.IsNullOrEmpty(_restoreWizard.BackupHolder.LocalDatabaseName))
		{
			MessageBoxWindow.ShowMessage("Local database not properly set.");
			return false;
		}
		// The backup's LocalDatabaseName is tried first. If it is missing, the database name plus
		// ".bak" is used. For example, with RootPath C:\R, Database Main and no file at the first
		// path, the source becomes C:\R\Main.bak.
		var sourceFile = Path.Combine(_restoreWizard.RootPath, _restoreWizard.BackupHolder.LocalDatabaseName);
		if (!File.Exists(sourceFile))
		{
			sourceFile = Path.Combine(_restoreWizard.RootPath, _restoreWizard.BackupHolder.ConnectionData.Database + ".bak");
		}
		if (!File.Exists(sourceFile))
		{
			MessageBoxWindow.ShowMessage("Source database not found: " + sourceFile);
			return false;
		}
		var backupPath = sourceFile;
		var connectionData = new ConnectionData
		{
			Database = DatabaseTb.Text,
			Server = ServerNameTb.Text,
			Username = UserNameTb.Text,
			Password = PasswordBox.Password
		};
		var success = ServiceLocator.Instance.Resolve<IDatabaseBusiness>().RestoreSqlServerDatabaseX(FileSystemHelper.IncludeTrailingBackslash(DestFolderTb.Text), connectionData, backupPath, _restoreWizard.RestoreFileFolder, out var message);
		// A non-empty message is shown whatever success is. The connection is saved only when the
		// message is empty, and the recent list is updated only when success is true.
		if (!string.IsNullOrEmpty(message))
		{
			MessageBoxWindow.ShowMessage(message);
		}
		else
		{
			//Save connection data
			var manager = ConnectionDataManager.Instance;
			// Saved as SQLServer, the type the in-use check in UpdateCanProceed matches.
			connectionData.DatabaseType = DatabaseTypes.SQLServer;
			manager.ConnectionData = connectionData;
			var databaseSettingsFile = TalrofenHelpers.DatabaseSettingsFile;
			manager.SaveToFile(databaseSettingsFile);
		}
		if (success)
		{
			ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(connectionData);
		}
		return success;
	}

	public bool UserSettings => UserSettingsCheckbox.IsChecked.GetValueOrDefault();

	public bool Pictures => PicturesCheckbox.IsChecked.GetValueOrDefault();

	public bool Scripts => ScriptsCheckbox.IsChecked.GetValueOrDefault();

	private void DestFolderButtonBase_OnClick(object sender, RoutedEventArgs e)
	{
		// The folder picker starts with no initial folder and writes the chosen path into
		// DestFolderTb.
		GeneralToolHelpers.SelectFolder(string.Empty, folder => DestFolderTb.Text = folder);
	}

	public bool CanProceed()
	{
		return InternalCanProceed;
	}

	private void UpdateCanProceed()
	{
		// Returns early while ErrorText is still null, leaving InternalCanProceed unchanged.
		if (ErrorText == null)
		{
			return;
		}
		InternalCanProceed = true;
		ErrorText.Visibility = Visibility.Collapsed;
		var data = ConnectionDataManager.Instance.ConnectionData;
		// Blocks only when the active saved connection is SQL Server and both names match,
		// ignoring case. A saved SRV1/Main blocks typed srv1/MAIN, but SRV1/Other is allowed.
		if (data.DatabaseType == DatabaseTypes.SQLServer)
		{
			var databaseEqual = data.Database.Equals(DatabaseTb.Text, StringComparison.InvariantCultureIgnoreCase);
			var serverEqual = data.Server.Equals(ServerNameTb.Text, StringComparison.InvariantCultureIgnoreCase);
			if (databaseEqual && serverEqual)
			{
				ErrorText.Visibility = Visibility.Visible;
				InternalCanProceed = false;
			}
		}
	}

	/// <summary>
	/// Handles text changes, so the in-use check is rerun as the user edits.
	/// </summary>
	private void OnValidateProperties(object sender, TextChangedEventArgs e)
	{
		UpdateCanProceed();
	}
}
