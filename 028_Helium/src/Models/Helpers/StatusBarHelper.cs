/*
 * Holds album, artist and track counts for display in the status bar.
 */
namespace Helium.Models.Helpers
{
    public class StatusBarHelper
    {
        public int Albums { get; set; }
        public int Artists { get; set; }
        public int Tracks { get; set; }
    }
}
