/*
 * Opens a modal window that shows one album, identified by its id, in a read-only details control.
 * The id is set by the initializer before the window opens. On load the control is switched to
 * read-only before it is asked to load the album. The window's saved state is restored on load and
 * stored again on close.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.UserControls;
using System;
using System.Windows;

namespace Helium.App.Features.TagDownloader
{
  /// <summary>
  /// Interaction logic for ViewHeliumAlbumWindow.xaml
  /// </summary>
  public partial class ViewHeliumAlbumWindow : ImBaseWindow
  {
    public static void ViewAlbum(int albumId)
    {
      var win = new ViewHeliumAlbumWindow() { AlbumId = albumId };
      win.ShowDialog();
    }

    #region Constructors

    public ViewHeliumAlbumWindow()
    {
      InitializeComponent();
      Owner = (Window)Application.Current.MainWindow;
    }

    private int AlbumId { get; init; }

    #endregion

    private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
      AlbumDetails.SetReadOnlyMode();
      GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

      await AlbumDetails.AlbumSelected(AlbumId);
    }

    private void ImBaseWindow_PreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
      GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
