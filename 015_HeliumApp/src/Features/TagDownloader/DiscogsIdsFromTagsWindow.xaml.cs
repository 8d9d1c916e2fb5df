/*
 * Shows a modal dialog, for premium users only, that summarises the given files as albums, lets
 * the user pick which Discogs data to save, and then runs the tagging. ExecuteDiscogsIdsFromTags
 * creates the window and calls Populate. Populate hands the files and the match-selection control
 * to the view model, then copies the saved settings into the checkboxes and radio buttons. The
 * view model reports state changes and progress through two callbacks that the constructor routes
 * onto the UI thread, where UpdateUi switches between the three grids. OK reads the controls back
 * into a settings object, processes the files, publishes two events and closes; Cancel saves the
 * settings and closes.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader
{
    /// <summary>
    /// Row item for an album preview; only IsSelected raises change notifications, so a bound view
    /// updates on selection but not when the other properties are reassigned later.
    /// </summary>
    public class DiscogsPreviewHolder : INotifyPropertyChanged
    {
        public int AlbumId { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public int NumTracks { get; set; }
        public string AlbumPicture { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Interaction logic for DiscogsIdsFromTagsWindow.xaml
    /// </summary>
    public partial class DiscogsIdsFromTagsWindow
    {
        /// <summary>
        /// Non-premium users get the upgrade dialog and no window is created; Populate must run
        /// before ShowDialog because ShowDialog blocks until the dialog closes.
        /// </summary>
        public static void ExecuteDiscogsIdsFromTags(IMFileList files)
        {
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                PremiumVersionWindow.UpgradeVersionWindow.ShowUpgradeVersionDialog();
                return;
            }

            var window = new DiscogsIdsFromTagsWindow();
            window.Populate(files);
            window.ShowDialog();
        }

        /// <summary>
        /// One view model per window, shared by every handler below; it becomes the DataContext
        /// only at the end of Populate.
        /// </summary>
        private readonly DiscogsIdsFromTagsViewModel _vm = new();

        public DiscogsIdsFromTagsWindow()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            // Both callbacks are wrapped in InvokeOnUiThread, so the controls are updated on the
            // UI thread whichever thread the view model raises them from.
            _vm.ChangeStateAction += state => GeneralAppHelpers.InvokeOnUiThread(() => UpdateUi(state));
            _vm.UpdateProgressAction += (current, total) =>
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    TotalProgressRing.UpdateProgress(current, total);
                    // With current 3 and total 10 the subtitle reads the translated "Album"
                    // followed by 3/10.
                    TotalProgressRing.SubtitleTb.Text = $"{TranslationHelper.GetString("Album")} {current}/{total}";
                });
            };
        }


        private void Populate(IMFileList files)
        {
            _vm.Populate(files, this.SelectAlbumMatchControl);
            // The counts are read after _vm.Populate, so they describe the files just passed in.
            OverviewTb.Text = $"{_vm.GroupedCount} albums selected, {_vm.FileCount} tracks";

            TotalProgressRing.ToggleSubtitle(true);
            // The view model loads its settings before ReadSettings copies them into the controls;
            // reversing these two calls would copy settings that are not loaded yet.
            _vm.ReadSettings();
            ReadSettings();
            UpdateUi(_vm.State);

            DataContext = _vm;
        }


        private void ReadSettings()
        {
            var s = _vm.Settings;
            // With no settings the controls keep the values set in the XAML.
            if (s == null) return;

            ComparePreviewItemsCb.IsChecked = s.ComparePreviewItems;
            TakeOnlyExactMatchesCb.IsChecked = s.TakeOnlyExactMatches;

            // A SaveTypes value other than these three leaves the radio buttons unchanged.
            switch (s.SaveTypes)
            {
                case DiscogsSaveTypes.All: RbSaveAllTags.IsChecked = true; break;
                case DiscogsSaveTypes.OnlyIds: RbSaveOnlyIds.IsChecked = true; break;
                case DiscogsSaveTypes.Specific: RbSaveSpecificTags.IsChecked = true; break;
            }

            TagsCatalogNumberCb.IsChecked = s.SaveCatalogNumber;
            TagsBarcodeCb.IsChecked = s.SaveBarcode;
            PublisherCb.IsChecked = s.SavePublisher;
            GenresCb.IsChecked = s.SaveGenres;
            ReleaseTypeCb.IsChecked = s.SaveReleaseType;
            ReleaseYearCb.IsChecked = s.SaveReleaseYear;
            ArtistCb.IsChecked = s.SaveArtist;
            TitleCb.IsChecked = s.SaveTitle;
            RemixCb.IsChecked = s.SaveRemix;
            AlbumCb.IsChecked = s.SaveAlbum;
            PartOfSeriesCb.IsChecked = s.SavePartOfSeries;
            TrackNumberCb.IsChecked = s.SaveTrack;
            CdsCb.IsChecked = s.SaveCds;
        }

        private DiscogsIdsFromTagsSettings GetActiveSettings()
        {
            // All is the result when no button is checked; the checks run in order, so if several
            // are checked the last one wins. IsChecked is a nullable bool, and comparing it to
            // true treats null as unchecked.
            DiscogsSaveTypes st = DiscogsSaveTypes.All;
            if (RbSaveAllTags.IsChecked == true)
                st = DiscogsSaveTypes.All;
            if (RbSaveOnlyIds.IsChecked == true)
                st = DiscogsSaveTypes.OnlyIds;
            if (RbSaveSpecificTags.IsChecked == true)
                st = DiscogsSaveTypes.Specific;

            var settings = new DiscogsIdsFromTagsSettings()
            {
                ComparePreviewItems = ComparePreviewItemsCb.IsChecked == true,
                TakeOnlyExactMatches = TakeOnlyExactMatchesCb.IsChecked == true,
                SaveTypes = st,
                SaveCatalogNumber = TagsCatalogNumberCb.IsChecked == true,
                SaveBarcode = TagsBarcodeCb.IsChecked == true,
                SaveGenres = GenresCb.IsChecked == true,
                SaveAlbum = AlbumCb.IsChecked == true,
                SaveArtist = ArtistCb.IsChecked == true,
                SaveCds = CdsCb.IsChecked == true,
                SavePartOfSeries = PartOfSeriesCb.IsChecked == true,
                SavePublisher = PublisherCb.IsChecked == true,
                SaveRemix = RemixCb.IsChecked == true,
                SaveReleaseType = ReleaseTypeCb.IsChecked == true,
                SaveReleaseYear = ReleaseYearCb.IsChecked == true,
                SaveTitle = TitleCb.IsChecked == true,
                SaveTrack = TrackNumberCb.IsChecked == true
            };

            return settings;
        }

        /// <summary>
        /// Each state shows exactly one of the three grids, and the bottom toolbar is hidden only
        /// while a match is being selected; any other state value changes nothing.
        /// </summary>
        private void UpdateUi(DiscogsIdsFromTagsViewModel.DiscogsIdsFromTagsUiStates state)
        {
            switch (state)
            {
                case DiscogsIdsFromTagsViewModel.DiscogsIdsFromTagsUiStates.Summary:
                    SummaryGrid.Visibility = Visibility.Visible;
                    ProgressGrid.Visibility = Visibility.Collapsed;
                    SelectMatchGrid.Visibility = Visibility.Collapsed;
                    BottomToolbar.Visibility = Visibility.Visible;
                    break;

                case DiscogsIdsFromTagsViewModel.DiscogsIdsFromTagsUiStates.Progress:
                    SummaryGrid.Visibility = Visibility.Collapsed;
                    ProgressGrid.Visibility = Visibility.Visible;
                    SelectMatchGrid.Visibility = Visibility.Collapsed;
                    BottomToolbar.Visibility = Visibility.Visible;

                    break;

                case DiscogsIdsFromTagsViewModel.DiscogsIdsFromTagsUiStates.SelectMatch:
                    SummaryGrid.Visibility = Visibility.Collapsed;
                    ProgressGrid.Visibility = Visibility.Collapsed;
                    SelectMatchGrid.Visibility = Visibility.Visible;
                    BottomToolbar.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private async void ProcessClick(object sender, RoutedEventArgs e)
        {
            // Both buttons are disabled so that neither a second run nor a cancel can start while
            // processing is awaited.
            CancelButton.IsEnabled = false;
            OkButton.IsEnabled = false;
            await _vm.ProcessFiles(GetActiveSettings());
            // The events are published only after ProcessFiles completes, so listeners react to
            // files that are already tagged.
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new FilesTaggedEvent());
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new SetFocusToListviewEvent());
            this.DialogResult = true;
            this.Close();
        }

        private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window state is keyed by the class name, so each window class restores its own
            // saved size and position.
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
        }

        private void ImBaseWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // Always save settings
            _vm.SaveSettings(GetActiveSettings());
            // False tells the caller of ShowDialog that the dialog was cancelled rather than
            // processed.
            this.DialogResult = false;
            this.Close();
        }
    }
}
