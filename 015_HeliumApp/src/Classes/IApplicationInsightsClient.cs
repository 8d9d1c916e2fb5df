/*
 * Records named events with optional properties, and exceptions with properties.
 */
namespace Helium.App.Classes;

public interface IApplicationInsightsClient
{
	void TrackEvent(string key, IDictionary<string, string>? properties = null);
	void TrackException(Exception ex, Dictionary<string, string> props);
}
