namespace Helium.App.Models.Types
{
    public class PlaylistLookup
    {
    }
}
