/*
 * Lists CD devices, selects one by index, computes a MusicBrainz disc id that may be null, counts
 * tracks and checks readiness; door changes arrive through the CdDoorState event, and polling has
 * explicit start and stop calls.
 */
using Helium.App.Features.ReRipper.Models;

namespace Helium.App.Features.ReRipper;

public interface IReRipperCdDevice
{
    List<string> GetCdDevices();

    string? CalculateMusicBrainzDiscId();

    int GetNumberOfTracks();

    void SetSelectedDeviceIndex(int deviceIndex);

    int? SelectedCdDeviceIndex { get; set; }

    void StartStatePolling();

    void StopStatePolling();

    event EventHandler<CdDoorEventArgs>? CdDoorState;

    bool IsReady();
}
