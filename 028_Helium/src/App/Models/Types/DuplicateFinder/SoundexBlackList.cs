namespace Helium.App.Models.Types.DuplicateFinder
{
    public class SoundexBlackList
    {
    }
}
