/*
 * Builds a horizontal row of radio-style tab buttons inside RsbScrollViewer, in the order given by
 * HeliumGlobal.Instance.ActiveRsbTabOrder, and forwards each button's Checked event to a matching
 * public EventHandler callback. BuildTabsRsb must run before SetButtonVisibilityAndSelectedButton
 * or UpdateSelectedTab, because those two dereference the button properties without null checks.
 * SetButtonVisibilityAndSelectedButton shows or hides tabs from the playback state and settings,
 * restyles the visible ends, and checks a fallback tab when the checked one became hidden.
 * UpdateSelectedTab mirrors an externally chosen view onto the buttons with handlers detached.
 * Scroll arrows appear only while the tab row overflows the viewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.MainRsb
{
    public partial class RsbTabUserControl : UserControl
    {
        /// <summary>
        /// Each button property is null until BuildTabsRsb runs, and every rebuild replaces it with
        /// a new instance.
        /// </summary>
        public RadRadioButton PlayQueueButton { get; set; }
        public RadRadioButton LyricsButton { get; set; }
        public RadRadioButton NowPlayingButton { get; set; }
        public RadRadioButton BiographyButton { get; set; }
        public RadRadioButton AlbumReviewButton { get; set; }
        public RadRadioButton VisualsButton { get; set; }
        public RadRadioButton AiAssistantButton { get; set; }

        /// <summary>
        /// Horizontal offset added or subtracted per click of ScrollLeftButton or
        /// ScrollRightButton.
        /// </summary>
        private const double ScrollAmount = 10.0;

        // Callback handlers
        public EventHandler OnPlayQueueClicked { get; set; }
        /// <summary>
        /// Each callback fires whenever its button becomes checked, whether by the user or by
        /// DoClick. It does not fire for the changes made inside UpdateSelectedTab, where the
        /// handlers are detached.
        /// </summary>
        public EventHandler OnNowPlayingClicked { get; set; }
        public EventHandler OnLyricsClicked { get; set; }
        public EventHandler OnBiographyClicked { get; set; }
        public EventHandler OnAlbumReviewClicked { get; set; }
        public EventHandler OnVisualsClicked { get; set; }
        public EventHandler OnAiAssistantClicked { get; set; }

        /// <summary>
        /// Holds the buttons in the order they were added to the toolbar pane. UpdateTabStyles
        /// relies on this order to find the first and last visible tab. Buttons whose tag is absent
        /// from ActiveRsbTabOrder are never added.
        /// </summary>
        private readonly List<RadRadioButton> _orderedButtons = new();

        public RsbTabUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each removal is guarded for buttons not yet created. Removing a handler that is not
        /// subscribed does nothing, so calling this twice is harmless.
        /// </summary>
        private void UnregisterButtonsEvents()
        {
            if (PlayQueueButton != null) PlayQueueButton.Checked -= OnPlayQueueChecked;
            if (NowPlayingButton != null) NowPlayingButton.Checked -= OnNowPlayingChecked;
            if (LyricsButton != null) LyricsButton.Checked -= OnLyricsChecked;
            if (BiographyButton != null) BiographyButton.Checked -= OnBiographyChecked;
            if (AlbumReviewButton != null) AlbumReviewButton.Checked -= OnAlbumReviewChecked;
            if (VisualsButton != null) VisualsButton.Checked -= OnVisualsChecked;
            if (AiAssistantButton != null) AiAssistantButton.Checked -= OnAiAssistantChecked;
        }

        /// <summary>
        /// Pairs with UnregisterButtonsEvents. A call without a prior unregister would subscribe
        /// each handler a second time, so every callback would then fire twice per check.
        /// </summary>
        private void RegisterButtonsEvents()
        {
            if (PlayQueueButton != null) PlayQueueButton.Checked += OnPlayQueueChecked;
            if (NowPlayingButton != null) NowPlayingButton.Checked += OnNowPlayingChecked;
            if (LyricsButton != null) LyricsButton.Checked += OnLyricsChecked;
            if (BiographyButton != null) BiographyButton.Checked += OnBiographyChecked;
            if (AlbumReviewButton != null) AlbumReviewButton.Checked += OnAlbumReviewChecked;
            if (VisualsButton != null) VisualsButton.Checked += OnVisualsChecked;
            if (AiAssistantButton != null) AiAssistantButton.Checked += OnAiAssistantChecked;
        }

        /// <summary>
        /// Recreates every button from scratch, so any checked state from a previous build is lost
        /// until UpdateSelectedTab or SetButtonVisibilityAndSelectedButton runs.
        /// </summary>
        public void BuildTabsRsb()
        {
            // Handlers are detached from the old buttons before the properties are overwritten,
            // since those instances are then discarded.
            UnregisterButtonsEvents();
            _orderedButtons.Clear();

            var toolbarPane = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(4, 2, 0, 2),
            };

            Grid.SetRow(toolbarPane, 0);
            DockPanel.SetDock(toolbarPane, Dock.Left);

            // All buttons share the group name "RsbTab", so checking one unchecks the others, as
            // radio buttons do.
            PlayQueueButton = CreateTabButton(TranslationHelper.GetString("PlayQueue"), "RsbTab");
            PlayQueueButton.Checked += OnPlayQueueChecked;

            NowPlayingButton = CreateTabButton(TranslationHelper.GetString("NowPlaying"), "RsbTab");
            NowPlayingButton.Checked += OnNowPlayingChecked;

            LyricsButton = CreateTabButton(TranslationHelper.GetString("Lyrics"), "RsbTab");
            // Apart from the play queue and now playing tabs, each button starts collapsed until
            // SetButtonVisibilityAndSelectedButton decides whether it applies.
            LyricsButton.Visibility = Visibility.Collapsed;
            LyricsButton.Checked += OnLyricsChecked;

            BiographyButton = CreateTabButton(TranslationHelper.GetString("Biography"), "RsbTab");
            BiographyButton.Visibility = Visibility.Collapsed;
            BiographyButton.Checked += OnBiographyChecked;

            AlbumReviewButton = CreateTabButton(TranslationHelper.GetString("AlbumReview"), "RsbTab");
            AlbumReviewButton.Visibility = Visibility.Collapsed;
            AlbumReviewButton.Checked += OnAlbumReviewChecked;

            VisualsButton = CreateTabButton(TranslationHelper.GetString("Visuals"), "RsbTab");
            VisualsButton.Visibility = Visibility.Collapsed;
            VisualsButton.Checked += OnVisualsChecked;

            AiAssistantButton = CreateTabButton(TranslationHelper.GetString("AiAssistant"), "RsbTab");
            AiAssistantButton.Visibility = Visibility.Collapsed;
            AiAssistantButton.Checked += OnAiAssistantChecked;

            // Only tabs listed in the active order reach the panel. A tag matching no button, such
            // as Undefined, maps to null and is skipped.
            foreach (var row in HeliumGlobal.Instance.ActiveRsbTabOrder)
            {
                var button = row.Tag switch
                {
                    RsbTabTypes.PlayQueue => PlayQueueButton,
                    RsbTabTypes.NowPlaying => NowPlayingButton,
                    RsbTabTypes.Lyrics => LyricsButton,
                    RsbTabTypes.Biography => BiographyButton,
                    RsbTabTypes.AlbumReview => AlbumReviewButton,
                    RsbTabTypes.Visuals => VisualsButton,
                    RsbTabTypes.AiAssistant => AiAssistantButton,
                    _ => null
                };

                if (button != null)
                {
                    toolbarPane.Children.Add(button);
                    _orderedButtons.Add(button);
                }
            }

            RsbScrollViewer.Content = toolbarPane;
            // Gives the first styling pass. For example, with only the play queue and now playing
            // tabs visible, the first gets the left style and the second the right style.
            UpdateTabStyles();
        }

        /// <summary>
        /// The style assigned here is provisional, because UpdateTabStyles replaces it according to
        /// the button's position among the visible tabs.
        /// </summary>
        private RadRadioButton CreateTabButton(string text, string groupName)
        {
            var btn = new RadRadioButton
            {
                Content = text,
                GroupName = groupName,
                Height = 28,
                MinWidth = 60,
                Padding = new Thickness(10, 5, 10, 5),
                Style = (Style)FindResource("RsbTabButtonStyle"),
                IsChecked = false
            };
            return btn;
        }

        /// <summary>
        /// For visible buttons [A, B, C] in order, A gets RsbTabLeftStyle, B gets RsbTabButtonStyle
        /// and C gets RsbTabRightStyle. A lone visible button gets RsbTabOnlyStyle. Hidden buttons
        /// always get the base style, including when nothing is visible.
        /// </summary>
        public void UpdateTabStyles()
        {
            var visibleButtons = _orderedButtons.Where(b => b.Visibility == Visibility.Visible).ToList();
            foreach (var button in _orderedButtons)
            {
                string styleKey;
                if (visibleButtons.Count == 0)
                {
                    styleKey = "RsbTabButtonStyle";
                }
                else if (visibleButtons.Count == 1 && button == visibleButtons[0])
                {
                    styleKey = "RsbTabOnlyStyle";
                }
                else
                {
                    if (button == visibleButtons[0])
                        styleKey = "RsbTabLeftStyle";
                    else if (button == visibleButtons[^1])
                        styleKey = "RsbTabRightStyle";
                    else
                        styleKey = "RsbTabButtonStyle";
                }

                button.Style = (Style)FindResource(styleKey);
            }
        }

        /// <summary>
        /// Setting IsChecked raises Checked only if the button was not already checked, and that in
        /// turn invokes the matching public callback.
        /// </summary>
        private static void DoClick(RadRadioButton btn)
        {
            btn.IsChecked = true;
        }

        /// <summary>
        /// Recomputes which tabs are shown and, when the checked tab is no longer visible, checks a
        /// fallback. The argument stopped hides every playback-related tab. The arguments hasLyrics
        /// and hasAlbumReview further gate the lyrics and album review tabs.
        /// </summary>
        public void SetButtonVisibilityAndSelectedButton(bool stopped, bool playQueueActive, bool hasAlbumReview,
            bool hasLyrics)
        {
            // Only rows enabled in the active order are considered. A row that is disabled leaves
            // its button collapsed.
            var orderedRows = HeliumGlobal.Instance.ActiveRsbTabOrder.Where(x => x.IsEnabled);

            // When the play queue is not docked, its row is dropped here, so the play queue tab
            // stays hidden.
            if (!HeliumGlobal.Instance.PlayQueueIsDocked)
            {
                orderedRows = HeliumGlobal.Instance.ActiveRsbTabOrder.Where(x => x.IsEnabled && x.Tag != RsbTabTypes.PlayQueue);
            }

            // Every button is collapsed first, so any tab not reached by the loop below ends up
            // hidden.
            PlayQueueButton.Visibility = Visibility.Collapsed;
            NowPlayingButton.Visibility = Visibility.Collapsed;
            LyricsButton.Visibility = Visibility.Collapsed;
            BiographyButton.Visibility = Visibility.Collapsed;
            AlbumReviewButton.Visibility = Visibility.Collapsed;
            VisualsButton.Visibility = Visibility.Collapsed;
            AiAssistantButton.Visibility = Visibility.Collapsed;

            foreach (var row in orderedRows)
            {
                switch (row.Tag)
                {
                    case RsbTabTypes.PlayQueue:
                        PlayQueueButton.Visibility = HeliumGlobal.Instance.PlayQueueIsDocked ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case RsbTabTypes.NowPlaying:
                        // Now playing, lyrics, biography and album review hide while stopped. The
                        // visuals tab is shown whenever its row is enabled, regardless of
                        // playback.
                        NowPlayingButton.Visibility = stopped ? Visibility.Collapsed : Visibility.Visible;
                        break;
                    case RsbTabTypes.Lyrics:
                        LyricsButton.Visibility = stopped ? Visibility.Collapsed :
                            hasLyrics ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case RsbTabTypes.Biography:
                        BiographyButton.Visibility = stopped ? Visibility.Collapsed : Visibility.Visible;
                        break;
                    case RsbTabTypes.AlbumReview:
                        AlbumReviewButton.Visibility =
                            stopped ? Visibility.Collapsed : hasAlbumReview ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case RsbTabTypes.Visuals:
                        VisualsButton.Visibility = Visibility.Visible;
                        break;
                    case RsbTabTypes.AiAssistant:
                        // With the AI feature disabled, the assistant tab keeps the collapsed
                        // state set above.
                        if (Classes.ActiveFeatures.FeatureTogglerValues.AiEnabled)
                        {
                            AiAssistantButton.Visibility = Visibility.Visible;
                        }
                        break;
                }
            }

            // Styles are refreshed before selection handling, so the rounded ends match the new
            // visibility even when the method returns early.
            UpdateTabStyles();

            // Reads the currently checked tab. If several buttons were checked, the last one
            // tested in this sequence wins.
            var selectedButton = RsbTabTypes.Undefined;
            if (PlayQueueButton.IsChecked == true) selectedButton = RsbTabTypes.PlayQueue;
            if (NowPlayingButton.IsChecked == true) selectedButton = RsbTabTypes.NowPlaying;
            if (LyricsButton.IsChecked == true) selectedButton = RsbTabTypes.Lyrics;
            if (BiographyButton.IsChecked == true) selectedButton = RsbTabTypes.Biography;
            if (AlbumReviewButton.IsChecked == true) selectedButton = RsbTabTypes.AlbumReview;
            if (VisualsButton.IsChecked == true) selectedButton = RsbTabTypes.Visuals;
            if (AiAssistantButton.IsChecked == true) selectedButton = RsbTabTypes.AiAssistant;

            // A checked tab survives only if it is still visible. When nothing was checked,
            // selectedButton stays Undefined and no case applies.
            switch (selectedButton)
            {
                case RsbTabTypes.PlayQueue:
                    selectedButton = PlayQueueButton.Visibility == Visibility.Visible ? RsbTabTypes.PlayQueue : RsbTabTypes.Undefined;
                    break;
                case RsbTabTypes.NowPlaying:
                    selectedButton = NowPlayingButton.Visibility == Visibility.Visible ? RsbTabTypes.NowPlaying : RsbTabTypes.Undefined;
                    break;
                case RsbTabTypes.Lyrics:
                    selectedButton = LyricsButton.Visibility == Visibility.Visible ? RsbTabTypes.Lyrics : RsbTabTypes.Undefined;
                    break;
                case RsbTabTypes.Biography:
                    selectedButton = BiographyButton.Visibility == Visibility.Visible ? RsbTabTypes.Biography : RsbTabTypes.Undefined;
                    break;
                case RsbTabTypes.AlbumReview:
                    selectedButton = AlbumReviewButton.Visibility == Visibility.Visible ? RsbTabTypes.AlbumReview : RsbTabTypes.Undefined;
                    break;
                case RsbTabTypes.Visuals:
                    selectedButton = VisualsButton.Visibility == Visibility.Visible ? RsbTabTypes.Visuals : RsbTabTypes.Undefined;
                    break;
                case RsbTabTypes.AiAssistant:
                    selectedButton = AiAssistantButton.Visibility == Visibility.Visible ? RsbTabTypes.AiAssistant : RsbTabTypes.Undefined;
                    break;
            }

            // This early return leaves PlayQueueCogImage as it was, because the current tab did
            // not change.
            if (selectedButton != RsbTabTypes.Undefined)
            {
                return;
            }

            // When stopped, only the play queue can be the fallback. When playing, the priority is
            // now playing, lyrics, biography, album review, visuals, then play queue. For example,
            // while playing with now playing disabled and no lyrics, biography is checked. The AI
            // assistant tab is never chosen as a fallback, and if no candidate is visible, nothing
            // new is checked.
            if (stopped)
            {
                if (PlayQueueButton.Visibility == Visibility.Visible)
                    DoClick(PlayQueueButton);
            }
            else
            {
                if (NowPlayingButton.Visibility == Visibility.Visible)
                    DoClick(NowPlayingButton);
                else if (LyricsButton.Visibility == Visibility.Visible)
                    DoClick(LyricsButton);
                else if (BiographyButton.Visibility == Visibility.Visible)
                    DoClick(BiographyButton);
                else if (AlbumReviewButton.Visibility == Visibility.Visible)
                    DoClick(AlbumReviewButton);
                else if (VisualsButton.Visibility == Visibility.Visible)
                    DoClick(VisualsButton);
                else if (PlayQueueButton.Visibility == Visibility.Visible)
                    DoClick(PlayQueueButton);
            }

            // The cog image shows only when the play queue tab ended up checked after the
            // fallback.
            PlayQueueCogImage.Visibility = MainViewHelpers.BoolToVis(PlayQueueButton.IsChecked == true);
        }

        /// <summary>
        /// Mirrors a view chosen elsewhere onto the buttons. Handlers are detached around the
        /// IsChecked writes, so the callbacks do not fire back for a view that is already active.
        /// </summary>
        public void UpdateSelectedTab(RsbViews activeRsbView)
        {
            UnregisterButtonsEvents();
            LyricsButton.IsChecked = activeRsbView == RsbViews.Lyrics;
            PlayQueueButton.IsChecked = activeRsbView == RsbViews.PlayQueue;
            NowPlayingButton.IsChecked = activeRsbView == RsbViews.NowPlaying;
            BiographyButton.IsChecked = activeRsbView == RsbViews.Biography;
            AlbumReviewButton.IsChecked = activeRsbView == RsbViews.AlbumReview;
            VisualsButton.IsChecked = activeRsbView == RsbViews.Visuals;
            AiAssistantButton.IsChecked = activeRsbView == RsbViews.AiAssistant;
            PlayQueueCogImage.Visibility = MainViewHelpers.BoolToVis(activeRsbView == RsbViews.PlayQueue);
            RegisterButtonsEvents();
        }

        /// <summary>
        /// Each Checked handler forwards sender and arguments unchanged. A callback that was never
        /// assigned is skipped by the null-conditional invoke.
        /// </summary>
        private void OnPlayQueueChecked(object sender, RoutedEventArgs e) =>
            OnPlayQueueClicked?.Invoke(sender, e);

        private void OnNowPlayingChecked(object sender, RoutedEventArgs e) =>
            OnNowPlayingClicked?.Invoke(sender, e);

        private void OnLyricsChecked(object sender, RoutedEventArgs e) =>
            OnLyricsClicked?.Invoke(sender, e);

        private void OnBiographyChecked(object sender, RoutedEventArgs e) =>
            OnBiographyClicked?.Invoke(sender, e);

        private void OnAlbumReviewChecked(object sender, RoutedEventArgs e) =>
            OnAlbumReviewClicked?.Invoke(sender, e);

        private void OnVisualsChecked(object sender, RoutedEventArgs e) =>
            OnVisualsClicked?.Invoke(sender, e);

        private void OnAiAssistantChecked(object sender, RoutedEventArgs e) =>
            OnAiAssistantClicked?.Invoke(sender, e);
            
        /// <summary>
        /// Each click moves the viewer by ScrollAmount in one direction. The resulting
        /// ScrollChanged event then refreshes which arrows are shown.
        /// </summary>
        private void ScrollLeftButton_Click(object sender, RoutedEventArgs e) => RsbScrollViewer.ScrollToHorizontalOffset(RsbScrollViewer.HorizontalOffset - ScrollAmount);
        private void ScrollRightButton_Click(object sender, RoutedEventArgs e) => RsbScrollViewer.ScrollToHorizontalOffset(RsbScrollViewer.HorizontalOffset + ScrollAmount);
        /// <summary>
        /// Both a resize of the pane and any scroll re-evaluate the arrows, since either can change
        /// ScrollableWidth or HorizontalOffset.
        /// </summary>
        private void ToolbarPane_SizeChanged(object sender, SizeChangedEventArgs e) => UpdateScrollButtonVisibility();
        private void ToolbarScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) => UpdateScrollButtonVisibility();
        private void UpdateScrollButtonVisibility()
        {
            // With ScrollableWidth 50 and offset 0, only the right arrow shows. At offset 50 only
            // the left arrow shows, and in between both show. Without overflow, both arrows are
            // hidden.
            if (RsbScrollViewer.ScrollableWidth > 0)
            {
                ScrollLeftButton.Visibility = RsbScrollViewer.HorizontalOffset > 0 ? Visibility.Visible : Visibility.Collapsed;
                ScrollRightButton.Visibility = RsbScrollViewer.HorizontalOffset < RsbScrollViewer.ScrollableWidth ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                ScrollLeftButton.Visibility = Visibility.Collapsed;
                ScrollRightButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
