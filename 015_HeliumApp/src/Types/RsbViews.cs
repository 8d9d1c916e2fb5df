/*
 * Views selectable for this panel; Undefined is zero and the default.
 */
namespace Helium.App.Types;

public enum RsbViews
{
    Undefined,
    Lyrics,
    PlayQueue,
    NowPlaying,
    Biography,
    AlbumReview,
    Visuals,
    AiAssistant
}
