/*
 * Code-behind for an artist card control that exposes dependency properties so a parent template
 * can bind an artist, a row index and three browse commands. A hyperlink click in the markup sends
 * the artist's URL to the bound URL command.
 */
using System.Windows;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;

namespace Helium.App.UserControls;

public partial class ArtistCardViewTemplateControl
{
    /// <summary>
    /// Registered with default metadata and no change callback, so Artist starts as null until a
    /// binding or setter supplies it.
    /// </summary>
    public static readonly DependencyProperty ArtistProperty = DependencyProperty.Register(nameof(Artist),
        typeof(HeliumArtist),
        typeof(ArtistCardViewTemplateControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    /// The only property here with a change callback; since an int defaults to 0, setting 0 on a
    /// new control raises no callback, while setting 3 does.
    /// </summary>
    public static readonly DependencyProperty RowIndexProperty = DependencyProperty.Register(nameof(RowIndex),
        typeof(int),
        typeof(ArtistCardViewTemplateControl),
        new FrameworkPropertyMetadata(RowIndexPropertyChanged));

    /// <summary>
    /// This property and the next two are only stored for binding; the class's own code invokes
    /// only the URL command.
    /// </summary>
    public static readonly DependencyProperty BrowseFormedYearCommandProperty =
        DependencyProperty.Register(nameof(BrowseFormedYearCommand),
            typeof(RelayCommand),
            typeof(ArtistCardViewTemplateControl),
            new FrameworkPropertyMetadata());

    public static readonly DependencyProperty BrowseDisbandedYearCommandProperty =
        DependencyProperty.Register(nameof(BrowseDisbandedYearCommand),
            typeof(RelayCommand),
            typeof(ArtistCardViewTemplateControl),
            new FrameworkPropertyMetadata());

    public static readonly DependencyProperty BrowseUrlCommandProperty =
        DependencyProperty.Register(nameof(BrowseUrlCommand),
            typeof(RelayCommand),
            typeof(ArtistCardViewTemplateControl),
            new FrameworkPropertyMetadata());

    public HeliumArtist Artist
    {
        get => (HeliumArtist)GetValue(ArtistProperty);
        set => SetValue(ArtistProperty, value);
    }

    public int RowIndex
    {
        get => (int)GetValue(RowIndexProperty);
        set => SetValue(RowIndexProperty, value);
    }

    public RelayCommand BrowseFormedYearCommand
    {
        get => (RelayCommand)GetValue(BrowseFormedYearCommandProperty);
        set => SetValue(BrowseFormedYearCommandProperty, value);
    }

    public RelayCommand BrowseDisbandedYearCommand
    {
        get => (RelayCommand)GetValue(BrowseDisbandedYearCommandProperty);
        set => SetValue(BrowseDisbandedYearCommandProperty, value);
    }

    public RelayCommand BrowseUrlCommand
    {
        get => (RelayCommand)GetValue(BrowseUrlCommandProperty);
        set => SetValue(BrowseUrlCommandProperty, value);
    }

    /// <summary>
    /// Static callback that gets the changed control as d, but passes neither d nor e on to
    /// UpdateControl.
    /// </summary>
    private static void RowIndexPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        UpdateControl();
    }

    public ArtistCardViewTemplateControl()
    {
        // Loads the paired XAML, so named elements and markup bindings exist only after this call.
        InitializeComponent();
    }

    public static void UpdateControl()
    {
    }

    /// <summary>
    /// Neither BrowseUrlCommand nor Artist is checked for null, so both must be set before the
    /// hyperlink is clicked.
    /// </summary>
    private void UrlHyperlink_OnClick(object sender, RoutedEventArgs e)
    {
        BrowseUrlCommand.Execute(Artist.ArtistUrl);
    }
}
