/*
 * Unknown is 0, so default or unset values read as Unknown.
 */
using System.Text.Json;
using Serilog;

namespace Helium.Api.Logic.Helpers
{
    public enum VersionState { Unknown = 0, Identical = 1, NewerInstalled = 2, NewerAvailable = 3 }
}
