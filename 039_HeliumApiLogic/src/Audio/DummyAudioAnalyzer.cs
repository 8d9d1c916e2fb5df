/*
 * Implements the analyzer interface without analysing anything: both Analyze overloads throw
 * PlatformNotSupportedException. Callers must catch it or avoid analysis wherever this class is
 * wired in.
 */
using Helium.Audio.Analysis;
using Helium.Api.Models.Interfaces;
using System;
using Serilog;

namespace Helium.Api.Logic.Audio;

public class DummyAudioAnalyzer : IAudioAnalyzer
{
    public AudioAnalysisResult Analyze(string filename)
    {
        throw new PlatformNotSupportedException("Audio analysis requires Windows (BASS.NET). Not available on this platform.");
    }

    /// <summary>
    /// Neither flag is read, because the exception is thrown first.
    /// </summary>
    public AudioAnalysisResult Analyze(string filename, bool needsTemperature, bool needsKey)
    {
        throw new PlatformNotSupportedException("Audio analysis requires Windows (BASS.NET). Not available on this platform.");
    }
}
