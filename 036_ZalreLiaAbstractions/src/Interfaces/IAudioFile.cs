/*
 * Describes one audio file as a set of read-only technical properties that an implementation fills
 * by reading a stream, plus a way to redo the bitrate once tag sizes are known. A caller passes
 * the stream and file name to LoadFromStream, optionally with an offset that defaults to zero,
 * then reads channels, sample rate, bitrate, duration and validity from the getters.
 * RecalculateBitrate takes the sizes of three tag blocks so that the bitrate can be worked out
 * from the audio portion alone.
 */
using System.IO;

namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// Exists is the only member with a setter, so callers can record whether the file is on disk
    /// apart from loading; every other value is read-only through this interface. Channels is a
    /// byte, so it holds 0 to 255, and Duration and Filetime are longs whose unit is not fixed
    /// here.
    /// </summary>
    public interface IAudioFile
    {
        /// <summary>
        /// Gets the version number string.
        /// </summary>
        /// <value>A <see cref="string" /> containing the version
        /// numeber.</value>
        string Version { get; }

        /// <summary>
        /// Gets if the encoding utilizes a variable bitrate.
        /// </summary>
        /// <value>A <see cref="bool" /> Value.</value>
        bool IsVbr { get; }

        /// <summary>
        /// Gets the number of channels.
        /// </summary>
        /// <value>A <see cref="byte" /> value.</value>
        byte Channels { get; }

        /// <summary>
        /// Whether or not the file exists on disk
        /// </summary>
        /// <value>A <see cref="bool"/> value indicating whether or not the file exists</value>
        bool Exists { get; set; }

        /// <summary>
        /// Gets the number of bits in each sample
        /// </summary>
        /// <value>A <see cref="int" /> value containing the number of bits/sample.</value>
        int BitsPerSample { get; }

        /// <summary>
        /// Gets the size of the file on disk
        /// </summary>
        /// <value>A <see cref="long"/> containing the file size</value>
        long FileSize { get; }

        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        /// <value>A <see cref="int" /> value.</value>
        int Bitrate { get; }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>A <see cref="long" /> value.</value>
        long Duration { get; }

        /// <summary>
        /// Gets the sample rate.
        /// </summary>
        /// <value>A <see cref="int" /> value.</value>
        int SampleRate { get; }

        /// <summary>
        /// Gets the profile name of the audio file.
        /// </summary>
        /// <value>A <see cref="string" /> value.</value>
        string ProfileName { get; }

        /// <summary>
        /// Gets the last modified time.
        /// </summary>
        /// <value>A <see cref="long" /> value.</value>
        long Filetime { get; }

        /// <summary>
        /// Gets the file type.
        /// </summary>
        /// <value>A <see cref="string" /> value.</value>
        string Filetype { get; }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <value>A <see cref="string" /> value.</value>
        string Filename { get; }

        /// <summary>
        /// Determines whether or not the file is valid.
        /// </summary>
        /// <value><see langword="true" /> if the file is valid;
        /// otherwise; <see langword="false" />.</value>
        bool IsValid { get; }

        /// <summary>
        /// Reads the file from a stream.
        /// </summary>
        /// <param name="stream">A <see cref="Stream" /> object.</param>
        /// <param name="filename">The filename.</param>
        void LoadFromStream(Stream stream, string filename, int offset = 0);

        /// <summary>
        /// Recomputes the bitrate from the audio part of the file, leaving out the given tag sizes.
        /// </summary>
        void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size);
    }
}
