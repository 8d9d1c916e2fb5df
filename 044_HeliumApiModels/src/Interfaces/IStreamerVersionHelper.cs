/*
 * Exposes the program's version as a string, as file version info, and as a response object.
 */
using Helium.Api.Common.Controllers.v4;
using System.Diagnostics;

namespace Helium.Api.Models.Interfaces;

public interface IStreamerVersionHelper
{
	string VersionString { get; }
	FileVersionInfo Version { get; }
	VersionResponse GetVersion();
}
