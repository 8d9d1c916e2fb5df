using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;

namespace Helium.App.Features.Options.Capitalizer;

/// <summary>
/// The capitalizer options: whether it runs, and the word delimiters of the word replacer/capitalizer settings
/// (saved with them by the options window).
/// </summary>
public partial class OptionsCapitalizerPage : Page, IOptionsPage
{
    public OptionsCapitalizerPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        CapitalizerActive.IsChecked = HeliumGlobal.Instance.CapitalizerActive;
        DelimitersTb.Text = new string(ServiceLocator.Instance.WordReplacerCapitalizerSettings.Delimiters ?? []);
    }

    public void SaveSettings()
    {
        HeliumGlobal.Instance.CapitalizerActive = CapitalizerActive.IsChecked ?? false;
        ServiceLocator.Instance.WordReplacerCapitalizerSettings.Delimiters = DelimitersTb.Text.ToCharArray();
    }
}
