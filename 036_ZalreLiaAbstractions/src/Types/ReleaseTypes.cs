using System;

namespace ZalreLia.Abstractions.Types
{
    /// <summary>
    /// This enum represents the all the possible release types that iTunes can use.
    /// </summary>
    [Serializable]
    public enum ReleaseTypes : byte
    {
        /// <summary>
        /// The byte values are explicit. Custom1 to Custom5 fill 0x0F–0x13, so any new kind needs a
        /// value beyond 0x13.
        /// </summary>
        Undefined = 0x00,
        Maxi = 0x01,
        Album = 0x02,
        Anthology = 0x03,
        Bootleg = 0x04,
        Sampler = 0x05,
        Soundtrack = 0x06,
        LivePerformance = 0x07,
        Compilation = 0x08,
        AudioBook = 0x09,
        SoundEffects = 0x0A,
        Video = 0x0B,
        DVD = 0x0C,
        Digital = 0x0D,
        EP = 0x0E,
        Custom1 = 0x0F,
        Custom2 = 0x10,
        Custom3 = 0x11,
        Custom4 = 0x12,
        Custom5 = 0x13
    }
}
