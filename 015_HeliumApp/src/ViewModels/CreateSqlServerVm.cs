/*
 * Backs a dialog that collects SQL Server connection details and the name of a new database. The
 * close command can run only while an instance name and a database name are set. Running it
 * connects to the server's master database, checks that the named database does not yet exist,
 * sets OkResult and raises CloseEvent on success. Afterwards GetConnectionData builds connection
 * data aimed at the new database, adding SQL credentials only when Windows authentication is off.
 */
using System;
using System.Text;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces;
using Helium.App.Converters;
using Helium.App.Dal;
using Helium.App.Dal.Exceptions;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Commands;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.ViewModels
{
    public class CreateSqlServerVm : ViewModelBase
    {
        #region Commands

        public RelayCommand CloseCommand { get; }

        #endregion

        #region Events

        public EventHandler CloseEvent { get; set; }

        #endregion

        #region Fields

        private bool windowsAuth;

        private bool sqlAuth;

        private string instanceName;

        private string user;

        private string password;

        private string database;

        #endregion

        #region Ctor

        /// <summary>
        /// The close command's can-execute check reads IsValid each time it is evaluated, so the
        /// button follows the instance and database fields.
        /// </summary>
        public CreateSqlServerVm()
        {
            //Commands
            CloseCommand = new RelayCommand(executeCloseCommand, () => IsValid);
        }

        #endregion

        #region Dialog Results

        /// <summary>
        /// If the dialog exits with the OK button,
        /// this will return true.
        /// </summary>
        public bool OkResult { get; private set; }

        #endregion

        #region Commnds Methods

        /// <summary>
        /// Validate connection and close window.
        /// </summary>
        private async void executeCloseCommand(object param)
        {
            DatabaseBusiness business = ServiceLocator.Instance.Resolve<DatabaseBusiness>();

            ConnectionData data = new ConnectionData();
            // The connection targets master, while the requested database name is passed
            // separately to the existence check.
            data.Database = "master";
            data.Server = InstanceName;
            data.DatabaseType = DatabaseTypes.SQLServer;

            // Credentials are added only for SQL authentication; with Windows authentication the
            // username and password stay unset.
            if (SqlAuth)
            {
                // The command parameter is expected to be the dialog's PasswordBox, since the
                // password is read from it here.
                PasswordBox passwordBox = param as PasswordBox;

                // Writing the field directly, not the Password property, raises no
                // property-changed notification, but GetConnectionData can still reuse the value
                // later.
                this.password = passwordBox.Password;

                data.Password = this.password;
                data.Username = User;
            }

            //make sure we get no result if anything goes wrong
            OkResult = false;

            try
            {
                //will fail if the user cannot 
                //connect to the database.
                business.TryConnect(data);

                //check if database already exists
                if (await business.CheckIfDatabaseExistsAsync(data, Database))
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_DatabaseAlreadyExists"));
                    // Returning here keeps OkResult false, so CloseEvent is not raised and the
                    // dialog stays open for another name.
                    return;
                }

                OkResult = true;
            }
            catch (HeliumDbException ex)
            {
                // For database errors the message adds the numeric error type and the error code
                // below the translated text.
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer") + "\r\n\r\n" + $"ERROR TYPE: {(int)ex.ErrorType}\r\nERROR CODE: {ex.ErrorCode}");
                ServiceLocator.Instance.Log.Error("Unable to connect to database.", ex);


                OkResult = false;
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Error_CannotConnectToServer"));
                ServiceLocator.Instance.Log.Error("Unable to connect to database.", ex);

                OkResult = false;
            }

            // CloseEvent fires only after both the connection and the existence check have
            // succeeded.
            if (OkResult)
                CloseEvent.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Data validation

        /// <summary>
        /// Only the instance and database names are checked; user and password are not required
        /// here.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(this.InstanceName) && !string.IsNullOrEmpty(this.Database);

        #endregion

        #region Properties

        public bool WindowsAuth
        {
            get
            {
                return this.windowsAuth;
            }
            set
            {
                this.windowsAuth = value;
                OnPropertyChanged(() => WindowsAuth);

                // The two flags are kept opposite only when WindowsAuth is set; setting SqlAuth
                // directly does not change WindowsAuth.
                this.SqlAuth = !this.windowsAuth;
            }
        }

        public bool SqlAuth
        {
            get
            {
                return this.sqlAuth;
            }
            set
            {
                this.sqlAuth = value;
                OnPropertyChanged(() => SqlAuth);
            }
        }

        public string InstanceName
        {
            get { return this.instanceName; }
            set
            {
                this.instanceName = value;
                OnPropertyChanged(() => InstanceName);
            }
        }

        public string User
        {
            get { return this.user; }
            set
            {
                this.user = value;
                OnPropertyChanged(() => User);
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
                OnPropertyChanged(() => Password);
            }
        }

        public string Database
        {
            get
            {
                return this.database;
            }
            set
            {
                this.database = value;
                OnPropertyChanged(() => Database);
            }
        }

        /// <summary>
        /// This checks !WindowsAuth while the close command checks SqlAuth, so both agree only when
        /// the flags are opposite. Unlike the connection test, it targets Database rather than
        /// master.
        /// </summary>
        public Helium.Dal.Core.Abstractions.Interfaces.IConnectionData GetConnectionData
        {
            get
            {
                ConnectionData data = new ConnectionData();
                data.Database = Database;
                data.DatabaseType = DatabaseTypes.SQLServer;
                if (!WindowsAuth)
                {
                    data.Username = User;
                    // This is the password read from the PasswordBox in the close command, or the
                    // value given through the Password setter.
                    data.Password = this.password;
                }
                data.Server = InstanceName;

                return data;
            }
        }

        #endregion
    }
}
