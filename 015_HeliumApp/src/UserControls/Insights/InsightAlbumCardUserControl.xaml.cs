/*
 * Code-behind for an album card that registers three bindable dependency properties: a navigation
 * command, an artist-browse command and a card size. The code itself only registers these
 * properties and loads the layout; it adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Helium.App.UserControls.Insights;

public partial class InsightAlbumCardUserControl : UserControl
{
    public static readonly DependencyProperty NavigateCommandProperty =
        DependencyProperty.Register(nameof(NavigateCommand), typeof(ICommand), typeof(InsightAlbumCardUserControl));

    /// <summary>
    /// Typed as RelayCommand rather than ICommand, so only RelayCommand instances or null fit this
    /// property.
    /// </summary>
    public static readonly DependencyProperty BrowseArtistCommandProperty =
        DependencyProperty.Register(nameof(BrowseArtistCommand), typeof(Infrastructure.Commands.RelayCommand), typeof(InsightAlbumCardUserControl));

    /// <summary>
    /// Defaults to NaN rather than zero, which keeps an unset card size distinct from a size of
    /// zero.
    /// </summary>
    public static readonly DependencyProperty CardSizeProperty =
        DependencyProperty.Register(nameof(CardSize), typeof(double), typeof(InsightAlbumCardUserControl),
            new PropertyMetadata(double.NaN));

    public ICommand? NavigateCommand
    {
        get => (ICommand?)GetValue(NavigateCommandProperty);
        set => SetValue(NavigateCommandProperty, value);
    }

    public Infrastructure.Commands.RelayCommand? BrowseArtistCommand
    {
        get => (Infrastructure.Commands.RelayCommand?)GetValue(BrowseArtistCommandProperty);
        set => SetValue(BrowseArtistCommandProperty, value);
    }

    public double CardSize
    {
        get => (double)GetValue(CardSizeProperty);
        set => SetValue(CardSizeProperty, value);
    }

    public InsightAlbumCardUserControl()
    {
        InitializeComponent();
    }

}
