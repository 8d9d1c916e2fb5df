/*
 * Exposes a single read-only path string, TempPath, to callers.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IApplicationPaths
    {
        string TempPath { get; }
    }
}
