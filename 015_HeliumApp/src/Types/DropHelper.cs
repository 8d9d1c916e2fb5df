/*
 * Plain data pair linking an integer id to a file name.
 */
namespace Helium.App.Types;

public class DropHelper
{
    public int Id { get; set; }

    public string Filename { get; set; }
}
