using Helium.App.Models;

namespace Helium.App.Helpers;

/// <summary>
/// Puts the tags of a source file on a file whose audio was made from it (a conversion, a normalisation, a new file
/// type): the fields (through HeliumTrack) and the attached pictures, written the way SaveTagsTask writes tags.
/// </summary>
public static class TagTranscoder
{
    public static void TranscodeTags(string sourceFile, string targetFile)
    {
        TranscodeTags(sourceFile, targetFile, false, false, false);
    }

    /// <param name="sourceFile">the file the tags are read from</param>
    /// <param name="targetFile">the file the tags are written to (may be the source itself)</param>
    /// <param name="isMp3">the target is an MP3: it also gets an ID3v1 copy of the tags</param>
    /// <param name="skipPictures">the attached pictures are not copied</param>
    /// <param name="fastLoad">the source is read without decoding its audio properties</param>
    public static void TranscodeTags(string sourceFile, string targetFile, bool isMp3, bool skipPictures, bool fastLoad)
    {
        var source = AudioFileFactory.GetInstance(fastLoad);
        source.LoadFile(sourceFile, fastLoad);
        var track = source.ToHeliumTrack();
        var pictures = source.Pictures;

        var target = AudioFileFactory.GetInstance(false);
        target.LoadFile(targetFile, false);
        target.MapFromHeliumTrack(track);
        if (!skipPictures)
        {
            target.SetPictures(pictures);
        }

        if (isMp3)
        {
            target.CopyToId3V1();
        }

        var key = Guid.NewGuid().ToString("N");
        var idv2TempFilename = $"{HeliumGlobal.Instance.TempPath}{key}.id32";
        var idv1TempFilename = $"{HeliumGlobal.Instance.TempPath}{key}.id31";
        target.SaveId3V2CacheAsFile(idv2TempFilename, false);
        target.SaveId3V1CacheAsFile(idv1TempFilename, true);
        target.WriteTagsToFile(targetFile, idv2TempFilename, idv1TempFilename, string.Empty, false);
    }
}
