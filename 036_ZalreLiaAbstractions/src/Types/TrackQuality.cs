using System;

namespace ZalreLia.Abstractions.Types
{
    /// <summary>
    /// This enum represents the all the possible music quality values that iTunes can use.
    /// </summary>
    [Serializable]
    public enum TrackQuality : byte
    {
        /// <summary>
        /// The values rise with quality from Poor (1) to Excellent (5). Undefined (0) means no
        /// rating and sits below Poor.
        /// </summary>
        Undefined  = 0x00,
        Poor       = 0x01,
        Fair       = 0x02,
        Good       = 0x03,
        VeryGood   = 0x04,
        Excellent  = 0x05
    }
}
