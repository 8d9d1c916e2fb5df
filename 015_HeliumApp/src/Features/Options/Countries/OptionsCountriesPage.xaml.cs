/*
 * Connects a countries options page to its view model. The page creates the model, calls Init,
 * binds it as the data context and asks it to load countries once the page has loaded. Selection
 * changes in the combo box and the list are passed on as plain indexes, and saving writes the flag
 * definitions.
 */
using System.Windows;
using System.Windows.Controls;


namespace Helium.App.Features.Options.Countries;

public partial class OptionsCountriesPage : IOptionsPage
{
    private readonly OptionsCountriesViewModel _viewModel = new();

    public OptionsCountriesPage()
    {
        InitializeComponent();
        _viewModel.Init();
        DataContext = _viewModel;
        
        // Loading waits for the Loaded event, so InitializeComponent, Init and the DataContext
        // binding are already in place when LoadCountriesAsync runs.
        Loaded += async (_, _) => { await _viewModel.LoadCountriesAsync(); };
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
    }

    public void SaveSettings()
    {
        _viewModel.SaveFlagDefinitions();
    }

    private void CountriesCombobox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only a Telerik RadComboBox sender is handled; any other sender leaves the view model
        // unchanged.
        if (sender is not Telerik.Windows.Controls.RadComboBox combobox)
        {
            return;
        }
        
        _viewModel.SetSelectedIndex(combobox.SelectedIndex);
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox list)
        {
            return;
        }
        
        // ListBox.SelectedIndex is -1 when nothing is selected, and that value is passed on
        // unchanged.
        _viewModel.SetSelectedCountryIndex(list.SelectedIndex);
    }
}
