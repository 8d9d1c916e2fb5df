/*
 * Settings object for a database connection. One set of auto-properties serves both
 * IConnectionData interfaces, and it adds certificate-verification fields plus display helpers for
 * the file name and its folder, which JSON serialization skips.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Helium.Models
{
    public class ConnectionData : IConnectionData, Helium.Dal.Core.Abstractions.Interfaces.IConnectionData
    {
        public string Filename { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public int UserId { get; set; }
        public bool SecureConnection { get; set; }
        public bool VerifyServerCertificate { get; set; }
        public string SslRootCertificate { get; set; }
        public DatabaseTypes DatabaseType { get; set; }
        public void LoadDatabaseSettings()
        {
            // Loading is not supported by this class, so values have to be set on the properties
            // instead.
            throw new NotSupportedException();
        }
        /// <summary>
        /// This property is get-only and never assigned in this class, so it holds null.
        /// </summary>
        public string DbPrefix { get; }

        [JsonIgnore]
        public string FilenameDisplay
        {
            get
            {
                // Path.GetFileName keeps only the last segment, so C:\music\lib.db gives lib.db,
                // and a null Filename gives null.
                return Path.GetFileName(Filename);
            }
        }
        [JsonIgnore]
        public string PathDisplay
        {
            get
            {
                // For the same example this returns C:\music; for a root path or a null Filename
                // it returns null.
                return Path.GetDirectoryName(Filename);
            }
        }


    }
}
