/*
 * Three door states; Unknown is 0, so a default value means Unknown.
 */
namespace Helium.App.Features.ReRipper.Models;

public enum CdDoorState
{
    Unknown,
    
    Open,
    
    Closed
}
