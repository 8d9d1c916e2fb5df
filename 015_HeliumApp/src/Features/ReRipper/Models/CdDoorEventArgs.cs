/*
 * Carries the CD tray state that the CD device reports with each door-state event.
 */
using System;

namespace Helium.App.Features.ReRipper.Models;

public class CdDoorEventArgs : EventArgs
{
    public CdDoorState State { get; set; }
}
