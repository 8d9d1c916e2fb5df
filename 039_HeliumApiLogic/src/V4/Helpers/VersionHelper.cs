/*
 * Compares two four-part dotted version strings number by number and reports whether they match or
 * which side is newer.
 */
using System;

namespace Helium.Api.Logic.V4.Helpers
{
    public static class VersionHelper
    {
        public static VersionState Compare(string installedVersion, string latestAvailableVersion)
        {
            var installedSplit = installedVersion.Split('.');
            var availableSplit = latestAvailableVersion.Split('.');

            // Exactly four parts are required; "1.2.3" throws ArgumentException.
            if (installedSplit.Length != 4)
            {
                throw new ArgumentException("Version string was not in the correct format.", nameof(installedVersion));
            }

            if (availableSplit.Length != 4)
            {
                throw new ArgumentException("Version string was not in the correct format.", nameof(latestAvailableVersion));
            }

            // Stays Identical only when all four parts are equal.
            var result = VersionState.Identical;
            for (var i = 0; i < 4; i++)
            {
                // A non-numeric part makes int.Parse throw FormatException.
                var installedNumber = int.Parse(installedSplit[i]);
                var availableNumber = int.Parse(availableSplit[i]);

                if (installedNumber > availableNumber)
                {
                    result = VersionState.NewerInstalled;
                    break;
                }

                if (installedNumber < availableNumber)
                {
                    result = VersionState.NewerAvailable;
                    break;
                }
            }

            return result;
        }
    }
}
