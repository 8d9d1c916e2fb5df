/*
 * Declares one async track query driven by a string argument, with isOptimized defaulting to
 * false.
 */
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces;

public interface ITrackRepository
{
    Task<List<HeliumTrack>> GetTracksAsync(string arg, bool isOptimized = false);
}
