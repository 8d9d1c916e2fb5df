using System;
using Helium.App.Models.Types;

namespace Helium.App.Features.DuplicateFinder;

/// <summary>
/// Numeric rank for an audio format extension. Higher means better/preferred.
/// Lossless outranks lossy, DSF outranks PCM lossless, and within lossy tiers
/// MP3/Ogg/Opus/AAC outrank MPC/WMA.
/// </summary>
public static class AudioFormatRank
{
    /// <summary>
    /// Returns the rank for a file extension (including the leading dot).
    /// Unknown formats return 0 so they always lose the comparison.
    /// </summary>
    public static int FromExtension(string extension)
    {
        // Extensions are compared without regard to case, and null gives 0. The thousands gaps
        // leave room for new tiers, and formats within a tier tie.
        return extension?.ToLowerInvariant() switch
        {
            ".dsf" => 11_000,                // Uncompressed DSD
            ".aif" or ".aiff" => 10_000,     // PCM (uncompressed)
            ".fla" or ".flac" => 9_000,      // Lossless
            ".wav" or ".wave" => 9_000,      // Lossless PCM
            ".wv" => 8_000,                  // Lossless
            ".ape" => 8_000,                 // Lossless
            ".ogg" => 2_000,                 // Lossy — Vorbis
            ".opus" => 2_000,                // Lossy — Opus
            ".mp4" => 2_000,                 // Lossy — AAC in mp4 container
            ".m4a" or ".m4b" or ".m4p" => 2_000,       // Lossy — AAC
            ".mp3" => 2_000,                 // Lossy
            ".aac" => 2_000,                 // Lossy — AAC ADTS
            ".mpc" or ".mp+" => 1_000,       // Lossy, lower priority
            ".wma" => 1_000,                 // Lossy, lower priority
            _ => 0,
        };
    }
}
