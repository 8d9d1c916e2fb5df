/*
 * Static holder for the user manager, set by ApiHost.RegisterSharedDependencies.
 */
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Api.Providers
{
    public class UserManagerProvider
    {
	    public static IUserManager UserManager { get; set; }
    }
}
