/*
 * Two delete scopes; LibraryOnly is value 0 and therefore the default.
 */
namespace Helium.App.Dialogs;

public enum DeleteType
{
    LibraryOnly,
    
    LibraryAndDisc
}
