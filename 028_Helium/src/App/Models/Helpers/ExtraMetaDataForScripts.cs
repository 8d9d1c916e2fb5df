/*
 * Plain data holder for a quality value and optional lyrics and biography text.
 */
namespace Helium.App.Models.Helpers
{
    public class ExtraMetaDataForScripts
    {
        public int Quality { get; set; }
        public string? Lyrics { get; set; }
        public string? Biography { get; set; }
    }
}
