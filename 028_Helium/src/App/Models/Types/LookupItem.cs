namespace Helium.App.Models.Types
{
    /// <summary>
    /// One row of a lookup table: the id it belongs to and the value.
    /// </summary>
    public class LookupItem
    {
        public int ForeignId { get; set; }
        public int Value { get; set; }
    }
}
