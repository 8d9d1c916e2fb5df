/*
 * Two text kinds; Biography is 0 and the default, Lyrics is 1.
 */
namespace Helium.App.Features.Editing;

public enum EditTextType
{
    Biography,
    
    Lyrics
}
