/*
 * Three mix states; None is 0, the default, then FadeIn and FadeOut.
 */
namespace Helium.App.Features.Joiner;

public enum MixStates
{
    None,
    
    FadeIn,
    
    FadeOut
}
