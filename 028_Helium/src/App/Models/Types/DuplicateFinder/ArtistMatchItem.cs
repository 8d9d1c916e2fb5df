/*
 * One artist candidate in a duplicate match, exposing ArtistId as Id and an empty item path.
 */
namespace Helium.App.Models.Types.DuplicateFinder
{
    public class ArtistMatchItem : AbstractMatchItem
    {
        public override int Id => ArtistId;
        public int ArtistId { get; init; }
        public override string ItemPath => string.Empty;
        public string ArtistName { get; init; } = string.Empty;
        public string Country { get; init; } = string.Empty;
        public int TotalItems { get; init; }
        public byte Rating { get; init; }
        public bool IsTarget { get; set; }

        /// <summary>
        /// Joins the six values in this order with splitterChar, for example ArtistId 7, TotalItems
        /// 12 and Rating 3 with '|' give "7|...|12|3|...".
        /// </summary>
        public override string GetItemString(char splitterChar)
            => $"{ArtistId}{splitterChar}{ArtistName}{splitterChar}{Country}{splitterChar}{TotalItems}{splitterChar}{Rating}{splitterChar}{MatchRating}";
    }
}
