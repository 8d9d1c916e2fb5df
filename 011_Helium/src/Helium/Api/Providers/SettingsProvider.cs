/*
 * Static holder for general settings, set by ApiHost.RegisterSharedDependencies.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Providers
{
    public class SettingsProvider
    {
	    public static IGeneralSettings GeneralSettings { get; set; }
	}
}
