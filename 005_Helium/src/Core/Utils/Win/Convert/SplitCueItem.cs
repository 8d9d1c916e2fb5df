using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Core.Utils.Win.Convert;

public class SplitCueItem
{
    private readonly IApplicationPaths _applicationPaths;
    private string tempFilename = string.Empty;
    /// <summary>
    /// One Guid is shared by the temp audio file and both tag files, so the three names differ only
    /// by extension.
    /// </summary>
    private readonly Guid Guid = Guid.NewGuid();

    public SplitCueItem(IApplicationPaths applicationPaths)
    {
        _applicationPaths = applicationPaths;
    }

    /// <summary>
    /// offset in seconds.
    /// </summary>
    public double StartOffset { get; set; }

    /// <summary>
    /// offset in seconds for the end of the song.also track total in seconds. so subtract start from end to get track length
    /// </summary>
    public double EndOffset { get; set; }

    public string Filename { get; set; } = null!;

    /// <summary>
    /// Empty until SetTempFilename has been called.
    /// </summary>
    public string TempFilename => tempFilename;

    /// <summary>
    /// Calling this again with another mode keeps the same Guid stem and changes only the
    /// extension.
    /// </summary>
    public void SetTempFilename(ConversionModes cm)
    {
        var filename = $"{Guid}{ConvertHelpers.FileExt(cm)}";
        tempFilename = Path.Combine(_applicationPaths.TempPath, filename);
    }

    /// <summary>
    /// Filename for the new file built from the external exe
    /// </summary>
    public string Id3V2Filename
    {
        get
        {
            string filename = $"{Guid}.id32";
            return Path.Combine(_applicationPaths.TempPath, filename);
        }
    }

    public string Id3V1Filename
    {
        get
        {
            string filename = $"{Guid}.id31";
            return Path.Combine(_applicationPaths.TempPath, filename);
        }
    }
}
