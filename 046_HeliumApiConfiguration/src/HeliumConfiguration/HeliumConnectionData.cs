/*
 * A plain property bag implementing IConnectionData; HeliumDatabaseConfiguration fills it by JSON
 * deserialization.
 */
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Api.Configuration.HeliumConfiguration;

internal class HeliumConnectionData : IConnectionData
{
    #region Property Implementations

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
    /// <summary>
    /// Does nothing; all values come from the deserialized file.
    /// </summary>
    public void LoadDatabaseSettings() {
    }

    #endregion Property Implementations
}
