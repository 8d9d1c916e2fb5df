/*
 * Acts as the source-picking page of the tag downloader wizard for CD rips. The view model is
 * bound as data context and filled when the control loads. Its selected item drives CanGoNext and
 * SelectedSource. Selection changes and double-clicks are passed to the host through the
 * UpdateUiAction and GoNextAction callbacks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Features.TagDownloader;
using BrateRix.Abstractions.Entities;

namespace Helium.App.Features.CdRipper;

/// <summary>
/// Interaction logic for CdRipDownloadSelectSourceUserControl.xaml
/// </summary>
public partial class CdRipDownloadSelectSourceUserControl : UserControl, ITagDownloaderPage
{
    public Action? GoNextAction { get; set; }

    private readonly CdRipSelectSourceViewModel _viewModel = new CdRipSelectSourceViewModel();

    public CdRipDownloadSelectSourceUserControl()
    {
        InitializeComponent();

        DataContext = _viewModel;
    }

    public void SelectDiscogs()
    {
        _viewModel.SelectDiscogs();
    }

    public Action? UpdateUiAction { get; set; }

    public bool CanGoBack()
    {
        return false;
    }

    public bool CanGoNext()
    {
        return _viewModel.SelectedItem != null;
    }

    /// <summary>
    /// This page only chooses a source, so it never reports an album.
    /// </summary>
    public PluginAlbumInformation? SelectedAlbum => null;

    public DownloadSource? SelectedSource => _viewModel.SelectedItem;

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        _viewModel.Populate();
    }

    private void SourcesLb_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Lets the host re-check CanGoNext once the selection has changed.
        UpdateUiAction?.Invoke();
    }

    private void SourcesLb_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // A double-click with nothing selected does not advance the wizard.
        if (_viewModel.SelectedItem != null)
        {
            GoNextAction?.Invoke();
        }
    }
}
