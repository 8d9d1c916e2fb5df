/*
 * Lists audio formats; codes follow declaration order, Mp3 being 0.
 */
namespace Helium.Api.Models.Types;

public enum MusicFileType
{
    Mp3,
    Mp4,
    M4A,
    Ogg,
    Wma,
    Flac,
    Ape,
    MpPlus,
    Mpc,
    Wv,
    Wave,
    WavePack,
    Aac
}
