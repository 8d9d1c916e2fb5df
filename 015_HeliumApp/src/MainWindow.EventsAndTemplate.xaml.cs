/*
 * Handles application events for the main window and wires up its controls from the window
 * template. Event handlers refresh views after files are added, put status and analysis-progress
 * text onto the dispatcher, commit pending jobs either awaited or queued, and republish the play
 * queue. OnApplyTemplate looks up named template parts, attaches search and menu handlers, builds
 * menus and sets which optional items are visible. It also installs the action that opens the main
 * menu, and it checks each template part for absence before using it.
 */
#pragma warning disable CA2211
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Features.AddToDb;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Microsoft.Win32;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.Business.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Application = System.Windows.Application;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Helium.App
{
    public partial class MainWindow : IMainWindow
    {
        /// <summary>
        /// Static, so it is resolved once from the service locator when the type is initialized and
        /// is shared by all MainWindow instances.
        /// </summary>
        private static readonly IBassPlayer _player = ServiceLocator.Instance.BassPlayer;

        private async Task OnFilesAdded(FilesAddedEvent data)
        {
            _log.Warning("OnFilesAdded (MainWindow(0))");
            // The refresh is awaited first, so the desktop alert only appears after the views have
            // been refreshed.
            await GenericViewRefresh();
            _log.Warning("OnFilesAdded (MainWindow(1))");
            DesktopAlertService.ShowDesktopAlert(TranslationHelper.GetString("DAT_AddedFiles", StringCasing.Normal), AddUpdateDbHelper.Instance.GetAddUpdateInformation(), _isActive);
            _log.Warning("OnFilesAdded (MainWindow(2))");
        }

        private void OnUpdateStatus(UpdateStatusEvent data)
        {
            // InvokeAsync queues the assignment on the application dispatcher without waiting, so
            // the handler returns at once whatever thread raised the event.
            Application.Current.Dispatcher.InvokeAsync(() => StatusText.Text = data.Status, DispatcherPriority.Normal);
        }

        private void OnAudioAnalysisProgress(AudioAnalysisProgressEvent data)
        {
            // Background priority ranks below the Normal priority used for status updates. N0 adds
            // group separators and drops decimals, so in an English culture 12345 of 20000 shows
            // as "12,345 / 20,000".
            Application.Current.Dispatcher.InvokeAsync(() => StatusText.Text = $"Audio Analysis: {data.Completed:N0} / {data.Total:N0}", DispatcherPriority.Background);
        }

        private async Task OnCommitPendingJobs(CommitPendingJobsEvent data)
        {
            // Only logs that a commit is already running; it does not stop the commit below.
            if (PendingJobQueue.IsCommittingJobs)
            {
                _log.Debug("MainWindow: EventTypes.CommitPendingJobsFireAndForget: YES");
            }

            // When the event asks to wait, the commit is awaited, so anyone awaiting this handler
            // also waits for it; otherwise the commit is queued on the dispatcher and the handler
            // returns without waiting.
            if (data.WaitForAsync)
            {
                await CommitPendingJobsAsync(true);
            }
            else
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    CommitPendingJobsFireAndForget(true);
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Reloads the play queue and then publishes it through the remote API.
        /// </summary>
        private async Task OnRefreshPlayQueue(RefreshPlayqueueEvent @event)
        {
            PlayQueueBusiness.GetPlayQueue();
            await RemoteApi.PublishPlayQueue();
        }

        /// <summary>
        /// Async void lets the method serve as an event handler, so the event raiser cannot await
        /// it or observe its exceptions.
        /// </summary>
        private async void OnSearchExecuted(object sender, SearchExecutedEventArgs e)
        {
            await NavigationService.ShowSearchResultsFromSearchAsync(e.SearchText, -1, true);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is fetched with an as or is cast, so a part that is missing or of another
            // type gives null and its setup is skipped.
            _searchControl = GetTemplateChild("NewMainSearchUserControlTop") as NewMainSearchUserControl;
            if (_searchControl != null)
            {
                _searchControl.SearchExecuted += OnSearchExecuted;
            }

            _tagDownloaderMenuItem = GetTemplateChild("TagDownloaderMenuItem") as RadMenuItem;
            if (_tagDownloaderMenuItem != null)
            {
                MenuBuilder.BuildTagDownloaderMenu(_tagDownloaderMenuItem, RefreshTagDownloaderOnClick, ViewModel);
            }

            _generalPluginsMenuItem = GetTemplateChild("GeneralPluginsMenuItem") as RadMenuItem;
            if (_generalPluginsMenuItem != null)
            {
                MenuBuilder.BuildGeneralPluginsMenu(_generalPluginsMenuItem, GeneralPluginItemOnClick);
            }

            _mainMenuDropDown = GetTemplateChild("MainMenuDropDownButton") as RadDropDownButton;
            _mainMenuHintBadge = GetTemplateChild("MainMenuHintBadge") as System.Windows.Shapes.Ellipse;
            if (_mainMenuHintBadge != null)
            {
                // Badge visibility is read from the global hint flag only when the template is
                // applied.
                _mainMenuHintBadge.Visibility = HeliumGlobal.Instance.ShowMainMenuHint ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_mainMenuDropDown != null)
            {
                _mainMenuDropDown.DropDownOpened += MainMenuDropDown_OnDropDownOpened;
            }

            _lsbPaneButton = GetTemplateChild("LsbPaneButton") as System.Windows.Controls.Primitives.ToggleButton;
            _rsbPaneButton = GetTemplateChild("RsbPaneButton") as System.Windows.Controls.Primitives.ToggleButton;
            _avatarUserControl = GetTemplateChild("AvatarUserControl") as AvatarUserControl;
            _remoteMenuItem = GetTemplateChild("RemoteMenuItem") as RadMenuItem;
            _backupSeparator = GetTemplateChild("BackupSeparator") as RadMenuSeparatorItem;
            _remoteSeparator = GetTemplateChild("RemoteSeparator") as RadMenuSeparatorItem;

            // Shown whenever the template contains it.
            if (GetTemplateChild("RetrainTemperatureModelMenuItem") is RadMenuItem retrainMenuItem)
            {
                retrainMenuItem.Visibility = Visibility.Visible;
            }

            // The cast menu is only made visible and bound to the view model when the UPnP cast
            // feature toggle is on; otherwise it keeps its template visibility.
            if (ActiveFeatures.FeatureTogglerValues.UpnpCastEnabled)
            {
                if (GetTemplateChild("CastToMenuItem") is RadMenuItem castToMenuItem)
                {
                    castToMenuItem.Visibility = Visibility.Visible;
                    CastToMenuBinder.Bind(castToMenuItem, ViewModel.CastTo);
                }
            }

            // The closure reads the field when it is invoked, so it opens the drop-down found by
            // the latest template application and does nothing if none was found.
            ViewModel.ShowMainMenuAction = () =>
            {
                if (_mainMenuDropDown != null)
                {
                    _mainMenuDropDown.IsOpen = true;
                }
            };
        }

        #region DropHelperClass
        /// <summary>
        /// Plain holder pairing a title with an id; it has no behaviour of its own.
        /// </summary>
        public class DropHelperClass
        {
            public string Title { get; set; }
            public int Id { get; set; }
        }

        #endregion
    }
}
