/*
 * Holds the launcher's editable settings (database connection, host port, SSL certificate and
 * application paths) as a flat object whose setters raise PropertyChanged for data binding. The
 * database fields are shared by all database types. ConfigurationModelExtensions uses DatabaseType
 * to decide which fields matter and copies them to ConfigurationParams or to the per-type
 * DatabaseSettings form.
 */
using System.ComponentModel;
using Helium.Abstractions.Types;
using Helium.Api.Models.Types;

namespace Streamer.Launcher.Model
{
    public class ConfigurationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// In the settings mapping, only MySQL and PostgreSQL use the port; SQL Server and SQLite
        /// do not copy it.
        /// </summary>
        private int _databasePort;

        /// <summary>
        /// Holds the SQL Server instance name, or the MySQL or PostgreSQL address, depending on
        /// DatabaseType.
        /// </summary>
        private string _databaseServerName;

        /// <summary>
        /// Among the per-type mappings only SQLite uses the file name, but ToConfigurationParams
        /// passes it on for every type.
        /// </summary>
        private string _databaseFileName;

        private string _databaseName;

        private string _databaseUserName;

        /// <summary>
        /// Kept as entered; ToConfigurationParams encrypts it by default when it builds the data
        /// source.
        /// </summary>
        private string _databasePassword;

        /// <summary>
        /// Selects which group of shared database fields is meaningful. Setting it alone does not
        /// clear fields used by another type.
        /// </summary>
        private DatabaseTypes _databaseType;
        
        private int _hostPort;

        private bool _hostUseSsl;

        private CertificateSourceType _certificateSource;

        private string _certificatePfxPath;

        private string _certificatePassword;

        private string _certificateThumbprint;

        public int DatabasePort
        {
            get => _databasePort;
            set
            {
                _databasePort = value;
                // Each setter raises PropertyChanged on every assignment, including when the value
                // is unchanged.
                OnPropertyChanged(nameof(DatabasePort));
            }
        }


        public string DatabaseServerName
        {
            get => _databaseServerName;
            set
            {
                _databaseServerName = value;
                OnPropertyChanged(nameof(DatabaseServerName));
            }
        }


        public string DatabaseFileName
        {
            get => _databaseFileName;
            set
            {
                _databaseFileName = value;
                OnPropertyChanged(nameof(DatabaseFileName));
            }
        }

        public string DatabaseName
        {
            get => _databaseName;
            set
            {
                _databaseName = value;
                OnPropertyChanged(nameof(DatabaseName));
            }
        }

        public string DatabaseUserName
        {
            get => _databaseUserName;
            set
            {
                _databaseUserName = value;
                OnPropertyChanged(nameof(DatabaseUserName));
            }
        }

        public string DatabasePassword
        {
            get => _databasePassword;
            set
            {
                _databasePassword = value;
                OnPropertyChanged(nameof(DatabasePassword));
            }
        }

        public DatabaseTypes DatabaseType
        {
            get => _databaseType;
            set
            {
                _databaseType = value;
                OnPropertyChanged(nameof(DatabaseType));
            }
        }

        public int HostPort
        {
            get => _hostPort;
            set
            {
                _hostPort = value;
                OnPropertyChanged(nameof(HostPort));
            }
        }

        public bool HostUseSsl
        {
            get => _hostUseSsl;
            set
            {
                _hostUseSsl = value;
                OnPropertyChanged(nameof(HostUseSsl));
            }
        }

        public CertificateSourceType CertificateSource
        {
            get => _certificateSource;
            set
            {
                _certificateSource = value;
                OnPropertyChanged(nameof(CertificateSource));
            }
        }

        public string CertificatePfxPath
        {
            get => _certificatePfxPath;
            set
            {
                _certificatePfxPath = value;
                OnPropertyChanged(nameof(CertificatePfxPath));
            }
        }

        public string CertificatePassword
        {
            get => _certificatePassword;
            set
            {
                _certificatePassword = value;
                OnPropertyChanged(nameof(CertificatePassword));
            }
        }

        public string CertificateThumbprint
        {
            get => _certificateThumbprint;
            set
            {
                _certificateThumbprint = value;
                OnPropertyChanged(nameof(CertificateThumbprint));
            }
        }

        /// <summary>
        /// Unlike the rest, these two paths are plain auto-properties, so changing them raises no
        /// PropertyChanged and bound controls do not refresh from them.
        /// </summary>
        public string AppRootPath { get; set; }

        public string BassBinRootPath { get; set; }






        public event PropertyChangedEventHandler? PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
