/*
 * Holds every connection field for the four database engines plus the selected engine, and raises
 * PropertyChanged from each setter so a listener can re-check validity. The open-database view
 * model reads SelectedType when it receives this object and writes the engine and chosen database
 * names back on Save.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Helium.Abstractions.Types;
using Streamer.Launcher.Annotations;

namespace Streamer.Launcher.ViewModels.Partials;

public class DatabaseSettings : INotifyPropertyChanged
{
    #region Fields

    private string _sqliteDatabaseFilename;
    private string _sqlServerInstanceName;
    private string _sqlServerDatabaseName;
    private string _sqlServerUserName;
    private string _sqlServerPassword;
    private DatabaseTypes _selectedType;

    private string _mySqlAddress;
    private int _mySqlPort;
    private string _mySqlDatabaseName;
    private string _mySqlUserName;
    private string _mySqlPassword;

    private string _postgreAddress;
    private int _postgrePort;
    private string _postgreDatabaseName;
    private string _postgreUserName;
    private string _postgrePassword;

    #endregion Fields

    #region Constructor

    /// <summary>
    /// MySQL and PostgreSQL ports start at their usual defaults, 3306 and 5432; the fields are set
    /// directly, so no change events fire during construction.
    /// </summary>
    public DatabaseSettings()
    {
        _mySqlPort = 3306;
        _postgrePort = 5432;
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Each setter raises PropertyChanged unconditionally, even when the value is unchanged, so
    /// listeners re-evaluate on every assignment.
    /// </summary>
    public string SQLiteDatabaseFilename
    {
        get => _sqliteDatabaseFilename;
        set
        {
            _sqliteDatabaseFilename = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Used as the server in the connection data; only non-emptiness is checked before listing or
    /// saving.
    /// </summary>
    public string SqlServerInstanceName
    {
        get => _sqlServerInstanceName;
        set
        {
            _sqlServerInstanceName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Written by the view model's Save from its selected SQL Server database.
    /// </summary>
    public string SqlServerDatabaseName
    {
        get => _sqlServerDatabaseName;
        set
        {
            _sqlServerDatabaseName = value;
            OnPropertyChanged();
        }
    }

    public string SqlServerUserName
    {
        get => _sqlServerUserName;
        set
        {
            _sqlServerUserName = value;
            OnPropertyChanged();
        }
    }

    public string SqlServerPassword
    {
        get => _sqlServerPassword;
        set
        {
            _sqlServerPassword = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Server address for MySQL; it is paired with MySqlPort in the connection data.
    /// </summary>
    public string MySqlAddress
    {
        get => _mySqlAddress;
        set
        {
            _mySqlAddress = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Valid only when positive; a value of 0 makes MySqlCredentialsValid false.
    /// </summary>
    public int MySqlPort
    {
        get => _mySqlPort;
        set
        {
            _mySqlPort = value;
            OnPropertyChanged();
        }
    }

    public string MySqlDatabaseName
    {
        get => _mySqlDatabaseName;
        set
        {
            _mySqlDatabaseName = value;
            OnPropertyChanged();
        }
    }

    public string MySqlUserName
    {
        get => _mySqlUserName;
        set
        {
            _mySqlUserName = value;
            OnPropertyChanged();
        }
    }

    public string MySqlPassword
    {
        get => _mySqlPassword;
        set
        {
            _mySqlPassword = value;
            OnPropertyChanged();
        }
    }

    public string PostgreAddress
    {
        get => _postgreAddress;
        set
        {
            _postgreAddress = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Same rule as MySqlPort: it must be positive for PostgreCredentialsValid to hold.
    /// </summary>
    public int PostgrePort
    {
        get => _postgrePort;
        set
        {
            _postgrePort = value;
            OnPropertyChanged();
        }
    }

    public string PostgreDatabaseName
    {
        get => _postgreDatabaseName;
        set
        {
            _postgreDatabaseName = value;
            OnPropertyChanged();
        }
    }

    public string PostgreUserName
    {
        get => _postgreUserName;
        set
        {
            _postgreUserName = value;
            OnPropertyChanged();
        }
    }

    public string PostgrePassword
    {
        get => _postgrePassword;
        set
        {
            _postgrePassword = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Copied into SelectedDatabaseType when this object is assigned to the view model, and
    /// overwritten from it on Save.
    /// </summary>
    public DatabaseTypes SelectedType
    {
        get => _selectedType;
        set
        {
            _selectedType = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling setter's property name, so setters pass no argument.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    #endregion Properties
}
