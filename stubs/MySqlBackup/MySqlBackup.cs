// Stand-in for MySqlBackup.NET (MySql.Data flavour): the backup/restore calls the desktop's database
// repository makes, handed on to the served MySqlConnector flavour, which does the dump and the import.
using System;
using System.Text;
using MySqlConnector;

namespace MySql.Data.MySqlClient
{
    public class MySqlBackup : IDisposable
    {
        public delegate void importProgressChange(object sender, ImportProgressArgs e);

        private readonly MySqlConnector.MySqlBackup _backup;

        public MySqlBackup(MySqlCommand cmd)
        {
            _backup = new MySqlConnector.MySqlBackup(cmd);
            _backup.ImportProgressChanged += (sender, e) => ImportProgressChanged?.Invoke(this, new ImportProgressArgs((int)e.PercentageCompleted));
        }

        public ImportInformations ImportInfo { get; } = new ImportInformations();

        public event importProgressChange ImportProgressChanged;

        public void ExportToFile(string filePath)
        {
            _backup.ExportToFile(filePath);
        }

        /// <summary>
        /// Runs the dump's statements on the command's connection; the dump file is read in the
        /// DatabaseDefaultCharSet when one is given.
        /// </summary>
        public void ImportFromFile(string filePath)
        {
            _backup.ImportInfo.ErrorLogFile = ImportInfo.ErrorLogFile;
            _backup.ImportInfo.IgnoreSqlError = ImportInfo.IgnoreSqlError;
            if (!string.IsNullOrEmpty(ImportInfo.DatabaseDefaultCharSet))
            {
                _backup.ImportInfo.TextEncoding = ImportInfo.DatabaseDefaultCharSet.StartsWith("utf8", StringComparison.OrdinalIgnoreCase)
                    ? new UTF8Encoding(false)
                    : Encoding.GetEncoding(ImportInfo.DatabaseDefaultCharSet);
            }

            _backup.ImportFromFile(filePath);
        }

        public void Dispose()
        {
            _backup.Dispose();
        }
    }

    public class ImportInformations
    {
        public string ErrorLogFile { get; set; } = string.Empty;
        public string DatabaseDefaultCharSet { get; set; } = string.Empty;
        public bool IgnoreSqlError { get; set; }
    }

    public class ImportProgressArgs : EventArgs
    {
        public ImportProgressArgs(int percentageCompleted)
        {
            PercentageCompleted = percentageCompleted;
        }

        public int PercentageCompleted { get; }
    }
}
