/*
 * Reports true on Linux or macOS; Windows and any other platform give false.
 */
using System.Runtime.InteropServices;

namespace Helium.Api.Logic.Helpers
{
    public class Platform
    {
        public static bool IsUnix()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
                   RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        }
    }
}
