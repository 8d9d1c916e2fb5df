/*
 * Lists the tag formats a delete operation can target.
 */
namespace Helium.Abstractions.Types; 

public enum TagDeleteTypes
{
    Id3v1,
    Id3v2,
    Apev2,
    Vorbis,
    WMA,
    M4A,
    Lyrics3,
    WAV,
    AIFF
}
