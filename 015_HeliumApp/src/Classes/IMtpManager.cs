/*
 * Gives access to MTP media devices, looked up by name and refreshed on demand, plus sync
 * destinations and any error text.
 */
namespace Helium.App.Classes;

using System.Collections.Generic;
using MediaDevices;

public interface IMtpManager
{
	IEnumerable<MediaDevice> Devices { get; }

	MediaDevice? FindByName(string name);
	void Refresh();

	List<SyncDestination> SyncDestinations { get; }
	string? ErrorMessage { get; }
}
