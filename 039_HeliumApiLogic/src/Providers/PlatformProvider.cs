/*
 * Reports a fixed host platform of macOS and reports that Dsf is not supported.
 */
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Api.Logic.Providers
{
    public class PlatformProvider : IPlatformProvider
    {
        public HostPlatforms GetHostPlatform => HostPlatforms.MacOs;

        public bool SupportsDsf => false;
    }
}
