/*
 * Drives the right sidebar, where a tab strip switches between play queue, now playing, lyrics,
 * biography, album review, visuals and AI assistant panes. InitControl must run first: it stores
 * the shader page, the play queue page and callbacks into the main window, then hooks every tab
 * event to a handler. Each handler ends in InternalChangeRsbView, which shows the matching pane
 * and moves the shared shader page into or out of the sidebar. The global PlayQueueIsDocked flag
 * decides whether the play queue is hosted in a sidebar frame or handed back to the main view, and
 * song changes and stops refresh pane data and tab button visibility.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Helium.App.Classes.BassHelpers;
using Helium.App.Features.AiAssistant;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls.RightSidebar;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.ErrorReporting;

namespace Helium.App.UserControls.MainRsb
{
    public partial class MainRsbUserControl : UserControl
    {
        /// <summary>
        /// Resolved once in the constructor; only its IsStopped flag is read, when tab button
        /// visibility is computed.
        /// </summary>
        private readonly IBassPlayer _player;

        /// <summary>
        /// Drives which pane is visible and whether the play queue counts as the selected view when
        /// buttons are refreshed.
        /// </summary>
        private RsbViews ActiveRsbView { get; set; }

        private ShaderUserControl? ShaderPage { get; set; }

        private Action? ChangeToAlbumsViewAction { get; set; }

        private Views.PlayQueueUserControl? PlayQueue { get; set; }

        /// <summary>
        /// Stays null until EmbedPlayQueueDocked creates it, so NavigateToPlayQueueAction checks it
        /// before navigating.
        /// </summary>
        private Frame PqFrame { get; set; }

        private Action? ShowPlayQueueViewAction { get; set; }

        private Action? OnPlayQueueDockedAction { get; set; }

        /// <summary>
        /// Set once the play queue has been navigated into PqFrame by NavigateToPlayQueueAction, so
        /// later selections of the tab do not navigate again.
        /// </summary>
        private bool PlayQueueInitiated { get; set; }

        /// <summary>
        /// Cached text that UpdateBiography renders into BioContainer; SetBio only stores it and
        /// redraws nothing.
        /// </summary>
        private string? Bio { get; set; }

        /// <summary>
        /// Only exposed through Lyrics; HasLyrics reads the lyrics view model instead of this
        /// value.
        /// </summary>
        private string? InternalLyrics { get; set; }

        /// <summary>
        /// Read by UpdateControlsOnSongChanged for the review pane, and its emptiness decides the
        /// album review button state.
        /// </summary>
        private string? AlbumReview { get; set; }

        public void SetBio(string data)
        {
            Bio = data;
        }

        public void SetLyrics(string data)
        {
            InternalLyrics = data;
        }

        public void SetAlbumReview(string data)
        {
            AlbumReview = data;
        }

        public string? Lyrics => InternalLyrics;

        // Tracks the view currently embedded in the right sidebar.
        private RsbViews ActiveRsbEmbeddedView { get; set; } = RsbViews.NowPlaying;

        // Ctor.
        public MainRsbUserControl()
        {
            // Creates the named child elements such as RsbTabControl and the panes, which every
            // other method dereferences.
            this.InitializeComponent();

            this._player = ServiceLocator.Instance.BassPlayer;
        }

        /// <summary>
        /// Must be called before any tab is used: the handlers and cog menu actions rely on the
        /// stored page and callbacks being set.
        /// </summary>
        public void InitControl(ShaderUserControl shaderUserControl, Action changeToAlbumsViewAction, Views.PlayQueueUserControl playQueueUserControl, Action showPlayQueueViewAction, Action onPlayQueueDockedAction)
        {
            this.ShaderPage = shaderUserControl;
            this.ChangeToAlbumsViewAction = changeToAlbumsViewAction;
            this.PlayQueue = playQueueUserControl;
            this.ShowPlayQueueViewAction = showPlayQueueViewAction;
            this.OnPlayQueueDockedAction = onPlayQueueDockedAction;

            // Setup RSB tab events
            this.RsbTabControl.OnPlayQueueClicked += this.PlayQueueButtonOnSelected;
            this.RsbTabControl.OnNowPlayingClicked += this.NowPlayingButtonOnSelected;
            this.RsbTabControl.OnLyricsClicked += this.LyricsButtonOnSelected;
            this.RsbTabControl.OnBiographyClicked += this.BiographyButtonOnSelected;
            this.RsbTabControl.OnAlbumReviewClicked += this.AlbumReviewButtonOnSelected;
            this.RsbTabControl.OnVisualsClicked += this.VisualsButtonOnSelected;
            this.RsbTabControl.OnAiAssistantClicked += this.AiAssistantButtonOnSelected;
            // Tabs are built after all handlers are attached, so every built tab already has its
            // handler.
            this.RsbTabControl.BuildTabsRsb();

            // Bind button action handlers and subscribe to events
            this.BindAndSetupEvents();
        }

        /// <summary>
        /// Rebuilds the tab strip after option changes, then reapplies button visibility and
        /// selection to the new tabs.
        /// </summary>
        public void UpdateFromOptions()
        {
            this.RsbTabControl.BuildTabsRsb();
            this.UpdateRightSidebarButtons();
        }

        private void NavigateToPlayQueueAction()
        {
            // Navigates at most once per control instance and only when both the frame and the
            // play queue page exist.
            if (!this.PlayQueueInitiated && this.PqFrame != null && this.PlayQueue != null)
            {
                this.PqFrame.NavigationService.Navigate(this.PlayQueue);
                this.PlayQueueInitiated = true;
            }
        }

        /// <summary>
        /// Order matters: the view switch shows the play queue pane, the docked flag is set before
        /// navigation, and the event is published last, once the queue is in place.
        /// </summary>
        private void PlayQueueButtonOnSelected(object sender, EventArgs args)
        {
            // Set correct RSB view
            this.InternalChangeRsbView(RsbViews.PlayQueue);

            // Set global state
            HeliumGlobal.Instance.PlayQueueIsDocked = true;

            // Ensure playqueue is navigated to
            this.NavigateToPlayQueueAction();

            // Notify that the play queue is docked
            ServiceLocator.Instance.EventAggregator.Publish(new PlayQueueDockedEvent());
        }

        private void NowPlayingButtonOnSelected(object sender, EventArgs args)
        {
            this.InternalChangeRsbView(RsbViews.NowPlaying);
        }

        private void LyricsButtonOnSelected(object sender, EventArgs args)
        {
            this.InternalChangeRsbView(RsbViews.Lyrics);
        }

        private void BiographyButtonOnSelected(object sender, EventArgs args)
        {
            this.InternalChangeRsbView(RsbViews.Biography);
        }

        private void AlbumReviewButtonOnSelected(object sender, EventArgs args)
        {
            this.InternalChangeRsbView(RsbViews.AlbumReview);
        }

        private void VisualsButtonOnSelected(object sender, EventArgs args)
        {
            this.InternalChangeRsbView(RsbViews.Visuals);
        }

        private void AiAssistantButtonOnSelected(object sender, EventArgs args)
        {
            // Initializes the assistant pane on first use, before it is made visible.
            this.AiAssistantPane.EnsureInitialized();
            this.InternalChangeRsbView(RsbViews.AiAssistant);
        }

        /// <summary>
        /// Forwards the play queue cog menu commands to the play queue page and subscribes to
        /// lyrics button updates; it dereferences PlayQueue, so InitControl must have supplied it.
        /// </summary>
        public void BindAndSetupEvents()
        {
            this.RsbTabControl.PlayQueueCogImage.SelectColumnsAction += () => { this.PlayQueue.InvokeSelectColumns(); };
            this.RsbTabControl.PlayQueueCogImage.AutoSizeColumnsAction += () => { this.PlayQueue.InvokeAutoSize(); };
            this.RsbTabControl.PlayQueueCogImage.ToggleTrackFilterAction += () => { this.PlayQueue.ToggleTrackFilter(); };
            ServiceLocator.Instance.EventAggregator.Subscribe<UpdateLyricsRightSidebarButtonsEvent>(this.OnUpdateLyricsRightSidebarButtonsEvent);
        }

        private void OnUpdateLyricsRightSidebarButtonsEvent(UpdateLyricsRightSidebarButtonsEvent data)
        {
            // The lyrics button shows only when the Lyrics tab is in the active tab order, is
            // enabled and lyrics exist; a disabled or absent tab keeps it collapsed even when
            // lyrics are present.
            var tabOrderItem = HeliumGlobal.Instance.ActiveRsbTabOrder.FirstOrDefault(x => x.Tag == RsbTabTypes.Lyrics);
            if (tabOrderItem != null && tabOrderItem.IsEnabled)
            {
                this.RsbTabControl.LyricsButton.Visibility = this.HasLyrics() ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                this.RsbTabControl.LyricsButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called once the window has loaded, when the player state and tab buttons can be read.
        /// </summary>
        public void InitControlOnWindowLoad()
        {
            this.SetButtonVisibilityAndSelectedButton();
        }

        public void UpdateRightSidebarButtons()
        {
            this.SetButtonVisibilityAndSelectedButton();
        }

        /// <summary>
        /// Reads the current lyrics from the resolved view model, not from InternalLyrics, so
        /// SetLyrics does not affect this check.
        /// </summary>
        private bool HasLyrics()
        {
            return !string.IsNullOrEmpty(
                ServiceLocator.Instance
                    .Resolve<ICurrentLyricsViewModel>().Lyrics);
        }

        // Ensures right sidebar control data is reset.
        public void ClearControlsOnMusicStopped()
        {
            // Both panes are cleared with empty strings rather than null.
            this.LyricsViewUserControl.SetData(string.Empty);
            this.AlbumReviewControl.SetData(string.Empty);

            // When visuals are showing at stop, the sidebar falls back to Now Playing, which
            // deactivates the shader. The selected tab is updated to match.
            if (this.RsbTabControl.VisualsButton.IsChecked == true)
            {
                this.InternalChangeRsbView(RsbViews.NowPlaying);
            }
        }

        // Ensures neccessary data controls are updated.
        public void UpdateControlsOnSongChanged()
        {
            // Update related controls:
            try
            {
                // If SetData throws for the cached review, the pane is cleared instead of leaving
                // the previous song's review.
                this.AlbumReviewControl.SetData(this.AlbumReview);
            }
            catch (Exception)
            {
                this.AlbumReviewControl.SetData(string.Empty);
            }

            // Update RSB tabs and related buttons.
            this.UpdateRightSidebarButtons();
        }

        // Updates the biography pane with the current biography.
        public async Task UpdateBiography()
        {
            // Renders whatever SetBio last stored; call SetBio first or the previous biography is
            // shown again.
            await this.BioContainer.UpdateHtml(this.Bio, true);
        }

        public void HandleAppClosing()
        {
            // Persists the now playing picture height while the app shuts down.
            this.NowPlayingUserControl.SavePictureHeight();
        }

        /// <summary>
        /// Hosts the play queue page inside the sidebar's play queue tab through a new frame; does
        /// nothing when no play queue page was supplied.
        /// </summary>
        private void EmbedPlayQueueDocked()
        {
            if (this.PlayQueue == null)
            {
                return;
            }

            // Initialize new frame for playqueue page
            this.PqFrame = new Frame
            {
                NavigationUIVisibility = NavigationUIVisibility.Hidden,
            };

            // Add to the current tab control inside our RSB
            this.PlayQueueEmbedChildOwnTab.Children.Add(this.PqFrame);

            // Reset margin of page to 0
            this.PlayQueue.Root.Margin = new Thickness(0, 0, 0, 0);

            // Set page to frame
            this.PqFrame.NavigationService.Navigate(this.PlayQueue);

            // Set frame properties
            this.PqFrame.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.PqFrame.VerticalAlignment = VerticalAlignment.Stretch;

            // Reload columns for grid
            this.PlayQueue.ReloadColumns();

            // Invoke the docked action
            this.OnPlayQueueDockedAction?.Invoke();

            // Set RSB button visibility and selected button
            this.SetButtonVisibilityAndSelectedButton();
        }

        /// <summary>
        /// Returns the play queue to the main view: collapses the sidebar tab and its button and
        /// restores the general page margin.
        /// </summary>
        private void EmbedPlayQueueUndocked(bool forceNavigate)
        {
            if (this.PlayQueue == null)
            {
                return;
            }

            // Reset margin of page to margin general
            this.PlayQueue.Root.Margin = (Thickness?) Application.Current.FindResource("GeneralMargin") ?? new Thickness(4);

            // Set undocked stuffz visibility
            this.PlayQueueEmbedChildOwnTab.Visibility = Visibility.Collapsed;
            if (this.RsbTabControl.PlayQueueButton != null)
            {
                this.RsbTabControl.PlayQueueButton.Visibility = Visibility.Collapsed;
            }

            // Show lyrics view
            this.LyricsViewUserControl.Visibility = Visibility.Visible;

            // Reload columns for grid
            this.PlayQueue.ReloadColumns();

            // With forceNavigate true, the main window callback switches the main area to the play
            // queue.
            if (forceNavigate)
            {
                this.ShowPlayQueueViewAction?.Invoke();
            }

            // Set RSB button visibility and selected button
            this.SetButtonVisibilityAndSelectedButton();
        }

        /// <summary>
        /// Chooses docked or undocked hosting from the global flag. The final refresh also covers
        /// the early returns taken when PlayQueue is null.
        /// </summary>
        public void HandlePlayQueueEmbedding(bool forceNavigate)
        {
            if (HeliumGlobal.Instance.PlayQueueIsDocked)
            {
                this.EmbedPlayQueueDocked();
            }
            else
            {
                this.EmbedPlayQueueUndocked(forceNavigate);
            }

            this.SetButtonVisibilityAndSelectedButton();
        }

        // *** PERSISTENT RSB VIEWS ***
        public void ShowPlayQueue()
        {
            // Only checks the play queue tab button; this method changes no view state or pane
            // itself.
            this.RsbTabControl.PlayQueueButton.IsChecked = true;
        }

        /// <summary>
        /// Runs only while the Visuals tab is checked: it empties the sidebar presenter holding the
        /// shader and falls back to Now Playing. Only the embedded view changes, so ActiveRsbView
        /// and pane visibility stay as they were.
        /// </summary>
        public void ShowVisualizationsView()
        {
            if (this.RsbTabControl.VisualsButton.IsChecked != true)
            {
                return;
            }

            // Remove shader from ContentPresenter
            this.RsbShaderContentPresenterUndocked.Content = null;

            // Uncheck visuals button
            this.RsbTabControl.VisualsButton.IsChecked = false;

            // Check now playing button
            this.RsbTabControl.NowPlayingButton.IsChecked = true;

            // Change RSB embedded view
            this.InternalChangeRsbEmbeddedView(RsbViews.NowPlaying);
        }

        // *** INTERNALS EMBEDDING LOGIC ***
        private void InternalChangeRsbView(RsbViews newView)
        {
            // Each pane is shown or hidden by whether it matches the new view; Visuals has no pane
            // here and is handled by the embedded view step.
            this.ActiveRsbView = newView;
            this.RsbTabControl.UpdateSelectedTab(this.ActiveRsbView);
            this.LyricsViewUserControl.Visibility = MainViewHelpers.BoolToVis(this.ActiveRsbView == RsbViews.Lyrics);
            this.PlayQueueEmbedChildOwnTab.Visibility = MainViewHelpers.BoolToVis(this.ActiveRsbView == RsbViews.PlayQueue);
            this.NowPlayingUserControl.Visibility = MainViewHelpers.BoolToVis(this.ActiveRsbView == RsbViews.NowPlaying);
            this.BioContainer.Visibility = MainViewHelpers.BoolToVis(this.ActiveRsbView == RsbViews.Biography);
            this.AlbumReviewControl.Visibility = MainViewHelpers.BoolToVis(this.ActiveRsbView == RsbViews.AlbumReview);
            this.AiAssistantPane.Visibility = MainViewHelpers.BoolToVis(this.ActiveRsbView == RsbViews.AiAssistant);

            this.InternalChangeRsbEmbeddedView(newView);
        }

        /// <summary>
        /// Hands the shared shader page into or out of the sidebar; ActiveRsbEmbeddedView still
        /// holds the previous view at the check below.
        /// </summary>
        private void InternalChangeRsbEmbeddedView(RsbViews newView)
        {
            // Special check to see if ShaderUserControl is undocked. If undocked, don't reset playing.
            var shaderIsUndocked = GlobalViewStates.ActiveViewType == ViewTypes.Visualizations;

            // If we are going OUT of visuals we want to SetActive(false);
            if (this.ActiveRsbEmbeddedView == RsbViews.Visuals && !shaderIsUndocked)
            {
                // The shader is stopped when leaving Visuals unless the main view is showing
                // visualizations. Example: Visuals to Lyrics with the albums main view calls
                // SetActive(false), but with the visualizations main view the shader keeps
                // running.
                this.ShaderPage?.SetActive(false);
            }

            // Set visualizer state
            this.ActiveRsbEmbeddedView = newView;

            if (this.ActiveRsbEmbeddedView == RsbViews.Visuals)
            {
                if (GlobalViewStates.ActiveViewType == ViewTypes.Visualizations)
                {
                    // Moves the main area to albums so the shader page is not shown in the main
                    // view and in the sidebar at once.
                    this.ChangeToAlbumsViewAction?.Invoke();
                }

                // The same shader instance is placed in the sidebar, initialized, activated and
                // put into mini mode.
                this.RsbShaderContentPresenterUndocked.Content = this.ShaderPage;
                if (this.ShaderPage != null)
                {
                    this.ShaderPage.InitControl();
                    this.ShaderPage.SetActive(true);
                    this.ShaderPage.SetMiniMode(true);
                }

                this.RsbShaderContentPresenterUndocked.Visibility = Visibility.Visible;
            }
            else
            {
                // Any non-visuals view collapses the shader presenter but leaves its content set.
                this.RsbShaderContentPresenterUndocked.Visibility = Visibility.Collapsed;
            }
        }

        private void SetButtonVisibilityAndSelectedButton()
        {
            // Passes four flags: player stopped, play queue selected, review text present and
            // lyrics present.
            this.RsbTabControl.SetButtonVisibilityAndSelectedButton(this._player.IsStopped, this.ActiveRsbView == RsbViews.PlayQueue, !string.IsNullOrEmpty(this.AlbumReview), this.HasLyrics());
        }
    }
}
