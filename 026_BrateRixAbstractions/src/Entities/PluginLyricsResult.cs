/*
 * One lyrics hit: the text, the matched artist and title, and the plug-in that found it.
 */
namespace BrateRix.Abstractions.Entities
{
    public class PluginLyricsResult
    {
        public string FoundByPlugin { get; set; }
        public string Lyrics { get; set; }
        public string Artist { get; set; }
        public string Title { get; set; }
    }
}
