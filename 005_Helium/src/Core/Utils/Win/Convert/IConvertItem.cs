/*
 * Declares the source, temp and destination paths and the gain flags that ConvertItem implements.
 */
namespace Helium.Core.Utils.Win.Convert;

public interface IConvertItem
{
    string DestinationFilename { get; set; }

    string Sourcefile { get; set; }

    string TempFilename { get; set; }

    bool ApplyGain { get; set; }

    bool TrackGain { get; set; }
}
