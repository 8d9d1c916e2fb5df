/*
 * Compares two dotted four-part version strings field by field as integers; the first field that
 * differs decides the result.
 */
using Helium.Api.Models.V4.Services;

namespace Helium.Api.Logic.V4.Helpers;

public static class VersionHelper
{
    public static VersionState Compare(string installedVersion, string latestAvailableVersion)
    {
        var iv = installedVersion.Split('.');
        var latestVersion = latestAvailableVersion.Split('.');

        // Each string must split into exactly four parts, otherwise ArgumentException; a
        // non-numeric part makes int.Parse throw FormatException.
        if (iv.Length != 4)
        {
            throw new ArgumentException("Version string was not in the correct format.", nameof(installedVersion));
        }

        if (latestVersion.Length != 4)
        {
            throw new ArgumentException("Version string was not in the correct format.", nameof(latestAvailableVersion));
        }

        var returnValue = VersionState.Identical;

        for (var i = 0; i < 4; i++)
        {
            var installedVersionNumber = int.Parse(iv[i]);
            var latestVersionNumber = int.Parse(latestVersion[i]);

            if (installedVersionNumber > latestVersionNumber)
            {
                returnValue = VersionState.NewerInstalled;
                break;
            }

            if (installedVersionNumber < latestVersionNumber)
            {
                returnValue = VersionState.NewerAvailable;
                break;
            }
        }

        return returnValue;
    }
}
