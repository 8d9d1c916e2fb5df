/*
 * Dialog for importing from Spotify. On load it restores the saved window state, checks the
 * Spotify credentials and reads playlists only if that check passes. Picking a playlist loads its
 * tracks. The source and match lists scroll together. Filter typing is debounced by a one-shot
 * timer before the view model refilters. Closing saves the window state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.Dal;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;

namespace Helium.App.Features.SpotifyImport;

public partial class ImportFromSpotifyDialog
{
    private readonly ImportSpotifyViewModel _viewModel = new();
    private readonly DispatcherTimer _timer;

    public ImportFromSpotifyDialog()
    {
        InitializeComponent();
        Owner = (ContentControl?)Application.Current.MainWindow;
        // The view model ends the dialog through this callback, which closes it with a true
        // result.
        _viewModel.CloseAction += () =>
        {
            DialogResult = true;
            Close();
        };


        // Each keystroke restarts this timer, so a filter is applied only after 650 ms with no
        // further typing.
        _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(650)
        };

        _timer.Tick += OnTimerTick;

        DataContext = _viewModel;
    }

    public static void ImportFromSpotify()
    {
        var dialog = new ImportFromSpotifyDialog();
        // ShowDialog blocks until the dialog closes, and its result is dropped here.
        dialog.ShowDialog();
    }

    private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        var valid = await _viewModel.VerifySpotifyCredentials();
        if (valid)
        {
            await _viewModel.ReadSpotifyPlaylists();
        }
    }

    private async void SpotifyPlsLb_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var playList = SpotifyPlsLb.SelectedItem as SpotifyPlaylist;
        // Null when the selection is cleared or the item is not a SpotifyPlaylist.
        if (playList == null) return;
        await _viewModel.ReadSpotifyTracks(playList);
    }


    /// <summary>
    /// Depth-first search that returns the first visual whose runtime type equals the given type
    /// exactly, so subclasses do not match. ApplyTemplate runs first so templated children exist.
    /// Returns null if nothing matches.
    /// </summary>
    public static Visual GetDescendantByType(Visual element, Type type)
    {
        if (element == null) return null;
        if (element.GetType() == type) return element;
        Visual foundElement = null;
        if (element is FrameworkElement frameworkElement)
            frameworkElement.ApplyTemplate();

        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var visual = VisualTreeHelper.GetChild(element, i) as Visual;
            foundElement = GetDescendantByType(visual, type);
            if (foundElement != null)
                break;
        }

        return foundElement;
    }

    private void Lbx1_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Copies SourceLb's vertical offset to MatchLb. The handler below copies it the other way.
        if (GetDescendantByType(SourceLb, typeof(ScrollViewer)) is not ScrollViewer scv)
            return;

        if (GetDescendantByType(MatchLb, typeof(ScrollViewer)) is ScrollViewer sca)
            sca.ScrollToVerticalOffset(scv.VerticalOffset);
    }

    private void Lbx2_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (GetDescendantByType(SourceLb, typeof(ScrollViewer)) is not ScrollViewer scv)
            return;

        if (GetDescendantByType(MatchLb, typeof(ScrollViewer)) is ScrollViewer sca)
            scv.ScrollToVerticalOffset(sca.VerticalOffset);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void ImBaseWindow_Closed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private TextBox ActiveTextBox { get; set; }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // Stopping makes the timer fire once. The filter is refreshed only when the text differs
        // from the current filter.
        _timer.Stop();
        if (_viewModel.FilterString != ActiveTextBox.Text)
        {
            _viewModel.FilterString = ActiveTextBox.Text;
            _viewModel.RefreshWithFilter();
        }
    }

    private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        var tb = sender as TextBox;
        ActiveTextBox = tb;
        // Only text of three or more characters starts the timer. For example, "ab" clears any
        // filter at once, while "abc" waits 650 ms.
        if (ActiveTextBox is {Text.Length: >= 3})
        {
            _timer.Stop();
            _timer.Start();
        }
        else
        {
            _timer.Stop();
            if (_viewModel.FilterString != string.Empty)
            {
                _viewModel.FilterString = string.Empty;
                _viewModel.RefreshWithFilter();
            }
        }
    }
}
