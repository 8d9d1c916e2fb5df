/*
 * Lists release types with fixed codes from 0 to 19, including five custom slots; All is -1,
 * outside that range.
 */
namespace Helium.Api.Models.Types;

public enum ReleaseType
{
    Unknown = 0,
    SingleMaxi = 1,
    Album = 2,
    Anthology = 3,
    Bootleg = 4,
    Sampler = 5,
    Soundtrack = 6,
    LivePerformance = 7,
    Compilation = 8,
    AudioBook = 9,
    SoundEffects = 10,
    Video = 11,
    DVD = 12,
    Digital = 13,
    EP = 14,
    Custom1 = 15,
    Custom2 = 16,
    Custom3 = 17,
    Custom4 = 18,
    Custom5 = 19,
    All = -1
}
