/*
 * Names the runtime kind, with Unknown as the default value.
 */
namespace Helium.Abstractions.Types;

public enum Runtime {
    /// <summary>
    /// Unknown is zero, so an unassigned field of this enum reads as Unknown.
    /// </summary>
    Unknown,
    NetFramework = 10,
    NetCore = 20
}
