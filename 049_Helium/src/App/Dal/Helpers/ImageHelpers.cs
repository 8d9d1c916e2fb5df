/*
 * Declares an empty public helper class with no members.
 */
namespace Helium.App.Dal.Helpers;

public class ImageHelpers
{
    
}
