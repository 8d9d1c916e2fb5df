/*
 * Two modes; Ipl is 0 and the default, Mcl is 1.
 */
namespace Helium.App.Features.Editing;

public enum EditIplMclMode
{
    Ipl,
    
    Mcl
}
