/*
 * Exposes a Models.Interfaces audio transcoder through the V4 IAudioTranscoder interface; both
 * operations forward every argument unchanged to the wrapped transcoder.
 */
using Helium.Api.Models.V4.Interfaces;

namespace Helium.Api.Logic.V4.Audio
{
    public class BassNetTranscoderV4Adapter : IAudioTranscoder
    {
        private Models.Interfaces.IAudioTranscoder _inner;

        public BassNetTranscoderV4Adapter(Models.Interfaces.IAudioTranscoder inner)
        {
            _inner = inner;
        }
        public void TranscodeFile(string sourceFileName, string destinationFileName, int quality)
        {
            _inner.TranscodeFile(sourceFileName, destinationFileName, quality);
        }

        /// <summary>
        /// Start and end are passed through as given, with no range checks here.
        /// </summary>
        public void ExtractSubtrack(string sourceFilename, string destinationFilename, int quality, int start, int end)
        {
            _inner.ExtractSubtrack(sourceFilename, destinationFilename, quality, start, end);
        }
    }

}
