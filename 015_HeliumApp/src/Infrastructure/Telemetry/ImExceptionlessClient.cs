/*
 * Reports exceptions to Exceptionless with the application's current state attached: active audio
 * file, database connection, SQL, view, column, filters and Discogs URL. Caller-supplied
 * properties are set next, then license holder details on premium installs with a certificate, and
 * the event is submitted. TrackEvent sends nothing.
 */
using Exceptionless;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.Downloading.Discogs;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Infrastructure.Telemetry;

public class ImExceptionlessClient(IConnectionData connectionData, IImLicenseManager imLicenseManager) : IImErrorClient
{
    private readonly IConnectionData _connectionData = connectionData;
    private readonly IImLicenseManager _imLicenseManager = imLicenseManager;

    /// <summary>
    /// Does nothing, so only exceptions reach Exceptionless through this client.
    /// </summary>
    public void TrackEvent(string key) { }

    public void TrackException(Exception ex, Dictionary<string, string>? props = null)
    {
        // Each AddObject attaches a value read at the moment of the call under a fixed name, so
        // the report shows what the app was working on when it failed.
        var builder = ex
            .ToExceptionless()
            .AddObject(HeliumGlobal.Instance.ActiveAudioFile, nameof(HeliumGlobal.ActiveAudioFile))
            .AddObject(HeliumGlobal.Instance.CurrentFile, nameof(HeliumGlobal.CurrentFile))
            .AddObject(_connectionData.DatabaseType, "DatabaseType")
            .AddObject(_connectionData.Database, "Database")
            .AddObject(HeliumGlobal.Instance.ActiveSql, "ActiveSql")
            .AddObject(GlobalViewStates.ActiveViewType, "ActiveView")
            .AddObject(GeneralAppHelpers.ActiveColumn, "ActiveColumn")
            .AddObject(HeliumGlobal.Instance.ActiveAlbumFilter, "ActiveAlbumFilter")
            .AddObject(HeliumGlobal.Instance.AlbumVolumeFilter, "AlbumVolumeFilter")
            .AddObject(DiscogsTrackService.ActiveUrl, "ActiveUrl")
            .AddObject(HeliumGlobal.Instance.ActiveMeFilter, "ActiveMeFilter");

        if (props is not null)
        {
            // Each pair becomes an extra event property; a null dictionary adds nothing.
            foreach (var (key, val) in props)
            {
                builder.SetProperty(key, val);
            }
        }

        // Both conditions must hold, so a premium flag without a loaded certificate sends no user
        // name or email.
        if (GeneralAppHelpers.IsPremiumVersion && _imLicenseManager.Certificate is not null)
        {
            builder = builder.AddObject(_imLicenseManager.Certificate.UserName, "UserName")
                      .AddObject(_imLicenseManager.Certificate.Email, "UserEmail")
                      .AddObject(_imLicenseManager.Certificate.ProductId, nameof(_imLicenseManager.Certificate.ProductId))
                      .AddObject(_imLicenseManager.Certificate.Version, nameof(_imLicenseManager.Certificate.Version));
        }

        // Nothing is sent before Submit; the event then passes through the client's plugin
        // pipeline.
        builder.Submit();
    }
}
