/*
 * Attached property Height: when it changes on a Grid, the grid's own Height is set to the
 * attached value as soon as the grid raises Loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Classes;

public class GridLayoutExtensions
{
    #region Height

    public static readonly DependencyProperty HeightProperty =
        DependencyProperty.RegisterAttached("Height", typeof(double), typeof(GridLayoutExtensions),
            new PropertyMetadata(0d, OnHeightChanged));

    //Getter
    public static double GetHeight(DependencyObject obj)
    {
        return (double)obj.GetValue(HeightProperty);
    }

    //Setter
    public static void SetHeight(DependencyObject obj, double value)
    {
        obj.SetValue(HeightProperty, value);
    }

    /// <summary>
    /// The cast throws for anything that is not a Grid. Each change adds one more Loaded handler,
    /// so a value set after loading only takes effect on the next Loaded.
    /// </summary>
    private static void OnHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((Grid)d).Loaded += GridLayout_Loaded;
    }

    private static void GridLayout_Loaded(object sender, RoutedEventArgs e)
    {
        var grid = (Grid)sender;
        // Reads the attached value current at load time.
        grid.Height = GetHeight(grid);
    }

    #endregion
}
