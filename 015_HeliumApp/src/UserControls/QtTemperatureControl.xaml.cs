/*
 * Offers a temperature picker: the constructor binds a fixed list to the ComboBox once, and the
 * properties convert between a selection and a float. Two sentinel entries come first, then
 * temperatures 0 to 10.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Helium.App.Helpers;

namespace Helium.App.UserControls;

public partial class QtTemperatureControl: UserControl
{
    private readonly List<QtTemperatureItem> _items = new List<QtTemperatureItem>();

    public QtTemperatureControl()
    {
        InitializeComponent();
        _items.Add(new QtTemperatureItem { Temperature = -1 });
        _items.Add(new QtTemperatureItem { Temperature = -2 });
        for (int i = 0; i <= 10; i++)
        {
            _items.Add(new QtTemperatureItem { Temperature = i });
        }

        ComboBox.ItemsSource = _items;
    }

    public string ControlTitle
    {
        get => TextBlock.Text;
        set => TextBlock.Text = value;
    }

    public float FloatContent
    {
        // With nothing selected, the getter reports -2, the same value as the keep entry.
        get => ComboBox.SelectedItem is QtTemperatureItem item ? item.Temperature : -2;
        set
        {
            var item = _items.FirstOrDefault(x => x.Temperature == value); // -2 keep, -1 clear
            // Unlisted values fall back to index 1, the keep entry: for example, 3 selects index
            // 5, while 11 selects keep.
            int index = item is null ? 1 : _items.IndexOf(item);
            ComboBox.SelectedIndex = index;
        }
    }
    
    /// <summary>
    /// Returns the list position, not the temperature, so temperature 0 gives 2.
    /// </summary>
    public int IntContent => ComboBox.SelectedIndex;

    private void ComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
}

public class QtTemperatureItem
{
    public float Temperature { get; init; }

    /// <summary>
    /// Sentinel values show translated labels, and other temperatures use TemperatureLabels.
    /// </summary>
    public string DisplayName => Temperature switch
    {
        -1 => TranslationHelper.GetString("QtClear"),
        -2 => TranslationHelper.GetString("QtKeep"),
        _ => TemperatureLabels.ForValue(Temperature)
    };
}
