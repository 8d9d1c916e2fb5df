using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Helium.Abstractions.Models;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Features.Options.WordReplacement;

/// <summary>
/// The word replacer's pairs (original, replacement), edited as a grid and kept in the word replacer/capitalizer
/// settings.
/// </summary>
public partial class OptionsWordReplacerPage : Page, IOptionsPage
{
    private ObservableCollection<Helium.Abstractions.Models.WordReplacement> _replacements = new();

    public OptionsWordReplacerPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        var list = ServiceLocator.Instance.WordReplacerCapitalizerSettings.WordReplacements ?? [];
        _replacements = new ObservableCollection<Helium.Abstractions.Models.WordReplacement>(
            list.Select(x => new Helium.Abstractions.Models.WordReplacement { Original = x.Original, Replacement = x.Replacement }));
        ReplacementsGrid.ItemsSource = _replacements;
    }

    /// <summary>
    /// Rows without an original word are dropped.
    /// </summary>
    public void SaveSettings()
    {
        ServiceLocator.Instance.WordReplacerCapitalizerSettings.WordReplacements =
            _replacements.Where(x => !string.IsNullOrEmpty(x.Original)).ToList();
    }
}
