using System;

namespace ZalreLia.AudioFormats.Ogg
{
    /// <summary>
    /// Define the saving mode of the ogg stream when writing comments.
    /// </summary>
    public enum CommentType
    {
        /// <summary>
        /// No comment defined.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Comment stored in the identification (first) header of the stream.
        /// </summary>
        Header = 0x01,
        /// <summary>
        /// Comment stored in the tag (second) header of the stream.
        /// </summary>
        Comments = 0x03,
        /// <summary>
        /// Comment stored in the setup (third) header of the stream.
        /// </summary>
        Settings = 0x05,
    }
    /// <summary>
    /// Define the current reading state.
    /// </summary>
    public enum OggReadingState
    {
        /// <summary>
        /// No tag is being read.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Reading the tag.
        /// </summary>
        ReadingTag = 0x01,
    }

    /// <summary>
    /// Defines the flags that characterize an OGG page.
    /// </summary>
    [Flags()]
    public enum PageFlags : byte
    {
        /// <summary>
        /// No flag.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Packet 0 is continued from the packet in the previous page.
        /// If false, a new packet starts on this page.
        /// </summary>
        FirstPacketContinued = 0x01,
        /// <summary>
        /// This is the begin of the stream.
        /// </summary>
        FirstPageOfStream = 0x02,
        /// <summary>
        /// This is the end of the stream.
        /// </summary>
        LastPageOfStream = 0x04,
    }
}
