/*
 * Shows one of several child elements, chosen by the ColumnName string, so one control can fill
 * any column of a track list. Setting ColumnName runs ColumnNamePropertyChanged, which calls
 * UpdateControl on that instance. UpdateControl hides every named element and then shows the one
 * that matches the column name. Track is kept as a second dependency property of type HeliumTrack.
 */
using Helium.App.Models.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls;
public partial class AdDynamicControl : UserControl
{
    public static readonly DependencyProperty TrackProperty =
        DependencyProperty.Register(nameof(Track), typeof(HeliumTrack),
        typeof(AdDynamicControl), new FrameworkPropertyMetadata(TrackPropertyChanged));

    /// <summary>
    /// Registered with a change callback, so each new ColumnName value refreshes which element is
    /// shown, whether it comes from a binding or a direct set.
    /// </summary>
    public static readonly DependencyProperty ColumnNameProperty =
        DependencyProperty.Register(nameof(ColumnName), typeof(string),
        typeof(AdDynamicControl), new FrameworkPropertyMetadata(ColumnNamePropertyChanged));

    public HeliumTrack Track
    {
        get { return (HeliumTrack)GetValue(TrackProperty); }
        set { SetValue(TrackProperty, value); }
    }

    /// <summary>
    /// WPF bindings and styles call SetValue directly and skip this setter, so any reaction to a
    /// change belongs in the callback, not here.
    /// </summary>
    public string ColumnName
    {
        get { return (string)GetValue(ColumnNameProperty); }
        set { SetValue(ColumnNameProperty, value); }
    }

    private static void TrackPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UpdateContent();
    }

    private static void ColumnNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The callback is static and shared by all instances, so d is cast back to find the
        // control that changed. The cast holds because the property is registered with
        // AdDynamicControl as its owner.
        AdDynamicControl c = (AdDynamicControl)d;
        c.UpdateControl();
    }


    public AdDynamicControl()
    {
        // Creates the named elements from the XAML, such as imgFav and tbArtist, which
        // UpdateControl uses.
        InitializeComponent();
    }

    public static void UpdateContent()    
    {
    }

    public void UpdateControl()
    {
        // Hiding every element first keeps at most one visible, even when ColumnName changes from,
        // say, "TitleColumn" to "BpmColumn".
        imgFav.Visibility = Visibility.Collapsed;
        tbArtist.Visibility = Visibility.Collapsed;
        tbTitle.Visibility = Visibility.Collapsed;
        tbGenre.Visibility = Visibility.Collapsed;
        tbDuration.Visibility = Visibility.Collapsed;
        imgRating.Visibility = Visibility.Collapsed;
        tbTrack.Visibility = Visibility.Collapsed;
        tbCd.Visibility = Visibility.Collapsed;
        tbBpm.Visibility = Visibility.Collapsed;
        tbBitrate.Visibility = Visibility.Collapsed;
        tbFrequency.Visibility = Visibility.Collapsed;
        bdFileType.Visibility = Visibility.Collapsed;
        tbPath.Visibility = Visibility.Collapsed;
        tbFilename.Visibility = Visibility.Collapsed;

        // Matching is exact and case-sensitive. A null value or an unlisted name matches no case
        // and leaves every element collapsed.
        switch (ColumnName)
        {
            case "FavColumn":
                imgFav.Visibility = Visibility.Visible;
                break;
            case "ArtistColumn":
                tbArtist.Visibility = Visibility.Visible;
                break;

            case "TitleColumn":
                tbTitle.Visibility = Visibility.Visible;
                break;

            case "GenreColumn":
                tbGenre.Visibility = Visibility.Visible;
                break;
            case "DurationColumn":
                tbDuration.Visibility = Visibility.Visible;
                break;

            case "RatingColumn":
                imgRating.Visibility = Visibility.Visible;
                break;
            case "TrackColumn":
                tbTrack.Visibility = Visibility.Visible;
                break;

            case "CdColumn":
                tbCd.Visibility = Visibility.Visible;
                break;
            case "BpmColumn":
                tbBpm.Visibility = Visibility.Visible;
                break;

            case "BitrateColumn":
                tbBitrate.Visibility = Visibility.Visible;
                break;

            case "FreqColumn":
                tbFrequency.Visibility = Visibility.Visible;
                break;

            case "FileTypeColumn":
                bdFileType.Visibility = Visibility.Visible;
                break;

            case "PathColumn":
                tbPath.Visibility = Visibility.Visible;
                break;

            case "FilenameColumn":
                tbFilename.Visibility = Visibility.Visible;
                break;

        }
    }
}
