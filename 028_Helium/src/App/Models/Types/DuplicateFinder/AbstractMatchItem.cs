namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// Base of the duplicate finder's match rows: the item's id and location, how well it matched
    /// (0-100), and the row as one line of text for export.
    /// </summary>
    public abstract class AbstractMatchItem
    {
        public abstract int Id { get; }
        public abstract string ItemPath { get; }
        public int MatchRating { get; set; }

        public abstract string GetItemString(char splitterChar);
    }
}
