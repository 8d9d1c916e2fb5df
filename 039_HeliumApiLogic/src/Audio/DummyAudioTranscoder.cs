/*
 * Implements the transcoder interface without transcoding: both methods throw
 * PlatformNotSupportedException before touching any file, so no destination file is ever created.
 */
using Helium.Api.Models.Interfaces;
using System;
using Serilog;

namespace Helium.Api.Logic.Audio;

public class DummyAudioTranscoder : IAudioTranscoder
{
    public void TranscodeFile(string sourceFileName, string destinationFileName, int quality)
    {
        throw new PlatformNotSupportedException("Audio transcoding requires Windows (BASS.NET). Not available on this platform.");
    }

    /// <summary>
    /// Quality, start and end are never checked; the exception comes first.
    /// </summary>
    public void ExtractSubtrack(string sourceFilename, string destinationFilename, int quality, int start, int end)
    {
        throw new PlatformNotSupportedException("Audio transcoding requires Windows (BASS.NET). Not available on this platform.");
    }
}
