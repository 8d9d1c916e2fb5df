/*
 * Holds album, artist and track counts, plus a flag marking them as set.
 */
namespace Helium.App.Models.Helpers
{
    public class StatusBarHelper
    {
        public bool IsSet { get; set; }
        public int Albums { get; set; }
        public int Artists { get; set; }
        public int Tracks { get; set; }
    }
}
