using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.UserControls.Insights;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// Code-behind for the Country Insights spotlight page.
/// </summary>
public partial class CountryInsightPage : UserControl, IContentUnloader
{
    /// <summary>
    /// Held for the page's lifetime; nothing in this class reads it after assignment.
    /// </summary>
    private CountryInsightVm? _vm;

    public CountryInsightPage()
    {
        InitializeComponent();
    }

    /// <summary>Sets the backing ViewModel.</summary>
    public void SetViewModel(CountryInsightVm vm)
    {
        _vm = vm;
        // Only the hosted panel gets the view model, so its bindings resolve against it while the
        // page's own DataContext stays unchanged.
        InsightsControl.DataContext = vm;
    }

    /// <inheritdoc />
    public void UnloadContent()
    {
    }
}
