/*
 * Modal dialog that asks every registered lyrics plugin for lyrics of one artist and title and
 * lets the user pick one result. DownloadLyrics creates and populates the window, shows it, and
 * returns the chosen text. Loading the window restores its saved layout and starts the search,
 * which fills the view model's Results as plugins report back. Selecting an item updates
 * SelectedItem, and OK or a double-click closes the window with DialogResult true. Closing saves
 * the window state and the result-list width for the next opening.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

public partial class DownloadLyricsWindow : ImBaseWindow
{
    /// <summary>
    /// Returns the downloaded lyrics for given Artist and Title
    /// </summary>
    /// <returns>Lyrics</returns>
    public static string DownloadLyrics(string artist, string title)
    {
        var downloadSongWindow = new DownloadLyricsWindow();
        downloadSongWindow.Populate(artist, title);
        downloadSongWindow.ShowDialog();

        // The caller gets lyrics only if the dialog was accepted and a result is selected;
        // cancelling, or accepting with nothing selected, yields an empty string.
        if (downloadSongWindow.DialogResult == true && downloadSongWindow._vm.SelectedItem != null)
            return downloadSongWindow._vm.SelectedItem.Lyrics;
        return string.Empty;
    }

    private CancellationTokenSource _cts;

    private readonly DownloadLyricsVm _vm = new ();

    public DownloadLyricsWindow()
    {
        InitializeComponent();

        Owner = Application.Current.MainWindow;
        DataContext = _vm;
    }

    /// <summary>
    /// Populates the viewmodel properties
    /// </summary>
    public void Populate(string artist, string title)
    {
        _vm.Artist = artist;
        _vm.Title = title;
    }

    private async void DownloadLyricsWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GridSplitter.Width = 5;
        ContentCd.Width = new GridLength(1, GridUnitType.Star);
        var downloadLyricsWidth = HeliumGlobal.Instance.DownloadLyricsWidth;
        // A stored width of 1 or less, such as 0, falls back to 256 pixels.
        if (downloadLyricsWidth <= 1)
            downloadLyricsWidth = 256.0;
        LsbCd.Width = new GridLength(downloadLyricsWidth);
        GridSplitter.Visibility = Visibility.Visible;

        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        await StartDownload();
    }

    private async Task StartDownload()
    {
        _vm.IsDownloading = true;
        _vm.Results.Clear();
        // A fresh token source is created for each search and dropped again once the search ends.
        _cts = new CancellationTokenSource();
        // Cancellation and every other exception are swallowed, so a failing plugin simply leaves
        // fewer results and IsDownloading is still reset afterwards.
        try
        {
            await AccessTheWebAsync(_cts.Token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
        }

        _cts = null;
        _vm.IsDownloading = false;
    }

    private async Task AccessTheWebAsync(CancellationToken ct)
    {
        var downloadPlugins = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        var input = new PluginLyricsInput { Artist = this._vm.Artist, Title = this._vm.Title };
        // ToList forces every ProcessLyricsPlugin call to start at once, so all plugins run
        // concurrently; the loop below then waits for them one after another in list order.
        var pluginTasks = downloadPlugins.AllLyricsPlugins.Select(url => ProcessLyricsPlugin(url, input, ct)).ToList();

        foreach (var pluginTask in pluginTasks)
            await pluginTask;
    }

    private async Task ProcessLyricsPlugin(IHeliumDownloadPlugin downloadPlugin, PluginLyricsInput input, CancellationToken ct)
    {
        // Each result is reported through the callback as it arrives, and results with null or
        // empty lyrics are discarded.
        await downloadPlugin.DownloadLyrics(input, CancellationToken.None,
            (PluginLyricsResult result) =>
            {
                if (!string.IsNullOrEmpty(result.Lyrics))
                    _vm.Results.Add(result);
            });
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The cast yields null when the list selection is cleared, e.g. after Results.Clear.
        _vm.SelectedItem = (PluginLyricsResult)((ListBox)sender).SelectedItem;
    }

    private void DownloadLyricsWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        // The list column's actual width is stored so the loaded handler can restore it next time.
        HeliumGlobal.Instance.DownloadLyricsWidth = LsbCd.ActualWidth;
    }

    private void CloseButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OkButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private async void SearchButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        _vm.Results.Clear();
        await StartDownload();
    }

    private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // A double-click accepts only when an item is selected; otherwise the window stays open.
        if (_vm.SelectedItem != null)
        {
            DialogResult = true;
            Close();
        }
    }
}
