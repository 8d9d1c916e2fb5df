/*
 * Provides a settings dialog that creates each options page once, fills it from the current
 * settings, and shows one page at a time in a frame chosen through a list box. On save it first
 * records the relevant values in HeliumGlobal.Instance, then asks every page to write its values
 * and persists them. It then compares the old and new values to decide what follows: refreshing
 * shortcuts and columns, reinitializing audio output in place, clearing image caches,
 * recalculating custom track fields, regenerating brushes, or restarting the application. Window
 * placement is restored on load and saved on close.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.App.Views.Options;
using Helium.Models;
using Telerik.Windows.Controls;
using Helium.App.Features.Options.Contents;
using Helium.App.Features.Options.LastFm;
using Helium.App.Features.Options.Player;
using Helium.App.Features.Options.ReleaseOrdering;
using Helium.App.Features.Options.Shortcuts;
using Helium.App.Features.Options.Visual;
using Helium.App.Features.Options.WebService;

namespace Helium.App.Dialogs {
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : ImBaseWindow {
        /// <summary>
        /// Each page is created once with the window, and navigation reuses these instances, so
        /// edits survive switching between pages. SaveSettings calls every page, including pages
        /// the user never opened.
        /// </summary>
        private readonly OptionsMultipleArtists _optionsMultipleArtistsPage = new OptionsMultipleArtists();
        private readonly OptionsNewMusicExplorerPage _optionsMusicExplorerPage = new OptionsNewMusicExplorerPage();
        private readonly OptionsAlbumSortOrderPage _optionsAlbumSortOrderPage = new OptionsAlbumSortOrderPage();
        private readonly OptionsAlbumPicturesPage _optionsAlbumPicturesPage = new OptionsAlbumPicturesPage();
        private readonly OptionsGeneralPage _optionsGeneralPage = new OptionsGeneralPage();
        private readonly OptionsLastFmPage _optionsLastFmPage = new OptionsLastFmPage();
        private readonly OptionsCapitalizerPage _optionsCapitalizerPage = new OptionsCapitalizerPage();
        private readonly OptionsCustomCapitalizationPage _optionsCustomCapitalizationPage = new OptionsCustomCapitalizationPage();
        private readonly OptionsWordReplacerPage _optionsWordReplacerPage = new OptionsWordReplacerPage();
        private readonly OptionsCustomFieldsAndReleaseTypeNames _optionsCustomFieldsAndReleaseTypeNames = new OptionsCustomFieldsAndReleaseTypeNames();
        private readonly OptionsWebservicePage _optionsWebservicePage = new OptionsWebservicePage();
        private readonly OptionsPlayerPage _optionsPlayerPage = new OptionsPlayerPage();
        private readonly OptionsVisualPage _optionsVisualPage = new OptionsVisualPage();
        private readonly OptionsPluginsPage _optionsPluginsPage = new OptionsPluginsPage();
        private readonly OptionsViewsPage _optionsViewsPage = new OptionsViewsPage();
        private readonly OptionsKeyboardMappingsPage _optionsKeyboardMappingsPage = new OptionsKeyboardMappingsPage();
        private readonly OptionsContentEditPage _optionsContentEditPage = new OptionsContentEditPage();
        private readonly OptionsToolbarPage _optionsToolbarPage = new OptionsToolbarPage();
        private readonly OptionsExternalAppsPage _optionsExternalAppsPage = new OptionsExternalAppsPage();
        /// <summary>
        /// The shared view model is the window's DataContext and is also handed to the general and
        /// Last.fm pages.
        /// </summary>
        private readonly SettingsVm _vm = new SettingsVm();
        
        /// <summary>
        /// selectedPage is a position in RadListBox's items, not the numeric Tag the selection
        /// handler switches on; the default 0 selects the first item.
        /// </summary>
        public SettingsWindow(int selectedPage = 0) {
            this.InitializeComponent();

            // The frame's own back and forward navigation UI is hidden because the list box
            // decides which page is shown.
            this.MainContainerFrame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            this.Owner = System.Windows.Application.Current.MainWindow;

            // Sets the Telerik palette's font size to the application's default before the pages
            // are displayed.
            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            this.DataContext = _vm;

            // Only these two pages receive the shared view model, and they receive it before
            // Populate; the remaining pages are populated without it.
            this._optionsGeneralPage.SettingsVm = this._vm;
            this._optionsGeneralPage.Populate();

            this._optionsLastFmPage.SettingsVm = this._vm;
            this._optionsLastFmPage.Populate();

            this._optionsCapitalizerPage.Populate();
            this._optionsCustomCapitalizationPage.Populate();
            this._optionsWordReplacerPage.Populate();
            this._optionsAlbumPicturesPage.Populate();
            this._optionsAlbumSortOrderPage.Populate();
            this._optionsCustomFieldsAndReleaseTypeNames.Populate();
            this._optionsMusicExplorerPage.Populate();
            this._optionsMultipleArtistsPage.Populate();
            this._optionsWebservicePage.Populate();
            this._optionsVisualPage.Populate();
            this._optionsPlayerPage.Populate();
            this._optionsPluginsPage.Populate();
            this._optionsViewsPage.Populate();
            this._optionsKeyboardMappingsPage.Populate();
            this._optionsContentEditPage.Populate();
            this._optionsToolbarPage.Populate();
            this._optionsExternalAppsPage.Populate();

            // Selection is set only after every page has been populated, so whichever page it
            // brings up already holds its values.
            this.RadListBox.SelectedIndex = selectedPage;
        }

        /// <summary>
        /// Stops playback and then frees the audio library, logging between the steps so that the
        /// last logged step shows where a hang occurred. It is called only just before the
        /// application restarts itself.
        /// </summary>
        private void StopBass() {
            ServiceLocator.Instance.Log.Debug("StopBass(1)");
            BassPlayer.Instance.Stop();
            ServiceLocator.Instance.Log.Debug("StopBass(2)");
            BassPlayer.Instance.FreeBass();
            ServiceLocator.Instance.Log.Debug("StopBass(3)");
        }
        
        private void SaveSettings() {
            
            // These values are captured before any page saves, so they can be compared with what
            // HeliumGlobal.Instance holds once the pages have written to it.
            var orgCustomReleaseType1 = HeliumGlobal.Instance.CustomReleaseType1;
            var orgCustomReleaseType2 = HeliumGlobal.Instance.CustomReleaseType2;
            var orgCustomReleaseType3 = HeliumGlobal.Instance.CustomReleaseType3;
            var orgCustomReleaseType4 = HeliumGlobal.Instance.CustomReleaseType4;
            var orgCustomReleaseType5 = HeliumGlobal.Instance.CustomReleaseType5;

            // Indexes 0 to 4 require at least five custom columns; with fewer, this throws before
            // the try block, and the exception reaches the click handler's empty catch, so nothing
            // is saved.
            var customColumn1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
            var customColumn2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
            var customColumn3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
            var customColumn4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
            var customColumn5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;

            var orgPlaybackDevice = HeliumGlobal.Instance.WasapiPlaybackDevice;
            var orgDirectSoundDevice = HeliumGlobal.Instance.DirectSoundDevice;
            var orgWebservicePort = HeliumGlobal.Instance.WebservicePort;
            var orgUseLightTheme = HeliumGlobal.Instance.UseLightTheme;
            var orgLangFile = HeliumGlobal.Instance.ActiveLanguageFile;

            var orgWasapiExclusiveMode = HeliumGlobal.Instance.WasapiExclusiveMode;
            var orgWasapiBufferLength = HeliumGlobal.Instance.WasapiBufferLength;
            var orgUseWasapi = HeliumGlobal.Instance.UseWASAPI;

            var orgFontSizeChange = HeliumGlobal.Instance.FontSizeChange;
            var orgThumbnailSize = HeliumGlobal.Instance.ThumbnailSize;
            var orgCropThumbnails = HeliumGlobal.Instance.CropThumbnails;
            var orgThumbnailRatioAlbums = HeliumGlobal.Instance.ThumbnailRatioAlbums;
            var orgThumbnailRatioArtists = HeliumGlobal.Instance.ThumbnailRatioArtists;
            var orgThumbnailRatioLabels = HeliumGlobal.Instance.ThumbnailRatioLabels;

            // If a page throws, the pages after it are not saved, and neither
            // HeliumGlobal.SaveSettings nor the replacer data save runs. Only the message is
            // logged, and the method continues, so later comparisons see whatever was written
            // before the failure.
            try {
                this._optionsWebservicePage.SaveSettings();
                this._optionsMultipleArtistsPage.SaveSettings();
                this._optionsMusicExplorerPage.SaveSettings();
                this._optionsCustomFieldsAndReleaseTypeNames.SaveSettings();
                this._optionsAlbumSortOrderPage.SaveSettings();
                this._optionsAlbumPicturesPage.SaveSettings();
                this._optionsWordReplacerPage.SaveSettings();
                this._optionsCustomCapitalizationPage.SaveSettings();
                this._optionsCapitalizerPage.SaveSettings();
                this._optionsGeneralPage.SaveSettings();
                this._optionsLastFmPage.SaveSettings();
                this._optionsPlayerPage.SaveSettings();
                this._optionsVisualPage.SaveSettings();
                this._optionsPluginsPage.SaveSettings();
                this._optionsViewsPage.SaveSettings();
                this._optionsKeyboardMappingsPage.SaveSettings();
                this._optionsContentEditPage.SaveSettings();
                this._optionsToolbarPage.SaveSettings();
                this._optionsExternalAppsPage.SaveSettings();

                // Persisting runs after all pages have written their values, so one save covers
                // every page.
                HeliumGlobal.SaveSettings();
                ServiceLocator.Instance.WordReplacerCapitalizerSettings.SaveData();

                // The music explorer change event is broadcast only when that page reports edits
                // and every earlier save step succeeded.
                if (this._optionsMusicExplorerPage.IsDirty) {
                    EventBroadcaster.Instance.BroadcastEvent(EventTypes.MusicExplorerNodesChanged);
                }
            } catch (Exception ex) {
                ServiceLocator.Instance.Log.Error("Error saving settings: " + ex.Message);
            }

            // Shortcuts and column texts are refreshed even when saving failed above.
            KeyMapperVm.Instance.UpdateShortcuts();

            TracklistColumnsVm.Instance.UpdateTexts();

            var restartNeeded = false;
            var messageCaption = string.Empty;
            // The language comparison uses the general page's SelectedLanguage, not HeliumGlobal's
            // ActiveLanguageFile after saving.
            var langFile = this._optionsGeneralPage.SelectedLanguage;
            // Any change to the output device, the WASAPI mode, the buffer length or the choice of
            // WASAPI marks the audio engine as changed.
            var bassChanged = orgDirectSoundDevice != HeliumGlobal.Instance.DirectSoundDevice ||
                              orgPlaybackDevice != HeliumGlobal.Instance.WasapiPlaybackDevice ||
                              orgWasapiExclusiveMode != HeliumGlobal.Instance.WasapiExclusiveMode ||
                              orgUseWasapi != HeliumGlobal.Instance.UseWASAPI ||
                              orgWasapiBufferLength != HeliumGlobal.Instance.WasapiBufferLength;

            // This chain picks at most one caption, in the order language, thumbnail size, port,
            // theme. Only a language change deletes the music explorer state file, and a failed
            // delete is ignored.
            if (orgLangFile != langFile) {
                try {
                    File.Delete(TalrofenHelpers.NewMusicExplorerStateFile);
                } catch {
                    
                }
                messageCaption = "LangChanged";
                restartNeeded = true;
            } else if (orgThumbnailSize != HeliumGlobal.Instance.ThumbnailSize) {
                messageCaption = "ThumbnailSizeChanged";
                restartNeeded = true;
            } else if (orgWebservicePort != HeliumGlobal.Instance.WebservicePort) {
                messageCaption = "PortChanged";
                restartNeeded = true;
            } else if (orgUseLightTheme != HeliumGlobal.Instance.UseLightTheme) {
                messageCaption = "ThemeChanged";
                restartNeeded = true;
            }

            // Later checks can overwrite messageCaption, so only the last assigned reason is
            // shown. For example, if both the language and the font size changed, the restart
            // still happens but the message is "FontSizeChanged". A font size change also skips
            // the in-place audio reinitialization below, leaving the new audio settings to take
            // effect after the restart.
            if (orgFontSizeChange != HeliumGlobal.Instance.FontSizeChange) {
                messageCaption = "FontSizeChanged";
                restartNeeded = true;
            } else if (bassChanged) {
                // Turning WASAPI off requires a restart. Turning it on, or changing any other
                // audio setting, is applied in place through ReinitBass.
                if (orgUseWasapi != HeliumGlobal.Instance.UseWASAPI && !HeliumGlobal.Instance.UseWASAPI) {
                    messageCaption = "PlaybackTypeChanged";
                    restartNeeded = true;
                } else {
                    // When the playback type changed, the flag is briefly set back to its old
                    // value while ReinitBass runs with the new value, then restored. For example,
                    // if it was false and is now true, the flag becomes false, ReinitBass(true)
                    // runs, and the flag is set to true again. Without a type change, the flag is
                    // simply rewritten with its current value.
                    var playbackTypeChanged = orgUseWasapi != HeliumGlobal.Instance.UseWASAPI;
                    var useWASAPI = HeliumGlobal.Instance.UseWASAPI;
                    if (playbackTypeChanged) {
                        HeliumGlobal.Instance.UseWASAPI = !useWASAPI;
                    }

                    BassPlayer.Instance.ReinitBass(useWASAPI);
                    HeliumGlobal.Instance.UseWASAPI = useWASAPI;
                }
            }

            // A cropping change clears the whole image cache, whereas ratio changes below clear
            // only the affected picture type.
            if (orgCropThumbnails != HeliumGlobal.Instance.CropThumbnails) {
                messageCaption = "CroppingChanged";
                restartNeeded = true;
                GeneralAppHelpers.ClearImageCache();
            }

            var newCustomColumn1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
            var newCustomColumn2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
            var newCustomColumn3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
            var newCustomColumn4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
            var newCustomColumn5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;

            // Any change to a custom column's template makes the track view business recalculate
            // the user track fields, using the TagToFilename service.
            if (newCustomColumn1 != customColumn1 || newCustomColumn2 != customColumn2 || newCustomColumn3 != customColumn3 || newCustomColumn4 != customColumn4 || newCustomColumn5 != customColumn5 ) {
                ServiceLocator.Instance.TrackViewBusiness.CalculateAllUserTrackFields(ServiceLocator.Instance.TagToFilename);
            }

            // newThumbnailRatio combines the three ratio checks so that one restart message covers
            // them, while each changed type clears only its own cache.
            var newThumbnailRatio = orgThumbnailRatioAlbums != HeliumGlobal.Instance.ThumbnailRatioAlbums ||
                                    orgThumbnailRatioArtists != HeliumGlobal.Instance.ThumbnailRatioArtists ||
                                    orgThumbnailRatioLabels != HeliumGlobal.Instance.ThumbnailRatioLabels;

            if (orgThumbnailRatioAlbums != HeliumGlobal.Instance.ThumbnailRatioAlbums) {
                GeneralAppHelpers.ClearImageCacheByType(DeletePictureTypes.Albums);
            }

            if (orgThumbnailRatioArtists != HeliumGlobal.Instance.ThumbnailRatioArtists) {
                GeneralAppHelpers.ClearImageCacheByType(DeletePictureTypes.Artists);
            }

            if (orgThumbnailRatioLabels != HeliumGlobal.Instance.ThumbnailRatioLabels) {
                GeneralAppHelpers.ClearImageCacheByType(DeletePictureTypes.Labels);
            }

            if (newThumbnailRatio) {
                messageCaption = "ThumbnailRatioChanged";
                restartNeeded = true;
            }

            // A restart shows the last chosen message, releases audio, starts a new process from
            // the application's assembly location, and shuts this instance down.
            if (restartNeeded) {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString(messageCaption, StringCasing.Normal), "");
                this.StopBass();
                System.Diagnostics.Process.Start(System.Windows.Application.ResourceAssembly.Location);
                System.Windows.Application.Current.Shutdown();
            } else {
                // Brushes are regenerated for changed release type names only when no restart
                // follows.
                if (orgCustomReleaseType1 != HeliumGlobal.Instance.CustomReleaseType1 ||
                    orgCustomReleaseType2 != HeliumGlobal.Instance.CustomReleaseType2 ||
                    orgCustomReleaseType3 != HeliumGlobal.Instance.CustomReleaseType3 ||
                    orgCustomReleaseType4 != HeliumGlobal.Instance.CustomReleaseType4 ||
                    orgCustomReleaseType5 != HeliumGlobal.Instance.CustomReleaseType5) {

                    StyleHelper.GenerateBrushes();
                }
            }
        }

        /// <summary>
        /// DialogResult is set before saving, so the caller sees true even if SaveSettings throws.
        /// The exception is discarded and the window closes either way.
        /// </summary>
        private void SaveSettings_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
            try {
                this.SaveSettings();
            } catch {
                
            }
            this.Close();
        }

        /// <summary>
        /// The page is chosen by the selected item's Tag, parsed as an integer, so list order and
        /// page mapping are independent. A Tag that is not a numeric string throws FormatException,
        /// a number outside 0 to 18 leaves the current page shown, and a SelectedIndex of -1 makes
        /// the Items lookup throw.
        /// </summary>
        private void ItemsControlSelector_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            var selectedIndex = this.RadListBox.SelectedIndex;
            switch (int.Parse((string) ((RadListBoxItem) this.RadListBox.Items[selectedIndex]).Tag)) {
                case 0:
                    MainContainerFrame.NavigationService.Navigate(this._optionsGeneralPage);
                break;

                case 1:
                    MainContainerFrame.NavigationService.Navigate(this._optionsLastFmPage);
                break;

                case 2:
                    MainContainerFrame.NavigationService.Navigate(this._optionsCapitalizerPage);
                break;

                case 3:
                    MainContainerFrame.NavigationService.Navigate(this._optionsCustomCapitalizationPage);
                break;

                case 4:
                    MainContainerFrame.NavigationService.Navigate(this._optionsWordReplacerPage);
                break;

                case 5:
                    MainContainerFrame.NavigationService.Navigate(this._optionsAlbumPicturesPage);
                break;

                case 6:
                    MainContainerFrame.NavigationService.Navigate(this._optionsAlbumSortOrderPage);
                break;

                case 7:
                    MainContainerFrame.NavigationService.Navigate(this._optionsCustomFieldsAndReleaseTypeNames);
                break;

                case 8:
                    MainContainerFrame.NavigationService.Navigate(this._optionsMusicExplorerPage);
                break;

                case 9:
                    MainContainerFrame.NavigationService.Navigate(this._optionsMultipleArtistsPage);
                break;

                case 10:
                    MainContainerFrame.NavigationService.Navigate(this._optionsWebservicePage);
                break;

                case 11:
                    MainContainerFrame.NavigationService.Navigate(this._optionsPlayerPage);
                break;

                case 12:
                    MainContainerFrame.NavigationService.Navigate(this._optionsVisualPage);
                break;

                case 13:
                    MainContainerFrame.NavigationService.Navigate(this._optionsPluginsPage);
                break;

                case 14:
                    MainContainerFrame.NavigationService.Navigate(this._optionsViewsPage);
                break;

                case 15:
                    MainContainerFrame.NavigationService.Navigate(this._optionsKeyboardMappingsPage);
                break;

                case 16:
                    MainContainerFrame.NavigationService.Navigate(this._optionsContentEditPage);
                break;

                case 17:
                    MainContainerFrame.NavigationService.Navigate(this._optionsToolbarPage);
                break;

                case 18:
                    MainContainerFrame.NavigationService.Navigate(this._optionsExternalAppsPage);
                break;
            }
        }

        private void SettingsWindow_OnLoaded(object sender, RoutedEventArgs e) {
            // Saved placement is looked up by the class name, so every instance of this window
            // shares one stored state.
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
        }

        private void SettingsWindow_OnClosed(object sender, WindowClosedEventArgs e) {
            // Stores placement under the same class-name key that the load handler reads.
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }
    }
}
