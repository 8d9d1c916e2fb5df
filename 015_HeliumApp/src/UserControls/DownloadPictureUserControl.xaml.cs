/*
 * Shows one album's picture-download entry and forwards user actions on it to the
 * AlbumDownloadContainer bound through Album. Context-menu items, buttons, paste and download all
 * call that container's reset, find, download or paste methods, and most of them do nothing when
 * Album is null. Check-box changes and file drops are passed to commands that the owner supplies
 * through CheckedCommand and DropPictureCommand. PictureDownloadState changes update the status
 * text. An overlay border appears while the pointer is over the control and is hidden when it
 * leaves.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using Grid = System.Windows.Controls.Grid;
using CheckBox = System.Windows.Controls.CheckBox;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace Helium.App.UserControls;

public partial class DownloadPictureUserControl : UserControl
{
    #region Dependency propertys

    public static readonly DependencyProperty AlbumProperty =
        DependencyProperty.Register("Album", typeof(AlbumDownloadContainer), typeof(DownloadPictureUserControl),
            new FrameworkPropertyMetadata());

    public AlbumDownloadContainer Album
    {
        get { return (AlbumDownloadContainer)GetValue(AlbumProperty); }
        set { SetValue(AlbumProperty, value); }
    }

    /// <summary>
    /// The change callback fires whenever this value changes, so status text follows the state set
    /// by the owner.
    /// </summary>
    public static readonly DependencyProperty PictureDownloadStateProperty =
        DependencyProperty.Register("PictureDownloadState", typeof(PictureDownloadStates),
            typeof(DownloadPictureUserControl),
            new FrameworkPropertyMetadata(SourceProperty_PropertyChanged));

    public PictureDownloadStates PictureDownloadState
    {
        get { return (PictureDownloadStates)GetValue(PictureDownloadStateProperty); }
        set { SetValue(PictureDownloadStateProperty, value); }
    }

    public static readonly DependencyProperty CheckedCommandProperty =
        DependencyProperty.Register("CheckedCommand", typeof(RelayCommand), typeof(DownloadPictureUserControl),
            new FrameworkPropertyMetadata());

    public RelayCommand CheckedCommand
    {
        get { return (RelayCommand)GetValue(CheckedCommandProperty); }
        set { SetValue(CheckedCommandProperty, value); }
    }

    public static readonly DependencyProperty DropPictureCommandProperty = DependencyProperty.Register(
        "DropPictureCommand", typeof(RelayCommand), typeof(DownloadPictureUserControl), new FrameworkPropertyMetadata());

    public RelayCommand DropPictureCommand
    {
        get { return (RelayCommand)GetValue(DropPictureCommandProperty); }
        set { SetValue(DropPictureCommandProperty, value); }
    }

    #endregion

    /// <summary>
    /// The new value is already stored when this runs, so reading PictureDownloadState gives the
    /// new state. Only Nomatch writes text. Other states leave StatusTb as it was, so an earlier
    /// "No matches found" stays until something else overwrites it.
    /// </summary>
    private static void SourceProperty_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
    {
        DownloadPictureUserControl downloadPictureUserControl = (DownloadPictureUserControl)dobj;
        switch (downloadPictureUserControl.PictureDownloadState)
        {
            case PictureDownloadStates.Downloaded:
                break;
            case PictureDownloadStates.Nomatch:
                downloadPictureUserControl.StatusTb.Text = "No matches found";
                break;
        }
    }

    public DownloadPictureUserControl()
    {
        InitializeComponent();
    }

    private void DownloadPictureUserControl_OnLoaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The menu is rebuilt each time it opens, with RadMenuItem_OnClick wired as the handler for
    /// the items the builder adds.
    /// </summary>
    private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        MenuBuilder.BuildAlbumDownloadMenu(sender as RadContextMenu, RadMenuItem_OnClick);
    }

    private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        // Each item's Tag must hold an ImageContextMenuActions value. Any other Tag makes this
        // cast throw.
        switch ((ImageContextMenuActions)((RadMenuItem)sender).Tag)
        {
            case ImageContextMenuActions.Reset:
                Album?.ResetImage();
                break;
            case ImageContextMenuActions.Find:
                Album?.LoadImage();
                break;
            case ImageContextMenuActions.Download:
                // The returned task is not awaited, so the handler returns before the download
                // finishes.
                Album?.DownloadImageAsync();
                break;
            case ImageContextMenuActions.Clipboard:
                Album?.PasteImage();
                break;
        }
    }

    private void ViewButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Before a download, only the album's existing local picture is opened, and only if that
        // file is on disk. After a download, the result at SelectedIndex is opened instead.
        if (Album.IsDownloaded == false)
        {
            if (File.Exists(Album.Album.AlbumPicturePath))
            {
                GeneralAppHelpers.OpenDefaultApp(Album.Album.AlbumPicturePath);
            }
        }
        else
        {
            try
            {
                // An ArgumentOutOfRangeException from the lookup, such as an index outside
                // Results, is swallowed so that nothing opens.
                GeneralAppHelpers.OpenDefaultApp(Album.Results[Album.SelectedIndex]);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
    }

    private void CheckedStateChanged_OnChecked(object sender, RoutedEventArgs e)
    {
        CheckedCommand?.Execute(null);
    }

    private void LoadViewButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        Album?.LoadImage();
    }

    private void OverlayBorder_MouseLeave(object sender, MouseEventArgs e)
    {
        // The overlay stays visible when the pointer has moved directly onto CoverImage. This
        // keeps it from hiding while the pointer is still over the picture.
        if (Mouse.DirectlyOver as UIElement != CoverImage && OverlayBorder.Visibility != Visibility.Collapsed)
        {
            OverlayBorder.Visibility = Visibility.Collapsed;
        }
    }

    private void OverlayBorder_MouseEnter(object sender, MouseEventArgs e)
    {
        if (OverlayBorder.Visibility != Visibility.Visible)
        {
            OverlayBorder.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Entering anywhere in the grid shows the overlay. Leaving the grid hides it whatever element
    /// the pointer is over.
    /// </summary>
    private void Grid_MouseEnter(object sender, MouseEventArgs e)
    {
        if (OverlayBorder.Visibility != Visibility.Visible)
        {
            OverlayBorder.Visibility = Visibility.Visible;
        }
    }

    private void Grid_MouseLeave(object sender, MouseEventArgs e)
    {
        if (OverlayBorder.Visibility != Visibility.Collapsed)
        {
            OverlayBorder.Visibility = Visibility.Collapsed;
        }
    }

    private void DiscardButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        Album?.ResetImage();
    }

    private async void RootGrid_OnDrop(object sender, DragEventArgs e)
    {
        // The dropped data, the owner's drop command and this album's id go to the helper, which
        // decides what to do with the drop.
        await GeneralAppHelpers.ProcessDropAsync(e.Data, DropPictureCommand, Album.Album.AlbumId);
    }

    private void Paste_OnClick(object sender, RoutedEventArgs e)
    {
        Album?.PasteImage();
    }

    private async void Download_OnClick(object sender, RoutedEventArgs e)
    {
        if (Album != null)
        {
            // Unlike the context-menu download, this awaits the task, so the handler resumes after
            // the download completes.
            await Album.DownloadImageAsync();
        }
    }
}
