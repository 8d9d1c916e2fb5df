/*
 * Declares a single settable IsDirty flag for playlist state.
 */
namespace Helium.App.Dal.Interfaces;

public interface IHeliumPlaylistState
{
    bool IsDirty { get; set; }
}
