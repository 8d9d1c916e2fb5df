/*
 * Pairs an integer id with a boolean state value.
 */
namespace Helium.App.Types;

public class SetFavouriteHolder
{
    public int Id { get; set; }
    public bool State { get; set; }
}
