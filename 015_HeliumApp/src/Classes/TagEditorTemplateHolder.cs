using System.Collections.ObjectModel;

namespace Helium.App.Classes;

/// <summary>
/// The layout of the tag editor's album pane as stored in its template file (tealbumpane.json, albumpaneripper.json):
/// the tabs with their fields, and the fields the template editor offers but the pane does not show.
/// </summary>
public class TagEditorTemplateHolder
{
    public ObservableCollection<TagEdtitorTab> Tabs { get; set; } = new();

    public ObservableCollection<TagEditorFields> UnusedFields { get; set; } = new();
}
