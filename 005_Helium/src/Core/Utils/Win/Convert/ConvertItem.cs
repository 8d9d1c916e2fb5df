using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System.IO;

namespace Helium.Core.Utils.Win.Convert;

public class ConvertItem(IApplicationPaths applicationPaths) : IConvertItem
{
    private IApplicationPaths _applicationPaths = applicationPaths;
    /// <summary>
    /// One Guid per item, fixed for its lifetime. Both tag-file paths share this stem, differ only
    /// by extension, and cannot collide with another item's files in the shared temp folder.
    /// </summary>
    private readonly Guid _guid = Guid.NewGuid();

    /// <summary>
    /// The full path to the source file to convert.
    /// </summary>
    public string Sourcefile { get; set; }

    /// <summary>
    /// The full path to the temporary file.
    /// </summary>
    public string TempFilename { get; set; }

    /// <summary>
    /// This is the destination file to write to.
    /// </summary>
    public string DestinationFilename { get; set; }

    /// <summary>
    /// Tag information passed from database within database.
    /// </summary>
    public int DetailId { get; set; }

    /// <summary>
    /// Apply track gain for files that need it within the application.
    /// </summary>
    public bool ApplyGain { get; set; }

    /// <summary>
    /// Track gain for files that need it within the application.
    /// </summary>
    public bool TrackGain { get; set; }

    public int CdDrive { get; set; }

    public int CdTrack { get; set; }

    public bool IsError { get; set; }

    /// <summary>
    /// Filename for the new file built from the external exe
    /// </summary>
    public string Id3V2Filename
    {
        get
        {
            // The path is rebuilt on every get, so repeated reads return the same string for as
            // long as TempPath does not change.
            string filename = $"{_guid}.id32";
            return  Path.Combine(_applicationPaths.TempPath, filename);
        }
    }

    public string Id3V1Filename
    {
        get
        {
            string filename = $"{_guid}.id31";
            return Path.Combine(_applicationPaths.TempPath, filename);
        }
    }
}
