using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Helium.App.Classes.BassHelpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.Helpers;

/// <summary>
///     Provides helper methods for showing desktop alert messages in the Helium app.
/// </summary>
public static class DesktopAlertService
{
  /// <summary>
  ///     Shows a desktop alert notification with the given title and message.
  /// </summary>
  /// <param name="title">The title displayed in the alert header.</param>
  /// <param name="message">The message content displayed in the alert body.</param>
  /// <param name="isActive">Whether the Helium app is currently in the foreground.</param>
  public static void ShowDesktopAlert(string title, string message, bool isActive)
  {
    // Alerts are suppressed when turned off globally, or when the app is in the foreground and the
    // setting limits alerts to background use.
    if (!HeliumGlobal.Instance.ShowAlerts) return;
    if (HeliumGlobal.Instance.ShowAlertsOnlyWhenHeliumIsNotActive & isActive) return;

    _ = ServiceLocator.Instance.Log;

    try
    {
      // Failures raised on the calling thread are logged as warnings and not rethrown.
      GeneralAppHelpers.InvokeOnUiThread(() =>
      {
        var alert = new RadDesktopAlert
        {
          Header = title,
          Content = message,
          ShowDuration = HeliumGlobal.Instance.DesktopAlertTime * 1000
        };

        var manager = new RadDesktopAlertManager();
        manager.ShowAlert(alert, true);
      });
    }
    catch (Exception ex)
    {
      ServiceLocator.Instance.Log.Warning("Error showing desktop alert: " + ex.Message);
    }
  }

  /// <summary>
  ///     Shows a desktop alert notification with the current album art as the icon.
  /// </summary>
  /// <param name="title">The title displayed in the alert header.</param>
  /// <param name="message">The message content displayed in the alert body.</param>
  /// <param name="isActive">Whether the Helium app is currently in the foreground.</param>
  public static void ShowDesktopAlertWithImage(string title, string message, bool isActive)
  {
    if (!HeliumGlobal.Instance.ShowAlerts) return;
    if (HeliumGlobal.Instance.ShowAlertsOnlyWhenHeliumIsNotActive & isActive) return;
    // Unlike the plain alert, an empty title or message shows nothing at all.
    if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message)) return;

    var player = ServiceLocator.Instance.BassPlayer;
    Image image = null;

    try
    {
      // The Image and BitmapImage are built inside the UI-thread delegate because WPF objects
      // belong to the thread that creates them.
      GeneralAppHelpers.InvokeOnUiThread(() =>
      {
        // With no current album, or an album missing from the cache, the alert is shown without an
        // icon.
        if (player.CurrentAlbumId > 0)
        {
          var album = ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(player.CurrentAlbumId);
          if (album != null)
            image = new Image { Source = new BitmapImage(new Uri(album.AlbumImage, UriKind.RelativeOrAbsolute)) };
        }

        var alert = new RadDesktopAlert
        {
          Header = title,
          Content = message,
          ShowDuration = HeliumGlobal.Instance.DesktopAlertTime * 1000,
          Icon = image,
          IconMargin = new Thickness(0, 0, 8, 0)
        };

        var manager = new RadDesktopAlertManager();
        manager.ShowAlert(alert, true);
      });
    }
    catch (Exception ex)
    {
      ServiceLocator.Instance.Log.Warning("Error showing desktop alert with image: " + ex.Message);
    }
  }
}
