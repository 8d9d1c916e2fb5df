/*
 * Maps the same two connection flags to an Npgsql SslMode, which is applied either to an
 * NpgsqlConnectionStringBuilder or rendered as SET lines for libpq environment variables; both
 * routes share GetSslMode. Insecure connections get Prefer, secure ones Require, and verified ones
 * VerifyFull.
 */
using Npgsql;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core
{
    public static class PostgreSslSettings
    {
        public static void Apply(NpgsqlConnectionStringBuilder builder, IConnectionData connectionData)
        {
            builder.SslMode = GetSslMode(connectionData);
            if (builder.SslMode == SslMode.VerifyFull && !string.IsNullOrEmpty(connectionData.SslRootCertificate))
            {
                builder.RootCertificate = connectionData.SslRootCertificate;
            }
        }

        public static string GetLibPqBatchCommands(IConnectionData connectionData)
        {
            SslMode sslMode = GetSslMode(connectionData);
            // The PGSSLMODE line is always emitted, even for prefer, and each line ends with a
            // newline.
            string commands = "SET PGSSLMODE=" + ToLibPqMode(sslMode) + "\n";
            if (sslMode == SslMode.VerifyFull)
            {
                // Without a configured certificate, VerifyFull falls back to the libpq value
                // system.
                string rootCert = string.IsNullOrEmpty(connectionData.SslRootCertificate) ? "system" : connectionData.SslRootCertificate;
                commands += "SET PGSSLROOTCERT=" + rootCert + "\n";
            }

            return commands;
        }

        private static SslMode GetSslMode(IConnectionData connectionData)
        {
            if (!connectionData.SecureConnection)
            {
                return SslMode.Prefer;
            }

            if (!connectionData.VerifyServerCertificate)
            {
                return SslMode.Require;
            }

            return SslMode.VerifyFull;
        }

        private static string ToLibPqMode(SslMode sslMode)
        {
            // Any mode other than Require or VerifyFull maps to prefer.
            return sslMode switch
            {
                SslMode.Require => "require",
                SslMode.VerifyFull => "verify-full",
                _ => "prefer"
            };
        }
    }
}
