/*
 * Describes one extra tracklist column by a key, a display name and a template string.
 */
namespace Helium.Models
{
    public class CustomTracklistColumn
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Template { get; set; }
    }
}
