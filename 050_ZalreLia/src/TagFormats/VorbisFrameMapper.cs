/*
 * Holds one VorbisFrameConverter in a static field that every caller shares.
 */
using TagLib;
using Helium;
using ZalreLia.Abstractions;

namespace ZalreLia.TagFormats
{
    public static class VorbisFrameMapper
    {
        /// <summary>
        /// The field is not readonly, so any assignment replaces the converter process-wide.
        /// </summary>
        public static VorbisFrameConverter FrameConverter = new VorbisFrameConverter();
    }
}
