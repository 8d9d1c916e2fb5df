/*
 * Replaces the track list's item source; the new source is typed only as object.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IMusicExplorerTrackList
{
    void UpdateItemSource(object newSource);
}
