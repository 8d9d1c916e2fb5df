using System.Collections.ObjectModel;
using System.IO;
using Helium.App.Classes;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
/// The album-pane template editor (ApEditTemplateWindow): the pane's fields in order and the unused ones, moved
/// between the two lists; SaveTemplate writes them back to the template file the album pane builds from.
/// </summary>
public class ApTemplateEditorViewModel : ViewModelBase
{
    private readonly TagEditorTemplate _template = new();
    private string _fileName;

    public ApTemplateEditorViewModel()
    {
        AddUnusedFieldCommand = new RelayCommand(_ =>
        {
            if (SelectedUnusedItem == null) return;
            var field = SelectedUnusedItem;
            UnusedFields.Remove(field);
            ActiveFields.Add(field);
        });

        RemoveFieldCommand = new RelayCommand(_ =>
        {
            if (SelectedActiveItem == null) return;
            var field = SelectedActiveItem;
            ActiveFields.Remove(field);
            UnusedFields.Add(field);
        });
    }

    public ObservableCollection<TagEditorFields> ActiveFields { get; private set; } = new();

    public ObservableCollection<TagEditorFields> UnusedFields { get; private set; } = new();

    public TagEditorFields SelectedActiveItem { get; set; }

    public TagEditorFields SelectedUnusedItem { get; set; }

    public RelayCommand AddUnusedFieldCommand { get; }

    public RelayCommand RemoveFieldCommand { get; }

    /// <summary>Loads the album pane's template (the CD ripper's own when asked), the default one when there is no file.</summary>
    public void Populate(bool isCdRipper)
    {
        _fileName = isCdRipper ? TalrofenHelpers.TeAlbumPaneFileRipper : TalrofenHelpers.TeAlbumPaneFile;

        if (File.Exists(_fileName))
        {
            _template.LoadTemplate(_fileName);
            _template.VerifyFieldsAp();
        }
        else
        {
            _template.Template = AlbumRsbPane.CreateDefaultTemplate();
        }

        ActiveFields = _template.Template.Tabs[0].Fields;
        UnusedFields = _template.Template.UnusedFields;
        OnPropertyChanged(nameof(ActiveFields));
        OnPropertyChanged(nameof(UnusedFields));
    }

    public void SaveTemplate()
    {
        _template.SaveTemplate(_fileName);
    }
}
