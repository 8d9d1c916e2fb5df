/*
 * Reacts to VersionCheckedEvent by updating a button named FlagButton in the main window. When an
 * update exists, the button turns orange, gets a tooltip, and gets a click handler. That handler
 * downloads the file with DownloadFileProgressWindow, starts it and shuts the application down.
 * When there is no update, a message may be shown. Init must be called, or no subscription exists.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Helpers;
using Cursors = System.Windows.Input.Cursors;

namespace Helium.App.Infrastructure.Startup;

public class UpdateCheckListener : IUpdateCheckListener, IEventAwareControl
{

    #region properties

    public bool NewVersionChecked { get; set; }

    #endregion

    #region public methods

    public void Init()
    {
        SubscribeToEvents();
    }

    #endregion

    #region private methods

    public void SubscribeToEvents()
    {
        ServiceLocator.Instance.EventAggregator.Subscribe<VersionCheckedEvent>(OnVersionChecked);
    }

    /// <summary>
    /// Searched again on every access. The update branch checks the result for null before using
    /// it.
    /// </summary>
    private Button GetFlagButton =>
        GeneralAppHelpers.FindChild<Button>(Application.Current.MainWindow, "FlagButton");

    private void SetHasNotification(Button button, string tooltip)
    {
        button.Background = new SolidColorBrush(Colors.DarkOrange);
        button.ToolTip = tooltip;
    }

    private void ClearFlagButton(Button k)
    {
        k.Background = new SolidColorBrush(Colors.Transparent);
        k.ToolTip = string.Empty;

        k.Click += (sender, args) => { };
    }

    private void OnVersionChecked(VersionCheckedEvent data)
    {
        try
        {
            // Set before anything else, so it stays true even if the handling below throws.
            NewVersionChecked = true;

            UpdateInformation updateInformation = data.UpdateInformation;

            Button b = GetFlagButton;

            if (updateInformation.HasUpdate)
            {
                if (b != null)
                {
                    SetHasNotification(b,
                        "Version " + updateInformation.VersionDisplay +
                        " is now available for downloading.\nClick here to download the new version.");

                    // The lambda captures this event's update information, so a click downloads
                    // from this event's URL.
                    b.Click += (sender, args) =>
                    {
                        DownloadFileProgressWindow dfpw = new DownloadFileProgressWindow();
                        dfpw.DownloadUrl = updateInformation.DownloadUrl;
                        dfpw.ShowDialog();
                        try
                        {
                            // An empty LocalFilename means nothing was downloaded. Nothing is
                            // started then, and the application keeps running.
                            if (!string.IsNullOrEmpty(dfpw.LocalFilename))
                            {
                                Process.Start(dfpw.LocalFilename);
                                Application.Current.Shutdown();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure starting the downloaded file shows a translated message,
                            // and the application is not shut down.
                            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("UnableToPerformUpdateCheck"), "");
                        }
                    };
                }
            }
            else
            {
                // A check the user asked for says so; the start-up check stays silent.
                if (!data.SkipUpdateMessage)
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoUpdatesAreAvailable"), "");
                b.ToolTip = string.Empty;
            }
        }
        catch
        {
        }
    }

    #endregion

}
