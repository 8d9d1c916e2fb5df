/*
 * Contract for a view that lists playlist tracks. It loads tracks asynchronously from a regular or
 * a smart playlist into an ObservableCollection. It keeps the selected playlists, an internal id
 * and a dirty flag as settable state, and offers clear, busy, rebind and force-push operations.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;

namespace Helium.App.Infrastructure.Interfaces;

public interface IPlaylistTrackView
{
    Task UpdateTracksFromPlaylistAsync(HeliumPlaylist playlist);
    void ClearTracksPlaylist();
    HeliumPlaylist SelectedPlaylist { get; set; }
    string SelectedInternalId { get; set; }
    bool IsDirty { get; set; }
    ObservableCollection<HeliumTrack> Tracks { get; }
    Task UpdateTracksFromSmartPlaylist(SmartPlaylistContainer smp);
    HeliumPlaylist SelectedSmartPlaylist { get; set; }
    void SetBusy(bool state);
    void Rebind();
    void ForcePushTracks();
}
