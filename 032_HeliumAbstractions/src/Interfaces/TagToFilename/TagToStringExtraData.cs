/*
 * Struct with bitrate, a string sample rate and bits per second; as a value type it is copied on
 * assignment.
 */
namespace Helium.Abstractions.Interfaces.TagToFilename
{
    public struct TagToStringExtraData
    {
        public int Bitrate { get; set; }

        public string SampleRate { get; set; }

        public int BitsPerSecond { get; set; }
    }
}
