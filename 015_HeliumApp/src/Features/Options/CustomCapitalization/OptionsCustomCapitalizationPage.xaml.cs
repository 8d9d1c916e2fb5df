using System.Linq;
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Features.Options.CustomCapitalization;

/// <summary>
/// The capitalizer's own spellings (e.g. "AC/DC"), one a line, kept in the word replacer/capitalizer settings.
/// </summary>
public partial class OptionsCustomCapitalizationPage : Page, IOptionsPage
{
    public OptionsCustomCapitalizationPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        var list = ServiceLocator.Instance.WordReplacerCapitalizerSettings.CustomCapitalizationList ?? [];
        CustomCapitalizationTb.Text = string.Join(Environment.NewLine, list);
    }

    /// <summary>
    /// Blank lines are dropped.
    /// </summary>
    public void SaveSettings()
    {
        ServiceLocator.Instance.WordReplacerCapitalizerSettings.CustomCapitalizationList = CustomCapitalizationTb.Text
            .Split([Environment.NewLine, "\n"], StringSplitOptions.RemoveEmptyEntries)
            .Select(x => x.Trim())
            .Where(x => x.Length > 0)
            .ToList();
    }
}
