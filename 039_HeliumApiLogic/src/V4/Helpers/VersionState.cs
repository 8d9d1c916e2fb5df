/*
 * This type is separate from the other VersionState even though it has the same values, so
 * converting between them needs a cast.
 */
using System.Text.Json;
using Serilog;

namespace Helium.Api.Logic.V4.Helpers
{
    public enum VersionState { Unknown = 0, Identical = 1, NewerInstalled = 2, NewerAvailable = 3 }
}
