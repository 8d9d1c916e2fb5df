/*
 * Runs the options dialog: a list of option categories picks which settings page the frame shows,
 * and a filter box narrows that list by text taken from the pages. Every page is built and
 * populated once, when the window loads. The page is then kept in a field and reused for
 * navigation, search and saving. Saving asks every page to write its values and persists the
 * global settings. It then compares a snapshot taken beforehand with the new values to decide on
 * events, cache clears, style refreshes or an app shutdown with a message. Window size and
 * position are restored on load and stored on close, keyed by the class name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Features.Options.Capitalizer;
using Helium.App.Features.Options.Contents;
using Helium.App.Features.Options.CustomCapitalization;
using OptionsCustomFieldsAndReleaseTypeNames = Helium.App.Views.Options.OptionsCustomFieldsAndReleaseTypeNames;
using OptionsNewMusicExplorerPage = Helium.App.Views.Options.OptionsNewMusicExplorerPage;
using Helium.App.Features.Options.Database;
using Helium.App.Features.Options.ExternalApplications;
using Helium.App.Features.Options.FN2T;
using Helium.App.Features.Options.General;
using Helium.App.Features.Options.LastFm;
using Helium.App.Features.Options.MultipleArtists;
using Helium.App.Features.Options.MusicExporer;
using Helium.App.Features.Options.Pictures;
using Helium.App.Features.Options.Player;
using Helium.App.Features.Options.Plugins;
using Helium.App.Features.Options.ReleaseOrdering;
using Helium.App.Features.Options.Shortcuts;
using Helium.App.Features.Options.Tags;
using Helium.App.Features.Options.Toolbar;
using Helium.App.Features.Options.Tools;
using Helium.App.Features.Options.Views;
using Helium.App.Features.Options.Visual;
using Helium.App.Features.Options.WebService;
using Helium.App.Features.Options.WordReplacement;
using Helium.App.Features.Options.Countries;
using Helium.App.Features.Options.Variables;
using Helium.App.Features.Options.CastTo;
using Helium.App.Features.Options.Mcp;
using Helium.App.Features.Options.TemperatureModel;
using System.Windows.Controls;
using Helium.App.Helpers;
using System.Linq;
using Helium.App.Dialogs;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;




namespace Helium.App.Features.Options
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : UserControls.ImBaseWindow, IViewModelAware<OptionsWindowViewModel>
    {
        /// <summary>
        /// Backs the category list and the filter. It, not ViewModel, is the window's DataContext,
        /// and FilterTb_TextChanged has it rebuild OptionsView from the matching option types.
        /// </summary>
        private OptionsViewModel OptionsViewModel { get; }
        /// <summary>
        /// The page fields stay null until Init runs from the Loaded handler. The save, navigation
        /// and search code dereferences them with ! and so relies on the window having loaded
        /// first. Each page is a single instance, so values entered on one page survive switching
        /// to another page and back.
        /// </summary>
        private OptionsMultipleArtists? _optionsMultipleArtistsPage;
        private OptionsNewMusicExplorerPage? _optionsMusicExplorerPage;
        private OptionsAlbumSortOrderPage? _optionsAlbumSortOrderPage;
        private OptionsPicturesPage? _optionsPicturesPage;
        private OptionsGeneralPage? _optionsGeneralPage;
        private OptionsLastFmPage? _optionsLastFmPage;
        private OptionsCapitalizerPage? _optionsCapitalizerPage;
        private OptionsCustomCapitalizationPage? _optionsCustomCapitalizationPage;
        private OptionsWordReplacerPage? _optionsWordReplacerPage;
        private OptionsCustomFieldsAndReleaseTypeNames? _optionsCustomFieldsAndReleaseTypeNames;
        private OptionsWebservicePage? _optionsWebservicePage;
        private OptionsCastToPage? _optionsCastToPage;
        private OptionsMcpPage? _optionsMcpPage;
        private OptionsPlayerPage? _optionsPlayerPage;
        private OptionsVisualPage? _optionsVisualPage;
        private OptionsPluginsPage? _optionsPluginsPage;
        private OptionsViewsPage? _optionsViewsPage;
        private OptionsKeyboardMappingsPage? _optionsKeyboardMappingsPage;
        private OptionsContentEditPage? _optionsContentEditPage;
        private OptionsToolbarPage? _optionsToolbarPage;
        private OptionsExternalAppsPage? _optionsExternalAppsPage;
        private DatabaseOptionsPage? _optionsDatabasePage;
        private OptionsTagsPage? _optionsTagsPage;
        private OptionsVariablesPage? _optionsVariablesPage;
        private OptionsToolsPage? _optionsToolsPage;
        private OptionsCountriesPage? _optionsCountriesPage;
        private OptionsFn2tPage? _optionsFn2tPage;
        private OptionsTemperatureModelPage? _optionsTemperatureModelPage;

        /// <summary>
        /// Assigned from outside after construction; null! only silences the nullable warning. It
        /// must be set before Loaded fires, because Init hands it to the General, LastFm and Tags
        /// pages.
        /// </summary>
        public OptionsWindowViewModel ViewModel { get; set; } = null!;

        public OptionsWindow()
        {
            this.InitializeComponent();

            // Hides the frame's built-in back and forward bar, so pages change only through the
            // list selection.
            MainContainerFrame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            // Making the main window the owner keeps this dialog above it and ties the dialog to
            // the main window's lifetime.
            Owner = Application.Current.MainWindow;
            // Applies the app's default font size to the shared Telerik palette.
            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            // Help lookup for the current category. It returns the selected OptionsItem's HelpUrl,
            // or an empty string when nothing is selected, the index is outside the list or the
            // item is of another type.
            this.GetHelpUrlFunc = () =>
                {
                    int selectedIndex = OptionsListBox.SelectedIndex;
                    if ((selectedIndex < 0) || (selectedIndex >= OptionsListBox.Items.Count))
                    {
                        return string.Empty;
                    }
                    if (OptionsListBox.Items[selectedIndex] is OptionsItem optionsItem)
                    {
                        return optionsItem.HelpUrl;
                    };

                    return string.Empty;
                };

            // The list shows this view model's OptionsView. The filter handler later reassigns
            // ItemsSource after the view is rebuilt.
            this.OptionsViewModel = new OptionsViewModel();
            OptionsListBox.ItemsSource = this.OptionsViewModel.OptionsView;
            DataContext = this.OptionsViewModel;
        }

        /// <summary>
        /// Writes every page's values, persists them, then chooses what follows by comparing
        /// snapshots with the saved values. A change that needs a restart shows one message and
        /// shuts the app down, returning before the brush refresh and OptionsUpdatedEvent.
        /// Otherwise a change to a custom release type regenerates the brushes, and the open views
        /// are told to reload.
        /// </summary>
        private void SaveSettings()
        {

            // store changes to check if page needs a refresh later
            var initialCustomReleaseType1 = HeliumGlobal.Instance.CustomReleaseType1;
            var initialCustomReleaseType2 = HeliumGlobal.Instance.CustomReleaseType2;
            var initialCustomReleaseType3 = HeliumGlobal.Instance.CustomReleaseType3;
            var initialCustomReleaseType4 = HeliumGlobal.Instance.CustomReleaseType4;
            var initialCustomReleaseType5 = HeliumGlobal.Instance.CustomReleaseType5;
            // The ten column templates are read by fixed index 0 to 9, so CustomTrackListColumns
            // must hold at least ten entries or this throws before anything is saved. Only the
            // Template strings are kept. A later difference in any one of them recalculates all
            // user track fields.
            var initialCustomTrackListColumn1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
            var initialCustomTrackListColumn2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
            var initialCustomTrackListColumn3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
            var initialCustomTrackListColumn4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
            var initialCustomTrackListColumn5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;
            var initialCustomTrackListColumn6 = HeliumGlobal.Instance.CustomTrackListColumns[5].Template;
            var initialCustomTrackListColumn7 = HeliumGlobal.Instance.CustomTrackListColumns[6].Template;
            var initialCustomTrackListColumn8 = HeliumGlobal.Instance.CustomTrackListColumns[7].Template;
            var initialCustomTrackListColumn9 = HeliumGlobal.Instance.CustomTrackListColumns[8].Template;
            var initialCustomTrackListColumn10 = HeliumGlobal.Instance.CustomTrackListColumns[9].Template;
            // While no device was ever chosen the player opens the default device (-1), which is
            // what the Player page saves for it.
            var initialDirectSoundDevice = HeliumGlobal.Instance.DirectSoundDeviceSet ? HeliumGlobal.Instance.DirectSoundDevice : -1;
            var initialDirectSoundBuffer = HeliumGlobal.Instance.DirectSoundBuffer;
            // Port, theme, language, font size, thumbnail and icon values are kept so the checks
            // after the save can tell which of them now need a restart.
            var initialPort = HeliumGlobal.Instance.WebservicePort;
            var initialTheme = HeliumGlobal.Instance.ColorThemeFileName;
            var initialLanguage = HeliumGlobal.Instance.ActiveLanguageFile;
            var initialFontSizeChange = HeliumGlobal.Instance.FontSizeChange;
            var initialThumbnailSize = HeliumGlobal.Instance.ThumbnailSize;
            var initialCropThumbnails = HeliumGlobal.Instance.CropThumbnails;
            var initialDoNotCropAndScalePictures = HeliumGlobal.Instance.DoNotCropAndScalePictures;
            var initialDisableCornerRadius = HeliumGlobal.Instance.DisableCornerRadius;
            var initialThumbnailRatioAlbums = HeliumGlobal.Instance.ThumbnailRatioAlbums;
            var initialThumbnailRatioArtists = HeliumGlobal.Instance.ThumbnailRatioArtists;
            var initialThumbnailRatioLabels= HeliumGlobal.Instance.ThumbnailRatioLabels;
            var initialUseColoredIcons = HeliumGlobal.Instance.UseColoredIcons;
            // Not a restart trigger: a change here only publishes AdvancedFilterToggledEvent once
            // the pages have saved.
            var initialShowAdvancedFilters = HeliumGlobal.Instance.ShowAdvancedFilters;

            // The page saves run in a fixed order inside one try. The first one that throws stops
            // the rest and skips HeliumGlobal.SaveSettings and the events. It is only logged, and
            // the restart and refresh checks below still run against whatever was already written.
            try
            {
                // Each page writes its own values. The comparisons further down read
                // HeliumGlobal.Instance afterwards, so these calls must come before them.
                _optionsWebservicePage!.SaveSettings();
                _optionsCastToPage!.SaveSettings();
                _optionsMcpPage!.SaveSettings();
                _optionsMultipleArtistsPage!.SaveSettings();
                _optionsMusicExplorerPage!.SaveSettings();
                _optionsCustomFieldsAndReleaseTypeNames!.SaveSettings();
                _optionsAlbumSortOrderPage!.SaveSettings();
                _optionsPicturesPage!.SaveSettings();
                _optionsWordReplacerPage!.SaveSettings();
                _optionsCustomCapitalizationPage!.SaveSettings();
                _optionsCapitalizerPage!.SaveSettings();
                _optionsGeneralPage!.SaveSettings();
                _optionsLastFmPage!.SaveSettings();
                _optionsPlayerPage!.SaveSettings();
                _optionsVisualPage!.SaveSettings();
                _optionsPluginsPage!.SaveSettings();
                _optionsViewsPage!.SaveSettings();
                _optionsKeyboardMappingsPage!.SaveSettings();
                OptionsContentEditPage.SaveSettings();
                _optionsToolbarPage!.SaveSettings();
                _optionsExternalAppsPage!.SaveSettings();
                _optionsDatabasePage!.SaveSettings();
                _optionsTagsPage!.SaveSettings();
                _optionsVariablesPage!.SaveSettings();
                _optionsCountriesPage!.SaveSettings();
                _optionsToolsPage!.SaveSettings();
                _optionsFn2tPage!.SaveSettings();
                // Runs after every page save, so the persisted settings include what the pages
                // wrote.
                HeliumGlobal.SaveSettings();
                // The returned task is discarded: the window does not wait for the MCP server
                // state to be applied. Failures after the task's first await do not reach the
                // catch below.
                _ = _optionsMcpPage!.ApplyServerStateAsync();

                // Word replacer and capitalizer data is stored through its own service call, apart
                // from HeliumGlobal.SaveSettings.
                ServiceLocator.Instance.WordReplacerCapitalizerSettings.SaveData();

                // IsDirty is read after the page's own SaveSettings, so the nodes-changed event is
                // published only when that page reports changes.
                if (_optionsMusicExplorerPage.IsDirty)
                {
                    ServiceLocator.Instance.EventAggregator.Publish(new MusicExplorerNodesChangedEvent());
                }

                if (initialShowAdvancedFilters != HeliumGlobal.Instance.ShowAdvancedFilters)
                {
                    ServiceLocator.Instance.EventAggregator.Publish(new AdvancedFilterToggledEvent());
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error saving settings: " + ex.Message);
            }

            // Sits outside the try, so shortcuts and custom column names are refreshed even when a
            // page save failed.
            KeyMapperVm.Instance.UpdateShortcuts();
            ColumnNames.UpdateCustomNames();

            // Each restart check below overwrites messageOnRestart, so when several settings
            // changed only the last matching message is shown. For example, a new language plus a
            // new font size shows FontSizeChanged. Any thumbnail ratio change, checked last, wins
            // over all of them.
            var restartNeeded = false;
            var messageOnRestart = string.Empty;

            // The new language is taken from the General page's selection, not from HeliumGlobal,
            // and compared with the ActiveLanguageFile snapshot taken before saving.
            var updatedLanguage = _optionsGeneralPage!.SelectedLanguage;

            if (HeliumGlobal.Instance.UseColoredIcons != initialUseColoredIcons)
            {
                messageOnRestart = "ThemeChanged";
                restartNeeded = true;
            }

            // Language, thumbnail size, port and theme form one else-if chain, in that order of
            // priority, so at most one of them sets the message. The checks after the chain are
            // independent of each other and of the chain.
            if (initialLanguage != updatedLanguage)
            {
                try
                {
                    // SkipSaveMeState is set before the music explorer state file is deleted.
                    // File.Delete does not throw when the file is absent. Any other failure is
                    // logged, and the restart is still requested.
                    GeneralAppHelpers.SkipSaveMeState = true;
                    System.IO.File.Delete(TalrofenHelpers.NewMusicExplorerStateFile);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("Error in lang check: " + ex.Message);
                }
                
                messageOnRestart = "LangChanged";
                restartNeeded = true;
            }
            else if (initialThumbnailSize != HeliumGlobal.Instance.ThumbnailSize)
            {
                messageOnRestart = "ThumbnailSizeChanged";
                restartNeeded = true;

            }
            else if (initialPort != HeliumGlobal.Instance.WebservicePort)
            {
                messageOnRestart = "PortChanged";
                restartNeeded = true;
            }
            else if (initialTheme != HeliumGlobal.Instance.ColorThemeFileName)
            {
                messageOnRestart = "ThemeChanged";
                restartNeeded = true;
            }

            if (initialFontSizeChange != HeliumGlobal.Instance.FontSizeChange)
            {
                messageOnRestart = "FontSizeChanged";
                restartNeeded = true;
            }


            // A change to either cropping flag clears the whole image cache at once, before the
            // shutdown below.
            if (initialCropThumbnails != HeliumGlobal.Instance.CropThumbnails)
            {
                messageOnRestart = "CroppingChanged";
                restartNeeded = true;
                GeneralAppHelpers.ClearImageCache(true);
            }

            if (initialDoNotCropAndScalePictures != HeliumGlobal.Instance.DoNotCropAndScalePictures)
            {
                messageOnRestart = "CroppingChanged";
                restartNeeded = true;
                GeneralAppHelpers.ClearImageCache(true);
            }


            // A corner radius change reuses the CroppingChanged message but leaves the image cache
            // alone.
            if (initialDisableCornerRadius != HeliumGlobal.Instance.DisableCornerRadius)
            {
                messageOnRestart = "CroppingChanged";
                restartNeeded = true;
            }

            // Compares the snapshot with the device just saved. With no device ever chosen the
            // snapshot is -1, so saving the default device (-1) counts as no change. Example:
            // snapshot -1 and the Player page saves 2, so a restart is requested. A different
            // buffer size alone also triggers it.
            if (initialDirectSoundDevice != HeliumGlobal.Instance.DirectSoundDevice ||
                initialDirectSoundBuffer != HeliumGlobal.Instance.DirectSoundBuffer)
            {
                messageOnRestart = "PlaybackDeviceChanged";
                restartNeeded = true;
            }


            // Reread after saving so each template can be compared with its snapshot.
            var customTrackListColumn1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
            var customTrackListColumn2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
            var customTrackListColumn3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
            var customTrackListColumn4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
            var customTrackListColumn5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;
            var customTrackListColumn6 = HeliumGlobal.Instance.CustomTrackListColumns[5].Template;
            var customTrackListColumn7 = HeliumGlobal.Instance.CustomTrackListColumns[6].Template;
            var customTrackListColumn8 = HeliumGlobal.Instance.CustomTrackListColumns[7].Template;
            var customTrackListColumn9 = HeliumGlobal.Instance.CustomTrackListColumns[8].Template;
            var customTrackListColumn10 = HeliumGlobal.Instance.CustomTrackListColumns[9].Template;

            if (customTrackListColumn1 != initialCustomTrackListColumn1 ||
                customTrackListColumn2 != initialCustomTrackListColumn2 ||
                customTrackListColumn3 != initialCustomTrackListColumn3 ||
                customTrackListColumn4 != initialCustomTrackListColumn4 ||
                customTrackListColumn5 != initialCustomTrackListColumn5 ||
                customTrackListColumn6 != initialCustomTrackListColumn6 ||
                customTrackListColumn7 != initialCustomTrackListColumn7 ||
                customTrackListColumn8 != initialCustomTrackListColumn8 ||
                customTrackListColumn9 != initialCustomTrackListColumn9 ||
                customTrackListColumn10 != initialCustomTrackListColumn10 )
            {
                // Any changed template recomputes the user track fields with the shared
                // TagToString. This happens whether or not a restart follows.
                ServiceLocator.Instance.TrackViewBusiness.CalculateAllUserTrackFields(ServiceLocator.Instance.TagToString);
            }

            // Styles are reinitialised on every save, before the restart decision is acted on.
            StyleHelper.Init();

            // A change to any of the three ratios means a restart, and each changed kind first
            // gets its own cache clear. Example: only the artist ratio differs from its snapshot.
            // Artist pictures are cleared, then the full cache clear and the ThumbnailRatioChanged
            // message follow.
            var thumbnailRatioChanged = initialThumbnailRatioAlbums != HeliumGlobal.Instance.ThumbnailRatioAlbums
                                        || initialThumbnailRatioArtists != HeliumGlobal.Instance.ThumbnailRatioArtists 
                                        || initialThumbnailRatioLabels != HeliumGlobal.Instance.ThumbnailRatioLabels;

            if (initialThumbnailRatioAlbums != HeliumGlobal.Instance.ThumbnailRatioAlbums)
            {
                GeneralAppHelpers.ClearImageCacheByType(DeletePictureTypes.Albums);
            }
            if (initialThumbnailRatioArtists != HeliumGlobal.Instance.ThumbnailRatioArtists)
            {
                GeneralAppHelpers.ClearImageCacheByType(DeletePictureTypes.Artists);
            } 
            if (initialThumbnailRatioLabels != HeliumGlobal.Instance.ThumbnailRatioLabels)
            {
                GeneralAppHelpers.ClearImageCacheByType(DeletePictureTypes.Labels);
            }
            
            if (thumbnailRatioChanged)
            {
                messageOnRestart = "ThumbnailRatioChanged";
                GeneralAppHelpers.ClearImageCache(true);
                restartNeeded = true;
            }


            // The message key is translated and shown before Shutdown. Returning here skips the
            // brush refresh and OptionsUpdatedEvent, because the app is closing.
            if (restartNeeded)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString(messageOnRestart, StringCasing.Normal), "");
                GeneralAppHelpers.Shutdown();
                return;
            }



            // need to refresh style stuff?
            if (HeliumGlobal.Instance.CustomReleaseType1 != initialCustomReleaseType1 ||
                HeliumGlobal.Instance.CustomReleaseType2 != initialCustomReleaseType2 ||
                HeliumGlobal.Instance.CustomReleaseType3 != initialCustomReleaseType3 ||
                HeliumGlobal.Instance.CustomReleaseType4 != initialCustomReleaseType4 ||
                HeliumGlobal.Instance.CustomReleaseType5 != initialCustomReleaseType5 )
            {
                // Only custom release type names trigger a brush rebuild, and only when no restart
                // is pending.
                StyleHelper.GenerateBrushes();
            }

            // The open views reread the saved options (columns, filters, shortcuts).
            ServiceLocator.Instance.EventAggregator.Publish(new OptionsUpdatedEvent());
        }

        /// <summary>
        /// DialogResult is set to true before saving, so the caller sees a confirmed dialog even if
        /// SaveSettings throws. That exception is logged, and the window still closes.
        /// </summary>
        private void SaveSettings_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            try
            {
                SaveSettings();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Unable to save settings: " + ex.Message);
            }

            Close();
        }

        /// <summary>
        /// Maps the selected category to its cached page and shows that page in the frame. An index
        /// outside the list or an entry that is not an OptionsItem does nothing. A type with no
        /// case here leaves the current page shown.
        /// </summary>
        private void ItemsControlSelector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedIndex = OptionsListBox.SelectedIndex;
            if ((selectedIndex < 0) || (selectedIndex >= OptionsListBox.Items.Count))
            {
                return;
            }

            if (OptionsListBox.Items[selectedIndex] is OptionsItem optionsItem)
            {
                switch (optionsItem.Type)
                {
                    case OptionTypes.General:
                        MainContainerFrame.NavigationService.Navigate(_optionsGeneralPage);
                        break;
                    case OptionTypes.LastFm:
                        MainContainerFrame.NavigationService.Navigate(_optionsLastFmPage);
                        break;
                    case OptionTypes.Capitalizer:
                        MainContainerFrame.NavigationService.Navigate(_optionsCapitalizerPage);
                        break;
                    case OptionTypes.CustomCapitalization:
                        MainContainerFrame.NavigationService.Navigate(_optionsCustomCapitalizationPage);
                        break;
                    case OptionTypes.WordReplacer:
                        MainContainerFrame.NavigationService.Navigate(_optionsWordReplacerPage);
                        break;
                    case OptionTypes.Pictures:
                        MainContainerFrame.NavigationService.Navigate(_optionsPicturesPage);
                        break;
                    case OptionTypes.ReleasesOrdering:
                        MainContainerFrame.NavigationService.Navigate(_optionsAlbumSortOrderPage);
                        break;
                    case OptionTypes.CustomFieldsReleaseTypes:
                        MainContainerFrame.NavigationService.Navigate(_optionsCustomFieldsAndReleaseTypeNames);
                        break;
                    case OptionTypes.MusicExplorer:
                        MainContainerFrame.NavigationService.Navigate(_optionsMusicExplorerPage);
                        break;
                    case OptionTypes.MultipleArtists:
                        MainContainerFrame.NavigationService.Navigate(_optionsMultipleArtistsPage);
                        break;
                    case OptionTypes.HeliumRemote:
                        MainContainerFrame.NavigationService.Navigate(_optionsWebservicePage);
                        break;
                    case OptionTypes.CastTo:
                        MainContainerFrame.NavigationService.Navigate(_optionsCastToPage);
                        break;
                    case OptionTypes.McpServer:
                        MainContainerFrame.NavigationService.Navigate(_optionsMcpPage);
                        break;
                    case OptionTypes.Player:
                        MainContainerFrame.NavigationService.Navigate(_optionsPlayerPage);
                        break;
                    case OptionTypes.Visual:
                        MainContainerFrame.NavigationService.Navigate(_optionsVisualPage);
                        break;
                    case OptionTypes.PluginsAndDownloading:
                        MainContainerFrame.NavigationService.Navigate(_optionsPluginsPage);
                        break;
                    case OptionTypes.Views:
                        MainContainerFrame.NavigationService.Navigate(_optionsViewsPage);
                        break;
                    case OptionTypes.Shortcuts:
                        MainContainerFrame.NavigationService.Navigate(_optionsKeyboardMappingsPage);
                        break;
                    case OptionTypes.Contents:
                        MainContainerFrame.NavigationService.Navigate(_optionsContentEditPage);
                        break;
                    case OptionTypes.Toolbar:
                        MainContainerFrame.NavigationService.Navigate(_optionsToolbarPage);
                        break;
                    case OptionTypes.ExternalApplications:
                        MainContainerFrame.NavigationService.Navigate(_optionsExternalAppsPage);
                        break;
                    case OptionTypes.Database:
                        MainContainerFrame.NavigationService.Navigate(_optionsDatabasePage);
                        break;
                    case OptionTypes.Tags:
                        MainContainerFrame.NavigationService.Navigate(_optionsTagsPage);
                        break;
                    case OptionTypes.Variables:
                        MainContainerFrame.NavigationService.Navigate(_optionsVariablesPage);
                        break;
                    case OptionTypes.ToolsGeneral:
                        MainContainerFrame.NavigationService.Navigate(_optionsToolsPage);
                        break;
                    case OptionTypes.Countries:
                        MainContainerFrame.NavigationService.Navigate(_optionsCountriesPage);
                        break;
                    case OptionTypes.FilenameToTag:
                        MainContainerFrame.NavigationService.Navigate(_optionsFn2tPage);
                        break;
                    case OptionTypes.TemperatureModel:
                        // The temperature model page is the only one populated again on every
                        // visit, on top of its Populate in Init.
                        _optionsTemperatureModelPage!.Populate(); 
                        MainContainerFrame.NavigationService.Navigate(_optionsTemperatureModelPage);
                        break;
                }
            }
        }

        /// <summary>
        /// Restores size and position under the class name, the same key SettingsWindow_OnClosed
        /// saves under. It then builds the pages.
        /// </summary>
        private void SettingsWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            Helpers.GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

            OptionsWindowViewModel.OnLoaded();

            Init();
        }

        /// <summary>
        /// Builds each page once and hands the shared view model to the pages that take it. It then
        /// fills every page from the current settings and gathers search text. Last, it selects the
        /// first category so the frame shows a page.
        /// </summary>
        private void Init()
        {
            _optionsMultipleArtistsPage = new OptionsMultipleArtists();
            _optionsMusicExplorerPage = new OptionsNewMusicExplorerPage();
            _optionsAlbumSortOrderPage = new OptionsAlbumSortOrderPage();
            _optionsPicturesPage = new OptionsPicturesPage();
            _optionsGeneralPage = new OptionsGeneralPage();
            _optionsLastFmPage = new OptionsLastFmPage();
            _optionsCapitalizerPage = new OptionsCapitalizerPage();
            _optionsCustomCapitalizationPage = new OptionsCustomCapitalizationPage();
            _optionsWordReplacerPage = new OptionsWordReplacerPage();
            _optionsCustomFieldsAndReleaseTypeNames = new OptionsCustomFieldsAndReleaseTypeNames();
            _optionsWebservicePage = new OptionsWebservicePage();
            _optionsCastToPage = new OptionsCastToPage();
            _optionsMcpPage = new OptionsMcpPage();
            _optionsPlayerPage = new OptionsPlayerPage();
            _optionsVisualPage = new OptionsVisualPage();
            _optionsPluginsPage = new OptionsPluginsPage();
            _optionsViewsPage = new OptionsViewsPage();
            _optionsKeyboardMappingsPage = new OptionsKeyboardMappingsPage();
            _optionsContentEditPage = new OptionsContentEditPage();
            _optionsToolbarPage = new OptionsToolbarPage();
            _optionsExternalAppsPage = new OptionsExternalAppsPage();
            _optionsDatabasePage = new DatabaseOptionsPage();
            _optionsTagsPage = new OptionsTagsPage();
            _optionsVariablesPage = new OptionsVariablesPage();
            _optionsToolsPage = new OptionsToolsPage();
            _optionsCountriesPage = new OptionsCountriesPage();
            _optionsFn2tPage = new OptionsFn2tPage();
            _optionsTemperatureModelPage = new OptionsTemperatureModelPage();


            // The window's ViewModel is handed to the General, LastFm and Tags pages before each
            // of them runs Populate.
            _optionsGeneralPage.OptionsWindowViewModel = ViewModel;
            _optionsGeneralPage.Populate();

            _optionsLastFmPage.OptionsWindowViewModel = ViewModel;
            _optionsLastFmPage.Populate();

            _optionsCapitalizerPage.Populate();
            _optionsCustomCapitalizationPage.Populate();
            _optionsWordReplacerPage.Populate();

            _optionsPicturesPage.Populate();
            _optionsAlbumSortOrderPage.Populate();
            _optionsCustomFieldsAndReleaseTypeNames.Populate();
            _optionsMusicExplorerPage.Populate();
            _optionsMultipleArtistsPage.Populate();
            _optionsWebservicePage.Populate();
            _optionsCastToPage.Populate();
            _optionsMcpPage.Populate();

            _optionsVisualPage.Populate();
            _optionsPlayerPage.Populate();
            _optionsPluginsPage.Populate();

            _optionsViewsPage.Populate();
            _optionsKeyboardMappingsPage.Populate();
            OptionsContentEditPage.Populate();
            _optionsToolbarPage.Populate();
            _optionsExternalAppsPage.Populate();
            _optionsDatabasePage.Populate();

            _optionsTagsPage.OptionsWindowViewModel = ViewModel;
            _optionsTagsPage.Populate();

            OptionsVariablesPage.Populate();
            _optionsToolsPage.Populate();
            _optionsCountriesPage.Populate();
            _optionsFn2tPage.Populate();
            _optionsTemperatureModelPage.Populate();

            // Search text is pulled from each page's visual tree only after Populate, so text
            // filled in by Populate becomes searchable. The contents page gets the fixed word
            // "Contents" instead of its tree text, and the custom fields and music explorer pages,
            // whose grids and lists hold no words of theirs until shown, get their list titles.
            foreach (var page in SettingsPages(""))
            {
                if (page is IOptionsPage optionsPage)
                {
                    optionsPage.SearchContents = page switch
                    {
                        OptionsContentEditPage => "Contents",
                        OptionsCustomFieldsAndReleaseTypeNames => TranslationHelper.GetString("CustomFieldsReleaseTypes"),
                        OptionsNewMusicExplorerPage => TranslationHelper.GetString("MusicExplorer"),
                        _ => VisualTreeHelperExtensions.ExtractTextFromVisualTree(page)
                    };
                }
            }

            // Set last: the resulting selection change navigates to a page field, which must
            // already be built and populated.
            OptionsListBox.SelectedIndex = 0;
        }

        private void SettingsWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            // Stores the window state under the same class-name key that SettingsWindow_OnLoaded
            // restores from.
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        /// <summary>
        /// Returns all pages in a fixed order, or, with a filter, only the pages whose
        /// SearchContents contains it, ignoring case under the current culture. That order also
        /// decides the order of option types passed to the view model. Example: the filter "port"
        /// keeps a page whose text includes "Export".
        /// </summary>
        private List<Page> SettingsPages(string filter = "")
        {
            var page = new List<Page>
            {
                _optionsGeneralPage!,
                _optionsPlayerPage!,
                _optionsKeyboardMappingsPage!,
                _optionsToolbarPage!,
                _optionsCapitalizerPage!,
                _optionsCustomCapitalizationPage!,
                _optionsWordReplacerPage!,
                _optionsMultipleArtistsPage!,
                _optionsCustomFieldsAndReleaseTypeNames!,
                _optionsAlbumSortOrderPage!,
                _optionsContentEditPage!,
                _optionsVariablesPage!,
                _optionsCountriesPage!,
                _optionsVisualPage!,
                _optionsViewsPage!,
                _optionsPicturesPage!,
                _optionsMusicExplorerPage!,
                _optionsToolsPage!,
                _optionsTagsPage!,
                _optionsFn2tPage!,
                _optionsDatabasePage!,
                _optionsExternalAppsPage!,
                _optionsPluginsPage!,
                _optionsWebservicePage!,
                _optionsCastToPage!,
                _optionsMcpPage!,
                _optionsLastFmPage!,
                _optionsTemperatureModelPage!
            };

            // A null or empty filter returns the whole list unfiltered, which is how Init walks
            // every page.
            if (string.IsNullOrEmpty(filter)) return page;

            var result = new List<Page>();

            foreach (var p in page)
            {
                // Pages that are not IOptionsPage, or whose SearchContents is still null, never
                // match a non-empty filter.
                if (p is IOptionsPage optionsPage
                    && optionsPage.SearchContents != null
                    && optionsPage.SearchContents.Contains(filter, StringComparison.CurrentCultureIgnoreCase))
                {
                    result.Add(p);
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of the selection switch: it gives the list entry for a page, and any page type
        /// not listed maps to OptionTypes.None.
        /// </summary>
        private static OptionTypes PageToOptionType(Page page)
        {
            return page switch
            {
                OptionsGeneralPage => OptionTypes.General,
                OptionsPlayerPage => OptionTypes.Player,
                OptionsKeyboardMappingsPage => OptionTypes.Shortcuts,
                OptionsToolbarPage => OptionTypes.Toolbar,
                OptionsCapitalizerPage => OptionTypes.Capitalizer,
                OptionsCustomCapitalizationPage => OptionTypes.CustomCapitalization,
                OptionsWordReplacerPage => OptionTypes.WordReplacer,
                OptionsMultipleArtists => OptionTypes.MultipleArtists,
                OptionsCustomFieldsAndReleaseTypeNames => OptionTypes.CustomFieldsReleaseTypes,
                OptionsAlbumSortOrderPage => OptionTypes.ReleasesOrdering,
                OptionsContentEditPage => OptionTypes.Contents,
                OptionsVariablesPage => OptionTypes.Variables,
                OptionsCountriesPage => OptionTypes.Countries,
                OptionsVisualPage => OptionTypes.Visual,
                OptionsViewsPage => OptionTypes.Views,
                OptionsPicturesPage => OptionTypes.Pictures,
                OptionsNewMusicExplorerPage => OptionTypes.MusicExplorer,
                OptionsToolsPage => OptionTypes.ToolsGeneral,
                OptionsTagsPage => OptionTypes.Tags,
                OptionsFn2tPage => OptionTypes.FilenameToTag,
                DatabaseOptionsPage => OptionTypes.Database,
                OptionsExternalAppsPage => OptionTypes.ExternalApplications,
                OptionsPluginsPage => OptionTypes.PluginsAndDownloading,
                OptionsWebservicePage => OptionTypes.HeliumRemote,
                OptionsCastToPage => OptionTypes.CastTo,
                OptionsMcpPage => OptionTypes.McpServer,
                OptionsLastFmPage => OptionTypes.LastFm,
                OptionsTemperatureModelPage => OptionTypes.TemperatureModel,
                _ => OptionTypes.None
            };
        }

        /// <summary>
        /// On each text change, finds the matching pages, turns them into option types in
        /// SettingsPages order, and lets the view model rebuild its view. ItemsSource is then
        /// reassigned to that rebuilt view. Clearing the box brings back every page.
        /// </summary>
        private void FilterTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            var pages = SettingsPages(FilterTb.Text);
            var optionTypes = new List<OptionTypes>();

            foreach (var page in pages)
            {
                optionTypes.Add(PageToOptionType(page));
            }

            OptionsViewModel.UpdateWithFilter(optionTypes);
            OptionsListBox.ItemsSource = OptionsViewModel.OptionsView;
        }
    }
}
