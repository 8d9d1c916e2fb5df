/*
 * Shows a modal dialog that compares one source artist with a list of candidate artists.
 * CompareArtists creates the window, calls Populate and then ShowDialog. Populate stores the
 * source id and gives the candidate ids to the view model. When the window loads, it restores its
 * saved size and position, loads the source artist into ArtistSource and loads the view model's
 * first candidate into ArtistComp. The window state is saved again when the window closes.
 */
using Helium.App.Helpers;
using Helium.App.UserControls;
using System.Collections.Generic;
using System.Windows;

namespace Helium.App.Features.DuplicateArtistFinder;

public partial class CompareArtistsWindow : ImBaseWindow
{
    private int SourceArtist { get; set; }

    public static void CompareArtists(int sourceArtistId, List<int> artistIds)
    {
        CompareArtistsWindow window = new();
        // Populate must run before ShowDialog, because the Loaded handler reads SourceArtist and
        // the view model's first candidate.
        window.Populate(sourceArtistId, artistIds);
        window.ShowDialog();
    }
    private readonly CompareArtistsWindowViewModel _viewModel = new();


    public CompareArtistsWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = _viewModel;
    }

    private void Populate(int sourceArtistId, List<int> artistIds)
    {
        SourceArtist = sourceArtistId;
        // The callback loads whichever artist id it is given into the comparison pane, so another
        // candidate can replace the one shown.
        _viewModel.Populate(artistIds, async void (int artistId) => { await ArtistComp.LoadArtistAsync(artistId); });
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

        await ArtistSource.LoadArtistAsync(SourceArtist);
        int firstArtist = _viewModel.GetFirstDestArtist();
        await ArtistComp.LoadArtistAsync(firstArtist);
    }

    private void ImBaseWindow_PreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }
}
