using System.IO;
using System.Linq;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;

namespace Helium.App.Features.FilenameToTag;

/// <summary>
/// Edits the user's filename-to-tag templates, one a line, in TalrofenHelpers.FileNameToTagFile (the file the
/// filename-to-tag editors read their template list from, before the standard templates).
/// </summary>
public partial class EditFn2tTemplatesWindow
{
    public EditFn2tTemplatesWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        Header = TranslationHelper.GetString("FilenameToTag");
        if (File.Exists(TalrofenHelpers.FileNameToTagFile))
        {
            TemplatesTb.Text = File.ReadAllText(TalrofenHelpers.FileNameToTagFile);
        }
    }

    /// <summary>
    /// Shows the editor; the templates are written when the user presses OK.
    /// </summary>
    public static void EditTemplates()
    {
        new EditFn2tTemplatesWindow().ShowDialog();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        var templates = TemplatesTb.Text.Split('\n')
            .Select(t => t.Trim())
            .Where(t => !string.IsNullOrWhiteSpace(t));
        File.WriteAllLines(TalrofenHelpers.FileNameToTagFile, templates);
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
