using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename.Models;

/// <summary>
/// One file to rename: its track (the template is applied to it), where it is and where it goes, and what
/// the check of the destination found.
/// </summary>
public class TagToFilenameItem : ViewModelBase
{
    private string _destinationFilename;

    public HeliumTrack AudioFile { get; set; }
    public int DatabaseId { get; set; }
    public string SourceFilename { get; set; }

    public string DestinationFilename
    {
        get => _destinationFilename;
        set
        {
            _destinationFilename = value;
            OnPropertyChanged(nameof(DestinationFilename));
        }
    }

    public bool HasError { get; set; }
    public bool HasInfo { get; set; }
    public string ErrorText { get; set; }
    public string WarningText { get; set; }
    public RenameInfoMode InfoMode { get; set; }
}
