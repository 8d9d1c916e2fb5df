namespace Helium.App.Helpers
{
    public class HistoryHolderHelper
    {
    }
}
