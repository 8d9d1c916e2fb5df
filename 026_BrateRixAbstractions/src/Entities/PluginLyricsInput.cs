/*
 * The artist and title that a lyrics search is run for.
 */
namespace BrateRix.Abstractions.Entities
{
    public class PluginLyricsInput
    {
        public string Artist { get; set; }

        public string Title { get; set; }
    }
}
