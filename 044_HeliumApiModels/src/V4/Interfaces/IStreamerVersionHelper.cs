/*
 * Declares version access as a string, as a System.Diagnostics FileVersionInfo, and as a
 * VersionResponse.
 */
using System.Diagnostics;
using Helium.Api.Common.Controllers.v4;

namespace Helium.Api.Models.V4.Interfaces;

public interface IStreamerVersionHelper
{
    string VersionString { get; }

    FileVersionInfo Version { get; }

    VersionResponse GetVersion();
}
