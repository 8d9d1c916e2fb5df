namespace Helium.App.Models.Types
{
    /// <summary>
    /// A year of the years view and its number of albums.
    /// </summary>
    public class HeliumYear
    {
        public int Year { get; set; }
        public int Count { get; set; }
    }
}
