/*
 * Outcome of a lyrics edit: an Ok flag plus the lyrics text.
 */
namespace Helium.App.Features.Editing;

public class EditLyricsResult
{
    public bool Ok { get; set; }
    public string Lyrics { get; set; }
}
