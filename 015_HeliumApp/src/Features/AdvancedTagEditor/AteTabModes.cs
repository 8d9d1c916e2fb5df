/*
 * Two tab modes; New is 0 and the default, Edit is 1.
 */
namespace Helium.App.Features.AdvancedTagEditor;

public enum AteTabModes
{
    New,
    
    Edit
}
