/*
 * Static holder for remote actions, set by ApiHost.RegisterSharedDependencies.
 */
using Helium.Abstractions.Interfaces.Api;

namespace Helium.Api.Providers
{
    public class RemoteProvider
    {
	    public static IRemoteActions RemoteActions { get; set; }
    }
}
