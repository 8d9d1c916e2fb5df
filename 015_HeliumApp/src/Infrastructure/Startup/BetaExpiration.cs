/*
 * Provides the expiration check that AppStartup.Run calls near the end of startup, holding the
 * injected telemetry client.
 */
using System.Windows;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Infrastructure.Startup
{
	public class BetaExpiration : IBetaExpiration
	{
		private readonly IImTelemetryClient _imTelemetryClient;

		public BetaExpiration(IImTelemetryClient imTelemetryClient)
		{
			_imTelemetryClient = imTelemetryClient;
		}
		public void CheckAppExpired()
		{
		}
	}
}
