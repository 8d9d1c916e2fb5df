/*
 * Runs the web API on a Nancy self-host bound to localhost at the configured port. The constructor
 * only creates the bootstrapper. Start builds the host on its first call and then starts it, so
 * Stop needs a prior Start. RegisterSharedDependencies fills the static providers and the
 * bootstrapper's Last.fm factory, so call it before requests need them.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Api;
using Helium.Api.Providers;
using Helium.App.Interfaces.Api;
using ZalreLia.Abstractions.Interfaces;
using Nancy.Hosting.Self;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api
{
    public class ApiHost : IApiHost
    {
        private NancyHost _nancyHost;
        private readonly int port;
        private NancyApiBootstrapper _nancyApiBootstrapper;

        public ApiHost(IWebServiceSettings settings)
        {
            port = settings.WebservicePort;
	        InitBootstrapper();
        }

	    private void InitBootstrapper()
	    {
			_nancyApiBootstrapper = new NancyApiBootstrapper();
			// Process-wide setting that lifts Nancy's JSON size cap for every module.
			Nancy.Json.JsonSettings.MaxJsonLength = Int32.MaxValue;
		}

        public void Start()
        {
            EnsureNancyHost();

            // Start the host
            _nancyHost.Start();
        }

        public void Stop()
        {
            _nancyHost.Stop();
        }

        private void EnsureNancyHost()
        {
	        // Reuses the existing host so repeated Start calls don't build a second listener.
	        if (_nancyHost != null)
		        return;

			var uri = new Uri($"http://localhost:{port}");

	        _nancyHost = new NancyHost(uri, _nancyApiBootstrapper,
				new HostConfiguration() {
					RewriteLocalhost = true,
					AllowChunkedEncoding = false,
					UrlReservations = new UrlReservations() { CreateAutomatically = true }
				});
        }

	    public void RegisterSharedDependencies(IRemoteActions remoteActions, IGeneralSettings generalSettings, IUserManager userManager, Func<ILastfmSubmitter> lastFmSubmitterFactory)
	    {
			RemoteProvider.RemoteActions = remoteActions;
			SettingsProvider.GeneralSettings = generalSettings;
		    UserManagerProvider.UserManager = userManager;

			// Register the lastfm submitter
			_nancyApiBootstrapper.RegisterLastFm(lastFmSubmitterFactory);
	    }
    }
}
