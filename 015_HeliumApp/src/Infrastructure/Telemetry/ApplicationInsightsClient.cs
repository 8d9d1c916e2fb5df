/*
 * Implements IApplicationInsightsClient with empty method bodies, so setting the user and tracking
 * events or exceptions return at once with no effect.
 */
using System;
using System.Collections.Generic;
using Helium.App.Classes;

namespace Helium.App.Infrastructure.Telemetry
{
	public class ApplicationInsightsClient: IApplicationInsightsClient
	{
		private const string TELEMETRY_KEY = "<APPLICATION_INSIGHTS_KEY>";

		public void SetUser(string user)
		{
		}

		public void TrackEvent(string key, IDictionary<string, string> properties = null)
		{
		}

		public void TrackException(Exception ex, Dictionary<string, string> props)
		{
		}

		private void Flush()
		{
		}
	}
}
