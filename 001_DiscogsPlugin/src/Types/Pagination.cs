namespace DiscogsPlugin.Types
{
    /// <summary>
    /// Paging information of a search answer; Pages is the total number of pages.
    /// </summary>
    public class Pagination
    {
        public int Pages { get; set; }
        public Urls Urls { get; set; }
    }
}
