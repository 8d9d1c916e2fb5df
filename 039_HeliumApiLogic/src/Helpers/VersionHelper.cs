/*
 * Compares two dotted four-part version strings and says whether they match or which one is newer.
 */
using System;

namespace Helium.Api.Logic.Helpers
{
    public static class VersionHelper
    {
        public static VersionState Compare(string installedVersion, string latestAvailableVersion)
        {
            var installedVersionParts = installedVersion.Split('.');
            var latestAvailableVersionParts = latestAvailableVersion.Split('.');

            // Exactly four parts are required; "1.2.3" throws ArgumentException naming the
            // parameter.
            if(installedVersionParts.Length != 4)
                throw new ArgumentException("Version string was not in the correct format.", nameof(installedVersion));

            if (latestAvailableVersionParts.Length != 4)
                throw new ArgumentException("Version string was not in the correct format.", nameof(latestAvailableVersion));

            var comparison = VersionState.Identical;

            for(var i = 0; i < 4; i++)
            {
                // Parts compare as integers, so 10 beats 9; a non-numeric part makes int.Parse
                // throw FormatException.
                var installedPart = int.Parse(installedVersionParts[i]);
                var latestAvailablePart = int.Parse(latestAvailableVersionParts[i]);

                if(installedPart > latestAvailablePart)
                {
                    comparison = VersionState.NewerInstalled;
                    break;
                }

                if (installedPart < latestAvailablePart)
                {
                    comparison = VersionState.NewerAvailable;
                    break;
                }
            }

            return comparison;
        } 
    }
}
