using System;
using System.IO;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;

namespace Helium.Api.Logic.V4.Cache
{
    public class TranscodingCachePathBuilder : ITranscodingCachePathBuilder
    {
        #region Private Members

        private readonly IFileSystem _fileSystem;

        #endregion Private Members

        #region Constructor

        public TranscodingCachePathBuilder(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        #endregion Constructor

        #region ITranscodingCachePathBuilder Implementation

        /// <summary>
        /// Builds the transcoding cache path with appropriate directories. Transcoding caches are broken in to their own directories by thousands of track ids.
        /// The transcoding cache root directory is created if it doesn't exist already.
        /// </summary>
        /// <param name="trackId">The id of the track.</param>
        /// <param name="dataRootPath">Data root path which specifies where on disk the transcoding cache lives.</param>
        /// <param name="fileType">The music format the transcode will be converted to</param>
        /// <param name="bitrate">The Audio bitrate.</param>
        /// <param name="bitrateMode">The mode used to determine how to handle bitrate.</param>
        /// <returns>Transcoding cache path</returns>
        public string GetTranscodedFileName(int trackId, string dataRootPath, MusicFileType fileType, int bitrate, BitrateMode bitrateMode)
        {
            // Path layout: root\TranscodeCache\<format>\<bitrate band>\<id range>\<id>.<ext>, e.g.
            // track 2345 as 192 kbps MP3 gives ...\MP3\192-256\2000-2999\2345.mp3.
            var transcodeFilePath = _fileSystem.PathCombine(dataRootPath, "TranscodeCache");

            // If it doesn't exist then create it
            Directory.CreateDirectory(transcodeFilePath);

            var fileTypeDirectory = GetFilePathByFileType(fileType, transcodeFilePath, bitrate, bitrateMode);
            var fileExtension = GetFileExtensionByFileType(fileType);

            var idSpan = GetIdSpan(trackId);
            // Uses a hard-coded backslash separator, unlike the PathCombine calls above.
            return $"{fileTypeDirectory}\\{idSpan}\\{trackId}.{fileExtension}";
        }

        #endregion ITranscodingCachePathBuilder Implementation

        #region Private Methods

        private string GetFilePathByFileType(MusicFileType fileType, string transcodeRoot, int bitrate, BitrateMode bitrateMode)
        {
            switch (fileType)
            {
                case MusicFileType.Aac: return _fileSystem.PathCombine(transcodeRoot, "M4A", GetBitrateForAac(bitrate, bitrateMode));
                case MusicFileType.Mp3: return _fileSystem.PathCombine(transcodeRoot, "MP3", GetBitrateForMp3(bitrate, bitrateMode));
                // MP4 shares the AAC bitrate bands but has its own top-level folder.
                case MusicFileType.Mp4: return _fileSystem.PathCombine(transcodeRoot, "MP4", GetBitrateForAac(bitrate, bitrateMode));
                default: throw new ArgumentOutOfRangeException(nameof(fileType), fileType, "Invalid parameter.");
            }
        }

        private string GetFileExtensionByFileType(MusicFileType fileType)
        {
            switch (fileType)
            {
                case MusicFileType.Aac: return "m4a";
                case MusicFileType.Mp3: return "mp3";
                case MusicFileType.Mp4: return "mp4";
                default: throw new ArgumentOutOfRangeException(nameof(fileType), fileType, "Invalid parameter.");
            }
        }

        /// <summary>
        /// Gets the directory name for the thousand-wide range of ids the given id falls in.
        /// </summary>
        /// <param name="value">The id of the track.</param>
        private string GetIdSpan(int value)
        {
            // Ids below 1000, including zero and negatives, all go to the same folder, whose name
            // does not follow the lower-upper pattern used above.
            if (value < 1000)
                return "0-900";

            // Integer division truncates to the thousand: 2345 gives 2000-2999.
            var lowerBound = value / 1000 * 1000;
            var upperBound = lowerBound + 1000 - 1;
            return $"{lowerBound}-{upperBound}";
        }

        /// <summary>
        /// Converts the bitrate to relevant directory for Aac, so that we can map them accurately
        /// </summary>
        /// <param name="bitrate">The Audio bitrate.</param>
        private string GetBitrateForAac(int bitrate, BitrateMode bitrateMode)
        {
            // Custom mode uses a single folder whatever the bitrate.
            if (bitrateMode == BitrateMode.Custom)
                return "Custom";

            // Bands are half-open, except that the top band includes 320; anything below 25 or
            // above 320 falls into 320+.
            if (bitrate >= 25 && bitrate < 35)
                return "25-35";

            if (bitrate >= 35 && bitrate < 75)
                return "35-75";

            if (bitrate >= 75 && bitrate < 145)
                return "75-145";

            if (bitrate >= 145 && bitrate < 205)
                return "145-205";

            if (bitrate >= 205 && bitrate < 230)
                return "205-230";

            if (bitrate >= 230 && bitrate < 250)
                return "230-250";

            if (bitrate >= 250 && bitrate < 270)
                return "250-270";

            if (bitrate >= 270 && bitrate < 280)
                return "270-280";

            if (bitrate >= 280 && bitrate < 290)
                return "280-290";

            if (bitrate >= 290 && bitrate <= 320)
                return "290-320";

            return "320+";
        }

        /// <summary>
        /// Converts the bitrate to relevant directory for Mp3, so that we can map them accurately
        /// </summary>
        /// <param name="bitrate">The Audio bitrate.</param>
        private string GetBitrateForMp3(int bitrate, BitrateMode bitrateMode)
        {
            if (bitrateMode == BitrateMode.Custom)
                return "Custom";

            // Bitrates below 96 also fall through to 320+, so they share a folder with bitrates
            // above 320.
            if (bitrate >= 96 && bitrate < 128)
                return "96-128";

            if (bitrate >= 128 && bitrate < 160)
                return "128-160";

            if (bitrate >= 160 && bitrate < 192)
                return "160-192";

            if (bitrate >= 192 && bitrate < 256)
                return "192-256";

            if (bitrate >= 256 && bitrate <= 320)
                return "256-320";

            return "320+";
        }

        #endregion Private Methods
    }
}
