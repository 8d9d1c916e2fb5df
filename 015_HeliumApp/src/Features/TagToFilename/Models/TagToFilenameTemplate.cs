using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename.Models;

/// <summary>
/// A named rename template, e.g. "D:\Music\{{artist}}\{{album}}\{{track}} {{title}}". A change of the
/// template text is reported under the name "Template".
/// </summary>
public class TagToFilenameTemplate : ViewModelBase
{
    private string _name;
    private string _template;

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    public string Template
    {
        get => _template;
        set
        {
            _template = value;
            OnPropertyChanged(nameof(Template));
        }
    }
}
