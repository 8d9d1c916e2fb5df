/*
 * Shows the visual options page: Populate copies values from the shared HeliumGlobal.Instance
 * settings into checkboxes, radio buttons, combo boxes, sliders and text boxes, and SaveSettings
 * writes them back through mirrored mappings. Any change to a mapping in one method needs the same
 * change in the other. The constructor links four navigation buttons so that one section container
 * shows at a time, fills the theme list and prepares the tab view model. Each theme item keeps its
 * theme file name in Tag, and that key is used to select, save, preview and refresh themes.
 * Populate can select the saved theme only after the constructor has filled the list.
 */
using static Helium.App.Classes.ActiveFeatures;
using System;
using System.Collections.Generic;
using Helium.App.Models.Types;
using System.Windows;
using Helium.App.Helpers;
using System.Windows.Media;
using Helium.App.Models;
using Helium.App.UserControls;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Visual
{
    /// <summary>
    /// Interaction logic for OptionsVisualPage.xaml
    /// </summary>
    public partial class OptionsVisualPage : Page, IOptionsPage
	{
		public string SearchContents { get; set; }
		/// <summary>
		/// Created with the page and filled in the constructor. It is bound to RsbContainer and
		/// receives its own SaveChanges call at the end of SaveSettings, so the controls inside
		/// that container save through it and not through HeliumGlobal.
		/// </summary>
		private readonly RsbTabsViewModel _tabViewModel = new RsbTabsViewModel();

        public OptionsVisualPage()
		{
			InitializeComponent();

			// All four buttons share one handler. The sender tells the handler which section to
			// show.
			GeneralButton.OnSelected = NavButtonSelected;
			PlayerButton.OnSelected = NavButtonSelected;
			NavigationButtonsButton.OnSelected = NavButtonSelected;
			AdvancedButton.OnSelected = NavButtonSelected;

            HideControlsOnHover.Content = TranslationHelper.GetString("HideControlsOnHoverEx", StringCasing.Normal);
            // The equalizer checkbox is always shown. The cast checkbox is shown only when the
            // UPnP cast feature toggle is on, but its value is still loaded and saved either way.
            CbPlayer_HideEqualizer.Visibility = Visibility.Visible;

            if (FeatureTogglerValues.UpnpCastEnabled)
            {
                CbPlayer_HideCastTo.Visibility = Visibility.Visible;
            }

            // The theme list has to exist before Populate runs, because Populate selects the saved
            // theme by searching these items.
            PopulateThemeComboBox();

            _tabViewModel.Populate();
            RsbContainer.DataContext = _tabViewModel;
        }

        /// <summary>
        /// Clears the selection on all four buttons first, then selects only the sender, so exactly
        /// one button stays highlighted. If the sender is not a NavLinkButtonUserControl, every
        /// button ends up unselected and the section visibility is left as it was.
        /// </summary>
        void NavButtonSelected(object sender, EventArgs args)
		{
			GeneralButton.IsSelected = false;
			PlayerButton.IsSelected = false;
			NavigationButtonsButton.IsSelected = false;
			AdvancedButton.IsSelected = false;

			if (sender is NavLinkButtonUserControl button)
			{
				button.IsSelected = true;
				
				// Each container is visible only when its own button is the sender. For example,
				// clicking PlayerButton shows PlayerContainer and collapses the other three.
				GeneralContainer.Visibility = (button == GeneralButton) ? Visibility.Visible : Visibility.Collapsed;
				PlayerContainer.Visibility = (button == PlayerButton) ? Visibility.Visible : Visibility.Collapsed;
				NavigationButtonsContainer.Visibility = (button == NavigationButtonsButton) ? Visibility.Visible : Visibility.Collapsed;
				AdvancedContainer.Visibility = (button == AdvancedButton) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Loads the current settings into the controls and changes nothing else, apart from the
		/// spectrogram quality case noted below. It relies on the theme list filled by the
		/// constructor. A stored value that has no matching control (an enum case the switches do
		/// not list, or an unmapped number) leaves that control as it was.
		/// </summary>
		public void Populate()
		{
			// general tab

			UseMonoSpaceFontsCb.IsChecked = HeliumGlobal.Instance.UseMonoSpaceFonts;
			CbSmallNavBar.IsChecked = HeliumGlobal.Instance.SmallNavigationBarIcons;
			CbHideFilters.IsChecked = HeliumGlobal.Instance.ShowAdvancedFilters;
			CbHideTooltips.IsChecked = HeliumGlobal.Instance.DisableThumbnails;

            // In the non-premium version the advanced-filters checkbox still shows its stored
            // value but is greyed out, so the user cannot change it.
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                CbHideFilters.IsEnabled = false;
            }

            CbDisableWindowOverlay.IsChecked = HeliumGlobal.Instance.DisableWindowOverlay;

            // player tab
            CbPlayer_HideSmartPlay.IsChecked = HeliumGlobal.Instance.PlayerUiHideSmartPlay;
            CbPlayer_HideVisualizations.IsChecked = HeliumGlobal.Instance.PlayerUiHideVisualizations;
            CbPlayer_HideAutoEnqueue.IsChecked = HeliumGlobal.Instance.PlayerUiHideAutoEnqueue;
            CbPlayer_HideCrossfade.IsChecked = HeliumGlobal.Instance.PlayerUiHideCrossfade;
            CbPlayer_HideRepeatPQ.IsChecked = HeliumGlobal.Instance.PlayerUiHideRepeatPlayQueue;
            CbPlayer_HideShufflePQ.IsChecked = HeliumGlobal.Instance.PlayerUiHideShufflePlayQueue;
            CbPlayer_HideEqualizer.IsChecked = HeliumGlobal.Instance.PlayerUiHideEqualizer;
            CbPlayer_HidePQ.IsChecked = HeliumGlobal.Instance.PlayerUiHideQueue;
            CbPlayer_HideCastTo.IsChecked = HeliumGlobal.Instance.PlayerUiHideCastTo;
            CbAutoHideWaveform.IsChecked = HeliumGlobal.Instance.AutoHideWaveform;

			// advanced tab

			ExpandAllAlbumsInAdMode.IsChecked = HeliumGlobal.Instance.ExpandAllAlbumsInAlbumDetailsMode;

			// Exactly one of the three size radio buttons is checked. A value outside these three
			// cases checks none of them, and SaveSettings then keeps the stored size.
			switch (HeliumGlobal.Instance.ThumbnailSize)
			{
				case ThumbnailSize.Large:
                    TsLarge.IsChecked = true;
					break;
				case ThumbnailSize.Medium:
                    TsMedium.IsChecked = true;
					break;
				case ThumbnailSize.Small:
                    TsSmall.IsChecked = true;
					break;
			}

			ScrollWindowTitleCb.IsChecked = HeliumGlobal.Instance.ScrollWindowTitle;

			// The enum value is used directly as the item index. The item order in each ratio
			// combo must therefore match the enum order, and SaveSettings casts the index back the
			// same way.
			ThumbnailRatioAlbums.SelectedIndex = (int)HeliumGlobal.Instance.ThumbnailRatioAlbums;
			ThumbnailRatioArtists.SelectedIndex = (int)HeliumGlobal.Instance.ThumbnailRatioArtists;
			ThumbnailRatioLabels.SelectedIndex = (int)HeliumGlobal.Instance.ThumbnailRatioLabels;

			// The checkbox means "show" while the setting means "hide", so the value is inverted
			// here and inverted again when saving.
			ShowLetterNavigation.IsChecked = !HeliumGlobal.Instance.HideLettersNavigation;
			CropThumbsCheckbox.IsChecked = HeliumGlobal.Instance.CropThumbnails;
			DoNotCropAndScalePicturesCb.IsChecked = HeliumGlobal.Instance.DoNotCropAndScalePictures;
			ToolbarDockCombo.SelectedIndex = (int)HeliumGlobal.Instance.ToolbarDock;
			HideControlsOnHover.IsChecked = HeliumGlobal.Instance.HideThumbnailOverlayControls;
			HideOverlaysOnThumbnails.IsChecked = HeliumGlobal.Instance.HideOverlaysOnThumbnails;

			HideSuggestedTracks.IsChecked = HeliumGlobal.Instance.HideSuggestedTracks;
			HideSuggestedAlbums.IsChecked = HeliumGlobal.Instance.HideSuggestedAlbums;

            // For non-premium users, TbPremium is shown and the thumbnail size and ratio controls
            // are disabled. Their loaded values are still saved unchanged.
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                TbPremium.Visibility = Visibility.Visible;
                
                TsLarge.IsEnabled = false;
                TsMedium.IsEnabled = false;
                TsSmall.IsEnabled = false;

                ThumbnailRatioAlbums.IsEnabled = false;
                ThumbnailRatioArtists.IsEnabled = false;
                ThumbnailRatioLabels.IsEnabled = false;
            }

			ShowPitchCheckbox.IsChecked = HeliumGlobal.Instance.ShowPitchControlInPlayer;

            // Select the currently-saved theme
            string currentTheme = HeliumGlobal.Instance.ColorThemeFileName;
            // The saved file name is compared with each item's Tag while ignoring case, and the
            // first match is selected. If nothing matches, whatever selection the combo already
            // had stays in place.
            foreach (RadComboBoxItem item in ThemeComboBox.Items)
            {
                if (item.Tag is string tag &&
                    string.Equals(tag, currentTheme, StringComparison.OrdinalIgnoreCase))
                {
                    ThemeComboBox.SelectedItem = item;
                    break;
                }
            }

            // notification tab

            ShowAlertsCheckbox.IsChecked = HeliumGlobal.Instance.ShowAlerts;
			ShowAlertsNotActiveCheckbox.IsChecked = HeliumGlobal.Instance.ShowAlertsOnlyWhenHeliumIsNotActive;
			DesktopAlertDisplayTimeUpDown.Value = HeliumGlobal.Instance.DesktopAlertTime;

			// waveform

			if (HeliumGlobal.Instance.SpectogramQuality == SpectogramQuality.None)
			{
				// A stored quality of None has no entry in SpecQuality, so it is replaced with
				// Medium before the index is chosen. This writes to the shared settings while
				// loading, before the user saves anything.
				HeliumGlobal.Instance.SpectogramQuality = SpectogramQuality.Medium;
			}

            // Quality maps to list position: Low 0, Medium 1, Good 2, Extreme 3. Any other value
            // keeps the current index, which is why None is turned into Medium above.
            SpecQuality.SelectedIndex = HeliumGlobal.Instance.SpectogramQuality switch
            {
                SpectogramQuality.Low => 0,
                SpectogramQuality.Medium => 1,
                SpectogramQuality.Good => 2,
                SpectogramQuality.Extreme => 3,
                _ => SpecQuality.SelectedIndex
            };

            HideWaveFormMarkersCheckbox.IsChecked = HeliumGlobal.Instance.HideMarkersInWaveForm;

			// app background

			switch (HeliumGlobal.Instance.BackgroundPictureMode)
			{
				case BackgroundPictureModes.None:
                    BeNone.IsChecked = true;
					break;
				case BackgroundPictureModes.FillTop:
                    BeFillTop.IsChecked = true;
					break;
				case BackgroundPictureModes.FillAboveCenter:
                    BeFillTopHigh.IsChecked = true;
					break;
				case BackgroundPictureModes.FillCenter:
                    BeFillCenter.IsChecked = true;
					break;
				case BackgroundPictureModes.FillBelowCenter:
                    BeFillTopLow.IsChecked = true;
					break;
				case BackgroundPictureModes.FillBottom:
                    BeFillTopBottom.IsChecked = true;
					break;
				case BackgroundPictureModes.Center:
                    BeCenter.IsChecked = true;
					break;
				case BackgroundPictureModes.TileByXy:
                    BeTileByXy.IsChecked = true;
					break;
				case BackgroundPictureModes.TileByX:
                    BeTileByX.IsChecked = true;
					break;
				case BackgroundPictureModes.TileHalf:
                    BeHalf.IsChecked = true;
					break;
			}

			// BackgroundOpacity is read through .Value, while SaveSettings assigns the slider
			// value to it directly.
			OpacitySlider.Value = HeliumGlobal.Instance.BackgroundOpacity.Value;
            BlurSlider.Value = HeliumGlobal.Instance.BackgroundBlur;

			// app background 2

			switch (HeliumGlobal.Instance.BackgroundPictureModeArtists)
			{
				case BackgroundPictureModes.None:
                    BeANone.IsChecked = true;
					break;
				case BackgroundPictureModes.FillTop:
                    BeAFillTop.IsChecked = true;
					break;
				case BackgroundPictureModes.FillAboveCenter:
                    BeAFillTopHigh.IsChecked = true;
					break;
				case BackgroundPictureModes.FillCenter:
                    BeAFillCenter.IsChecked = true;
					break;
				case BackgroundPictureModes.FillBelowCenter:
                    BeAFillTopLow.IsChecked = true;
					break;
				case BackgroundPictureModes.FillBottom:
                    BeAFillTopBottom.IsChecked = true;
					break;
				case BackgroundPictureModes.Center:
                    BeACenter.IsChecked = true;
					break;
				case BackgroundPictureModes.TileByXy:
                    BeATileByXy.IsChecked = true;
					break;
				case BackgroundPictureModes.TileByX:
                    BeATileByX.IsChecked = true;
					break;
				case BackgroundPictureModes.TileHalf:
                    BeAHalf.IsChecked = true;
					break;
			}

            // The stored font size offset maps to a combo index: -3 to 0, -2 to 1, 0 to 2, 2 to 3.
            // Any other offset, such as -1, leaves the combo's current index in place.
            cbFontSize.SelectedIndex = HeliumGlobal.Instance.FontSizeChange switch
            {
                -3 => 0,
                -2 => 1,
                0 => 2,
                2 => 3,
                _ => cbFontSize.SelectedIndex
            };

            OpacitySliderA.Value = HeliumGlobal.Instance.BackgroundOpacityArtists.Value;
            BlurSliderA.Value = HeliumGlobal.Instance.BackgroundBlurArtists;

			// icon switches

			TbPlayerLine1.Text = HeliumGlobal.Instance.PlayerLine1;
			TbPlayerLine2.Text = HeliumGlobal.Instance.PlayerLine2;
			TbPlayerLine3.Text = HeliumGlobal.Instance.PlayerLine3;

            ShowTopImageOnDetailPages.IsChecked = HeliumGlobal.Instance.ShowTopImageOnDetailPages;
            ShowDropZone.IsChecked = HeliumGlobal.Instance.ShowDropToPlaylist;
	        ShowQuickMoods.IsChecked = HeliumGlobal.Instance.ShowMoodsButton;

            // DisabledNavButtons holds numeric IDs of hidden navigation entries, and a checkbox is
            // checked when its ID is absent. Each checkbox is tied to a fixed ID here and in
            // SaveSettings, and the two must match.
            NavbarMusicExplorer.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(0);
            NavbarAlbums.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(1);
            NavbarArtists.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(2);
            NavbarLabels.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(3);
            NavbarMyComputer.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(11);
            NavbarTracks.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(5);
            NavbarPlaylists.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(6);
            NavbarGenres.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(9);
            NavbarYears.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(10);
            NavbarStatistics.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(7);
            NavbarActiveTrack.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(12);
            NavbarSearch.IsChecked = !HeliumGlobal.Instance.DisabledNavButtons.Contains(8);

            // Scrolling tab
            DeferredScrollingCb.IsChecked = HeliumGlobal.Instance.DeferredScrolling;

            DisableImageCorners.IsChecked = HeliumGlobal.Instance.DisableCornerRadius;

            // Stored steps map as 40 to 0 and 128 to 2. Every other value, 64 included, shows
            // index 1. SaveSettings turns index 1 back into 64, so a stored step such as 100
            // becomes 64 on the next save.
            AlbumScrollStepComboBox.SelectedIndex = HeliumGlobal.Instance.AlbumScrollStep switch
            {
                40 => 0,
                128 => 2,
                _ => 1
            };

            // album detail view
            ColoredMeIcons.IsChecked = HeliumGlobal.Instance.UseColoredIcons;
            CbInsightBackground.IsChecked = HeliumGlobal.Instance.InsightBackground;
            DisplayChord.IsChecked = HeliumGlobal.Instance.DisplayInitialKeyAsChord;
		}

		/// <summary>
		/// Writes every control value back to HeliumGlobal.Instance and then saves the tab view
		/// model. Most checkboxes use "?? false", so an indeterminate checkbox is saved as false.
		/// Radio groups and combos whose state has no mapping keep the stored value instead of
		/// overwriting it.
		/// </summary>
		public void SaveSettings()
		{
			HeliumGlobal.Instance.ExpandAllAlbumsInAlbumDetailsMode = ExpandAllAlbumsInAdMode.IsChecked ?? false;
			HeliumGlobal.Instance.UseMonoSpaceFonts = UseMonoSpaceFontsCb.IsChecked ?? false;
			HeliumGlobal.Instance.DisableThumbnails = CbHideTooltips.IsChecked ?? false;
			HeliumGlobal.Instance.SmallNavigationBarIcons = CbSmallNavBar.IsChecked ?? false;
			HeliumGlobal.Instance.ShowAdvancedFilters = CbHideFilters.IsChecked ?? false;
			HeliumGlobal.Instance.DisableWindowOverlay = CbDisableWindowOverlay.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideSmartPlay = CbPlayer_HideSmartPlay.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideVisualizations = CbPlayer_HideVisualizations.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideAutoEnqueue = CbPlayer_HideAutoEnqueue.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideCrossfade = CbPlayer_HideCrossfade.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideRepeatPlayQueue = CbPlayer_HideRepeatPQ.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideShufflePlayQueue = CbPlayer_HideShufflePQ.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideEqualizer = CbPlayer_HideEqualizer.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideQueue = CbPlayer_HidePQ.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerUiHideCastTo = CbPlayer_HideCastTo.IsChecked ?? false;
			HeliumGlobal.Instance.AutoHideWaveform = CbAutoHideWaveform.IsChecked ?? false;
            HeliumGlobal.Instance.ShowPitchControlInPlayer = ShowPitchCheckbox.IsChecked ?? false;
            HeliumGlobal.Instance.PlayerLine1 = TbPlayerLine1.Text;
			HeliumGlobal.Instance.PlayerLine2 = TbPlayerLine2.Text;
			HeliumGlobal.Instance.PlayerLine3 = TbPlayerLine3.Text;
            // The reverse of the index-to-enum cast in Populate. It only round-trips if the combo
            // items stay in enum order.
            HeliumGlobal.Instance.ThumbnailRatioAlbums = (ThumbnailRatios)ThumbnailRatioAlbums.SelectedIndex;
			HeliumGlobal.Instance.ThumbnailRatioArtists = (ThumbnailRatios)ThumbnailRatioArtists.SelectedIndex;
			HeliumGlobal.Instance.ThumbnailRatioLabels = (ThumbnailRatios)ThumbnailRatioLabels.SelectedIndex;
            // Only an explicitly unchecked box hides the letters. A null state counts as showing
            // them.
            HeliumGlobal.Instance.HideLettersNavigation = ShowLetterNavigation.IsChecked == false;
			HeliumGlobal.Instance.HideSuggestedTracks = HideSuggestedTracks.IsChecked ?? false;
			HeliumGlobal.Instance.HideSuggestedAlbums = HideSuggestedAlbums.IsChecked ?? false;
			HeliumGlobal.Instance.ScrollWindowTitle = ScrollWindowTitleCb.IsChecked ?? false;
			HeliumGlobal.Instance.CropThumbnails = CropThumbsCheckbox.IsChecked ?? false;
			HeliumGlobal.Instance.DoNotCropAndScalePictures = DoNotCropAndScalePicturesCb.IsChecked ?? false;
			HeliumGlobal.Instance.ToolbarDock = (ToolbarDock)ToolbarDockCombo.SelectedIndex;
			// HideThumbnailOverlayControls and UseOptimizedAlbumTemplate both take their value
			// from the HideControlsOnHover checkbox.
			HeliumGlobal.Instance.HideThumbnailOverlayControls = HideControlsOnHover.IsChecked.Value;
			HeliumGlobal.Instance.UseOptimizedAlbumTemplate = HideControlsOnHover.IsChecked ?? false;
			HeliumGlobal.Instance.HideOverlaysOnThumbnails = HideOverlaysOnThumbnails.IsChecked.Value;

			// The first checked radio button wins. If none is checked, the stored thumbnail size
			// is left unchanged.
			if (TsLarge.IsChecked == true)
			{
				HeliumGlobal.Instance.ThumbnailSize = ThumbnailSize.Large;
			}
			else if (TsMedium.IsChecked == true)
			{
				HeliumGlobal.Instance.ThumbnailSize = ThumbnailSize.Medium;
			}
			else if (TsSmall.IsChecked == true)
			{
				HeliumGlobal.Instance.ThumbnailSize = ThumbnailSize.Small;
			}

            // The reverse of the quality-to-index switch in Populate. An index outside 0 to 3,
            // such as -1 with nothing selected, leaves the stored quality alone.
            if (SpecQuality.SelectedIndex == 0)
			{
				HeliumGlobal.Instance.SpectogramQuality = SpectogramQuality.Low;
			}
			else if (SpecQuality.SelectedIndex == 1)
			{
				HeliumGlobal.Instance.SpectogramQuality = SpectogramQuality.Medium;
			}
			else if (SpecQuality.SelectedIndex == 2)
			{
				HeliumGlobal.Instance.SpectogramQuality = SpectogramQuality.Good;
			}
			else if (SpecQuality.SelectedIndex == 3)
			{
				HeliumGlobal.Instance.SpectogramQuality = SpectogramQuality.Extreme;
			}

			HeliumGlobal.Instance.HideMarkersInWaveForm = HideWaveFormMarkersCheckbox.IsChecked.Value;

            // General tab
            HeliumGlobal.Instance.ShowAlerts = ShowAlertsCheckbox.IsChecked ?? false;
			HeliumGlobal.Instance.ShowAlertsOnlyWhenHeliumIsNotActive = ShowAlertsNotActiveCheckbox.IsChecked ?? false;
			// If the up-down control is empty, the current alert time is written back unchanged.
			// Otherwise the value is cast to int, which drops any fraction (4.7 becomes 4).
			HeliumGlobal.Instance.DesktopAlertTime = (int)(DesktopAlertDisplayTimeUpDown.Value ?? HeliumGlobal.Instance.DesktopAlertTime);

            // The theme is saved only when the selected item carries a string Tag. With no
            // selection, the stored theme file name stays as it was.
            if (ThemeComboBox.SelectedItem is RadComboBoxItem selectedItem)
            {
                var selectedFileName = selectedItem.Tag as string;
                if (selectedFileName != null)
                {
                    HeliumGlobal.Instance.ColorThemeFileName = selectedFileName;
                }
            }

            // Picks the first checked radio button in the same order as the Populate switch. If
            // none is checked, the stored mode is kept.
            if (BeNone.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.None;
			}
			else if (BeFillTop.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.FillTop;
			}
			else if (BeFillTopHigh.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.FillAboveCenter;
			}
			else if (BeFillCenter.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.FillCenter;
			}
			else if (BeFillTopLow.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.FillBelowCenter;
			}
			else if (BeFillTopBottom.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.FillBottom;
			}
			else if (BeCenter.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.Center;
			}
			else if (BeTileByXy.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.TileByXy;
			}
			else if (BeTileByX.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.TileByX;
			}
			else if (BeHalf.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureMode = BackgroundPictureModes.TileHalf;
			}

			HeliumGlobal.Instance.BackgroundOpacity = OpacitySlider.Value;
            HeliumGlobal.Instance.BackgroundBlur = BlurSlider.Value;

			// Same first-checked rule for the artist background, using the BeA-prefixed radio
			// buttons.
			if (BeANone.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.None;
			}
			else if (BeAFillTop.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.FillTop;
			}
			else if (BeAFillTopHigh.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.FillAboveCenter;
			}
			else if (BeAFillCenter.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.FillCenter;
			}
			else if (BeAFillTopLow.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.FillBelowCenter;
			}
			else if (BeAFillTopBottom.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.FillBottom;
			}
			else if (BeACenter.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.Center;
			}
			else if (BeATileByXy.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.TileByXy;
			}
			else if (BeATileByX.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.TileByX;
			}
			else if (BeAHalf.IsChecked == true)
			{
				HeliumGlobal.Instance.BackgroundPictureModeArtists = BackgroundPictureModes.TileHalf;
			}

			HeliumGlobal.Instance.BackgroundOpacityArtists = OpacitySliderA.Value;
            HeliumGlobal.Instance.BackgroundBlurArtists = BlurSliderA.Value;

            // The reverse of the font-size mapping in Populate: index 0 to -3, 1 to -2, 2 to 0, 3
            // to 2. Any other index keeps the stored offset.
            HeliumGlobal.Instance.FontSizeChange = cbFontSize.SelectedIndex switch
            {
                0 => -3,
                1 => -2,
                2 => 0,
                3 => 2,
                _ => HeliumGlobal.Instance.FontSizeChange
            };

            // advanced

            HeliumGlobal.Instance.ShowTopImageOnDetailPages = ShowTopImageOnDetailPages.IsChecked ?? false;
			HeliumGlobal.Instance.ShowMoodsButton = ShowQuickMoods.IsChecked ?? false;
			HeliumGlobal.Instance.ShowDropToPlaylist = ShowDropZone.IsChecked ?? false;

			// Builds a new list of the IDs whose checkboxes are explicitly unchecked. The IDs are
			// added in checkbox order, not numeric order, and the new list replaces the stored one
			// completely. Unchecking Albums and Search, for example, gives [1, 8].
			var disabled = new List<int>();
			if (NavbarMusicExplorer.IsChecked == false)
			{
				disabled.Add(0);
			}
			if (NavbarAlbums.IsChecked == false)
			{
				disabled.Add(1);
			}
			if (NavbarArtists.IsChecked == false)
			{
				disabled.Add(2);
			}
			if (NavbarLabels.IsChecked == false)
			{
				disabled.Add(3);
			}
			if (NavbarMyComputer.IsChecked == false)
			{
				disabled.Add(11);
			}
			if (NavbarTracks.IsChecked == false)
			{
				disabled.Add(5);
			}
			if (NavbarPlaylists.IsChecked == false)
			{
				disabled.Add(6);
			}
			if (NavbarGenres.IsChecked == false)
			{
				disabled.Add(9);
			}
			if (NavbarYears.IsChecked == false)
			{
				disabled.Add(10);
			}
			if (NavbarStatistics.IsChecked == false)
			{
				disabled.Add(7);
			}
			if (NavbarActiveTrack.IsChecked == false)
			{
				disabled.Add(12);
			}
			if (NavbarSearch.IsChecked == false)
			{
				disabled.Add(8);
			}

			HeliumGlobal.Instance.DisabledNavButtons = disabled;
		    HeliumGlobal.Instance.DeferredScrolling = DeferredScrollingCb.IsChecked ?? false;
		    HeliumGlobal.Instance.DisableCornerRadius = DisableImageCorners.IsChecked ?? false;

			// Index 0 saves 40 and index 2 saves 128. Every other index, including -1 with nothing
			// selected, saves 64.
			HeliumGlobal.Instance.AlbumScrollStep = AlbumScrollStepComboBox.SelectedIndex switch
            {
                0 => 40,
                2 => 128,
                _ => 64
            };

			HeliumGlobal.Instance.UseColoredIcons = ColoredMeIcons.IsChecked ?? false;
            HeliumGlobal.Instance.InsightBackground = CbInsightBackground.IsChecked ?? false;
            HeliumGlobal.Instance.DisplayInitialKeyAsChord = DisplayChord.IsChecked ?? false;

            // Runs last, after all HeliumGlobal values are assigned, so the tab view model saves
            // its own state separately from the controls above.
            _tabViewModel.SaveChanges();
        }

        /// <summary>
        /// Loads the selected theme by its file name and opens a preview window for it. The window
        /// does not apply or save the theme. It returns without doing anything if nothing is
        /// selected or the item's Tag is not a string.
        /// </summary>
        private void PreviewTheme_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(ThemeComboBox.SelectedItem is RadComboBoxItem selectedItem))
                return;

            if (selectedItem.Tag is not string fileName)
                return;

            var themeDef = HeliumThemeManager.LoadTheme(fileName);
            // Uses the text of the last TextBlock in the item's StackPanel, which is the title
            // added by PopulateThemeComboBox. Otherwise it uses the content's ToString, and
            // finally falls back to the file name.
            var displayName = (selectedItem.Content is StackPanel panel && panel.Children.Count > 0 && panel.Children[panel.Children.Count - 1] is TextBlock titleBlock ? titleBlock.Text : selectedItem.Content?.ToString()) ?? fileName;

            // Making the options window the owner keeps the preview tied to it. Show opens the
            // preview without blocking, so the options page stays usable.
            var previewWindow = new ThemePreviewWindow(themeDef, displayName)
            {
                Owner = Window.GetWindow(this)
            };

            previewWindow.Show();
        }

        /// <summary>
        /// Rebuilds the theme list and restores the previous selection by file name.
        /// </summary>
        private void RefreshThemes_OnClick(object sender, RoutedEventArgs e)
        {
            // The file name has to be captured before repopulating, because clearing the items
            // removes the selection.
            var selectedFileName = (ThemeComboBox.SelectedItem as RadComboBoxItem)?.Tag as string;
            PopulateThemeComboBox();
            if (selectedFileName != null)
            {
                foreach (RadComboBoxItem item in ThemeComboBox.Items)
                {
                    // Unlike Populate, this comparison is case-sensitive. If the theme file is
                    // gone after the refresh, nothing ends up selected.
                    if ((item.Tag as string) == selectedFileName)
                    {
                        ThemeComboBox.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the combo and adds one item per theme from HeliumThemeManager. Each item shows a
        /// primary and a secondary accent swatch followed by the title, and stores the file name in
        /// Tag. PreviewTheme expects the title to be the last child and the other methods look
        /// items up by that Tag, so both must be kept if the layout changes.
        /// </summary>
        private void PopulateThemeComboBox()
        {
            ThemeComboBox.Items.Clear();
            var themes = HeliumThemeManager.GetAllThemes();
            foreach (var theme in themes)
            {
                var themeDef = theme.ToDefinition();
                var content = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };

                // A 2-unit gap separates the two swatches, and a 6-unit gap separates the second
                // swatch from the title.
                content.Children.Add(CreateThemeSwatch(themeDef.PrimaryAccent, new Thickness(0, 0, 2, 0)));
                content.Children.Add(CreateThemeSwatch(themeDef.SecondaryAccent, new Thickness(0, 0, 6, 0)));
                content.Children.Add(new TextBlock
                {
                    Text = theme.Title,
                    VerticalAlignment = VerticalAlignment.Center
                });

                ThemeComboBox.Items.Add(new RadComboBoxItem
                {
                    Content = content,
                    Tag = theme.FileName,
                    IsEnabled = true
                });
            }
        }

        /// <summary>
        /// Returns a 10 by 10 square with 2-unit rounded corners filled with the given color. It is
        /// used for the accent previews in the theme list.
        /// </summary>
        private static Border CreateThemeSwatch(Color color, Thickness margin)
        {
            return new Border
            {
                Width = 10,
                Height = 10,
                CornerRadius = new CornerRadius(2),
                Margin = margin,
                Background = new SolidColorBrush(color),
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
