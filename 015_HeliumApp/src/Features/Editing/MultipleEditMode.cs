/*
 * Two edit modes; Genre is 0 and the default, Label is 1.
 */
namespace Helium.App.Features.Editing;

public enum MultipleEditMode
{
    Genre,
    
    Label
}
