using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.FilenameToTag;

namespace Helium.App.Features.FilenameToTag;

/// <summary>One entry read with the template: the entry, whether the template matched, and the fields it gave.</summary>
public class FilenameToTagResult
{
    public string Source { get; init; }
    public bool IsMatch => ResultSet?.Match == true;
    public ResultSet ResultSet { get; init; }
}

/// <summary>
/// Reads tag fields out of file names (or out of any texts, for the custom extract) with a template the user picks
/// or types; the list shows what the template reads from each entry before the user accepts it.
/// </summary>
public partial class FilenameToTagWindow : UserControls.ImBaseWindow
{
    private readonly List<string> _sources;
    private readonly bool _stripFilename;
    private readonly StringToTag _stringToTag;

    private FilenameToTagWindow(List<string> sources, bool stripFilename)
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;
        _sources = sources;
        _stripFilename = stripFilename;
        _stringToTag = new StringToTag(ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>(),
            ServiceLocator.Instance.WordReplacerCapitalizer, ParseMode.Normal);

        // The user's own templates first, then the standard ones; the first entry's best template is proposed.
        TemplateCombo.ItemsSource = (_stringToTag.Settings.UserDefinedTemplates ?? new List<string>())
            .Concat(FilenameToTagTemplates.StandardTemplates).Distinct().ToList();
        TemplateCombo.Text = _sources.Count > 0 ? _stringToTag.GetTemplate(_sources[0], _stripFilename) : string.Empty;
        UpdatePreview();
    }

    public List<FilenameToTagResult> Results { get; private set; } = new();

    /// <summary>The fields read from the files' names; null when the user cancels.</summary>
    public static List<FilenameToTagResult> ShowFilenameToTag(List<string> filenames) => Show(filenames, true);

    /// <summary>The fields read from the given texts (a cell's values); null when the user cancels.</summary>
    public static List<FilenameToTagResult> ShowCustomExtract(List<string> values) => Show(values, false);

    private static List<FilenameToTagResult> Show(List<string> sources, bool stripFilename)
    {
        if (sources == null || sources.Count == 0) return null;
        var window = new FilenameToTagWindow(sources, stripFilename);
        window.ShowDialog();
        return window.DialogResult == true ? window.Results : null;
    }

    private void UpdatePreview()
    {
        var template = TemplateCombo.Text ?? string.Empty;
        Results = _sources.Select(x => new FilenameToTagResult
        {
            Source = x,
            ResultSet = string.IsNullOrWhiteSpace(template) ? new ResultSet() : _stringToTag.GetResultSet(template, x, _stripFilename)
        }).ToList();
        PreviewGrid.ItemsSource = Results;
        OkButton.IsEnabled = Results.Any(x => x.IsMatch);
    }

    private void TemplateCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (TemplateCombo.SelectedItem is string template) TemplateCombo.Text = template;
        UpdatePreview();
    }

    private void TemplateCombo_OnKeyUp(object sender, KeyEventArgs e) => UpdatePreview();

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
