/*
 * Converts an audio file to MP3 with the NReco FFMpeg converter after creating the destination's
 * directory, so a missing folder fails early with a message naming that path.
 */
using System;
using System.IO;
using Streamer.Models.Interfaces;
using NReco.VideoConverter;

namespace Streamer.Logic.Win.NRecoTranscoder
{
    public class NRecoAudioTranscoder : IAudioTranscoder
    {
        public void TranscodeFile(string sourceFileName, string destinationFileName, int quality)
        {
            var destinationPath = Path.GetDirectoryName(destinationFileName);
            EnsureFolder(destinationPath);

            var ffMpeg = new FFMpegConverter();
            // The output format is passed explicitly as mp3.
            ffMpeg.ConvertMedia(sourceFileName, destinationFileName, "mp3");
        }

        private void EnsureFolder(string path)
        {
            try
            {
                // A bare file name gives an empty directory, so creation is skipped and the
                // relative destination is used as given.
                if (!string.IsNullOrEmpty(path))
                {
                    Directory.CreateDirectory(path);

                    if (!Directory.Exists(path))
                    {
                        throw new Exception("Created folder but it does not exist.");
                    }
                }
            }
            catch (Exception ex)
            {
                // This also wraps the existence-check exception above, so callers see the path
                // either way.
                throw new Exception("Unable to create folder: " + path, ex);
            }
        }
    }
}
