/*
 * Two modes; Rename is 0 and the default, New is 1.
 */
namespace Helium.App.Dialogs;

public enum RenameMode
{
    Rename,
    
    New
}
