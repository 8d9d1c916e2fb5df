/*
 * Checks that GetMimeTypeByFileName picks the MIME type from the file extension, whatever its case
 * or the path separator. An unknown or missing extension falls back to audio/mpeg.
 */
using Helium.Abstractions.Helpers;

namespace Helium.Abstractions.Tests;

/// <summary>
/// MIME type of a streamed file, chosen from its extension.
/// </summary>
public class FileTypeHelperTests
{
    [Theory]
    [InlineData(@"C:\Music\a.flac", "audio/flac")]
    [InlineData("/music/B.FLAC", "audio/flac")]
    [InlineData("a.m4a", "audio/mp4")]
    [InlineData("a.mp4", "audio/mp4")]
    [InlineData("a.wma", "audio/x-ms-wma")]
    [InlineData("a.ogg", "audio/ogg")]
    [InlineData("a.ape", "audio/x-monkeys-audio")]
    [InlineData("a.mpc", "audio/x-musepack")]
    [InlineData("a.wv", "audio/wavpack")]
    [InlineData("a.wav", "audio/wav")]
    [InlineData("a.mp3", "audio/mpeg")]
    [InlineData("a.xyz", "audio/mpeg")]
    [InlineData("no_extension", "audio/mpeg")]
    public void Extension_gives_the_mime_type(string filename, string mimeType)
    {
        // Both m4a and mp4 give audio/mp4. mp3, an unknown xyz and a name without an extension all
        // give audio/mpeg.
        Assert.Equal(mimeType, FileTypeHelper.GetMimeTypeByFileName(filename));
    }
}
