/*
 * Tag formats; Undefined is 0 and the default, then ID3v1 onward.
 */
namespace Helium.App.Features.ActionManager;

public enum ActionDeleteTagTypes
{
    Undefined,
    ID3v1,
    ID3v2,
    Lyrics3v2,
    Apev2,
    VorbisComments,
    Wma,
    Wav,
    M4A,
    AIFF,
    DSF
}
