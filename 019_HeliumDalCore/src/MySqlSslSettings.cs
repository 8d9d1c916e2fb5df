/*
 * Maps a connection's SecureConnection and VerifyServerCertificate flags to one MySQL SSL mode.
 * That mode is applied either to a MySqlConnector builder or as client command-line arguments, so
 * both paths share the mapping in GetSslMode. A root certificate is passed on only in VerifyFull
 * mode.
 */
using System.Collections.Generic;
using MySqlConnector;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core
{
    public static class MySqlSslSettings
    {
        public static void Apply(MySqlConnectionStringBuilder builder, IConnectionData connectionData)
        {
            builder.SslMode = GetSslMode(connectionData);
            if (builder.SslMode == MySqlSslMode.VerifyFull && !string.IsNullOrEmpty(connectionData.SslRootCertificate))
            {
                builder.SslCa = connectionData.SslRootCertificate;
            }
        }

        /// <summary>
        /// As an iterator method, it reads the mode only when enumeration starts. Example: with
        /// both flags set, certificate ca.pem and a non-MariaDB client, it yields
        /// --ssl-mode=VERIFY_IDENTITY and then --ssl-ca=ca.pem.
        /// </summary>
        public static IEnumerable<string> GetCommandLineArguments(IConnectionData connectionData, bool isMariaDbClient)
        {
            MySqlSslMode sslMode = GetSslMode(connectionData);
            // Preferred means no secure connection was requested, so no arguments are emitted.
            if (sslMode == MySqlSslMode.Preferred)
            {
                yield break;
            }

            /* MariaDB and MySQL support slightly different client arguments. */
            if (isMariaDbClient)
            {
                yield return "--ssl";
                if (sslMode == MySqlSslMode.VerifyFull)
                {
                    yield return "--ssl-verify-server-cert";
                }
            }
            else
            {
                yield return sslMode == MySqlSslMode.VerifyFull ? "--ssl-mode=VERIFY_IDENTITY" : "--ssl-mode=REQUIRED";
            }

            if (sslMode == MySqlSslMode.VerifyFull && !string.IsNullOrEmpty(connectionData.SslRootCertificate))
            {
                yield return "--ssl-ca=" + connectionData.SslRootCertificate;
            }
        }

        private static MySqlSslMode GetSslMode(IConnectionData connectionData)
        {
            if (!connectionData.SecureConnection)
            {
                return MySqlSslMode.Preferred;
            }

            // A secure connection without verification gets Required, which encrypts but skips the
            // certificate checks.
            if (!connectionData.VerifyServerCertificate)
            {
                return MySqlSslMode.Required;
            }

            return MySqlSslMode.VerifyFull;
        }
    }
}
