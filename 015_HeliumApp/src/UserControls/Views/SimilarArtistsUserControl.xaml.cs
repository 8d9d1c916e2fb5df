/*
 * Shows the artists related to one artist in a Telerik list box, with a SimilarArtistsVm built in
 * the constructor as the DataContext. Callers pass an artist id, name and relation type to
 * Refresh, which stores them on the view model and reloads it. Every reload path, whether the
 * public Refresh, the filter box, the reset button or the toggle buttons, ends by pointing the
 * list box's ItemsSource at the view model's Artists collection again. Filter typing is debounced
 * by a timer, and double-click, Enter and context-menu items act on the selected artist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Abstractions.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// Interaction logic for SimilarArtistsUserControl.xaml
    /// </summary>
    public partial class SimilarArtistsUserControl : UserControl, IRefresh, ISelectFile, IActiveVm, IStatusbar, IContentUnloader
    {
        readonly SimilarArtistsVm _vm;

        /// <summary>
        /// The timer debounces filter typing: each qualifying keystroke restarts it, so a tick only
        /// arrives once 650 ms pass with no further typing.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// The delegate is kept in a field so that the same instance added in the Loaded handler
        /// can be removed in the Unloaded handler.
        /// </summary>
        private RoutedEventHandler? _rehDoubleClick;

        public SimilarArtistsUserControl()
        {
            this.InitializeComponent();

            _vm = new SimilarArtistsVm(this, this);

            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(650);
            _timer.Tick += OnTimerTick;

            DataContext = _vm;
            // A rating change only copies the new value into RatingFilter; any reload that follows
            // depends on the view model.
            Rating.OnRatingChanged += (_, _) =>
            {
                {
                    _vm.RatingFilter = Rating.Value;
                }
            };
            // When the view model reports a non-empty image path, only the image inside the
            // selected item's container is redrawn. The whole list is then refreshed whether or
            // not a path was given.
            _vm.RedrawParentAction += newImagePath =>
            {
                // Refresh the image
                if (!string.IsNullOrEmpty(newImagePath))
                {
                    if (lb.SelectedItem is HeliumArtist foundArtist)
                    {
                        // Get the Container (which is the UI element for the data item)
                        var container = lb.ItemContainerGenerator.ContainerFromItem(foundArtist) as RadListBoxItem;
                        // ContainerFromItem yields null when no container has been generated for
                        // the item, and in that case only the list refresh below runs.
                        if (container != null)
                        {
                            var imageUc = container.FindVisualChilds<ArtistImageUserControl>().FirstOrDefault();
                            imageUc?.Refresh(newImagePath);
                        }
                    }
                }

                // Refresh the List
                lb.Items.Refresh();
            };
        }

        /// <summary>
        /// The relation type, name and id are stored before the reload, and the toggle handlers
        /// later reload with the stored ActiveId. ItemsSource is set only after the await, so the
        /// list shows whatever collection the view model holds once loading ends.
        /// </summary>
        public async Task Refresh(int artistId, string artist, HeliumRelationTypes relationType)
        {
            _vm.RelationType = relationType;
            _vm.ActiveArtist = artist;
            _vm.ActiveId = artistId;

            await _vm.Refresh(artistId);
            lb.ItemsSource = _vm.Artists;
        }

        private void RefreshWithFilter()
        {
            _vm.RefreshWithFilter();
            lb.ItemsSource = _vm.Artists;
        }

        /// <summary>
        /// Stopping the timer first makes it fire once per pause. The comparison skips a reload
        /// when the text ends up as it was, for example after typing "abcd" and deleting back to
        /// "abc".
        /// </summary>
        private void OnTimerTick(object? sender, EventArgs e)
        {
            _timer.Stop();                                // Wait for the user to stop typing.
            if (FilterTextBox.Text != _vm.FilterString)     // Only run when the text has changed
            {
                _vm.FilterString = FilterTextBox.Text;      // Filter the page
                RefreshWithFilter();
            }
        }

        public void RefreshData()
        {
            lb.ItemsSource = _vm.Artists;
        }

        private void ShowSelectedArtist()
        {
            if (lb.SelectedItem is HeliumArtist selectedAlbum)
            {
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(selectedAlbum.ArtistId, true);
            }
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (lb.SelectedItem != null)
            {
                ShowSelectedArtist();
            }
        }

        /// <summary>
        /// Text of three or more characters restarts the debounce. Shorter text clears the filter
        /// at once, but only if a filter is active. For example, going from "abc" to "ab" clears
        /// the filter and reloads, while then going to "a" does nothing.
        /// </summary>
        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (FilterTextBox.Text.Length >= 3)
            {
                _timer.Stop();
                _timer.Start();
            }
            else if (_vm.FilterString != string.Empty)
            {
                _vm.FilterString = string.Empty;
                RefreshWithFilter();
            }
        }

        private void ViewMode_OnClick(object sender, RoutedEventArgs e)
        {
            // The view is not switched once the application has begun shutting down.
            if (Application.Current?.Dispatcher?.HasShutdownStarted == true)
            {
                return;
            }

            _vm.IsCardView = !_vm.IsCardView;
            ItemsPanelTemplate? theTemplate;
            DataTemplate? dtTemplate;

            // Each mode uses its own pair of item template and items panel. If a resource is not
            // found, TryFindResource returns null and that null is assigned.
            if (_vm.IsCardView)
            {
                dtTemplate = TryFindResource("ArtistCardviewTemplate") as DataTemplate;
                theTemplate = TryFindResource("ArtistCardViewItemsPanelTemplate") as ItemsPanelTemplate;
            }
            else
            {
                dtTemplate = TryFindResource("ArtistThumbnailTemplate") as DataTemplate;
                theTemplate = TryFindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
            }

            lb.ItemsPanel = theTemplate;
            lb.ItemTemplate = dtTemplate;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // BlockRefresh is held true while the rating, favourite flag and filter text are
            // reset, and a single RefreshWithFilter call follows.
            _vm.BlockRefresh = true;
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            FilterTextBox.Text = string.Empty;
            _vm.BlockRefresh = false;
            RefreshWithFilter();
        }

        public string? SelectFile(string? defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        private void SimilarArtistsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            GlobalViewStates.ActiveViewType = ViewTypes.SimilarArtists;
            // Loaded can fire more than once. The handler is added on each load and removed on
            // each unload, so it stays subscribed only once.
            _rehDoubleClick ??= OnMouseDoubleClick;
            lb.AddHandler(Control.MouseDoubleClickEvent, _rehDoubleClick);

            // Notify GL to pause rendering
            ServiceLocator.Instance.EventAggregator.Publish(new ViewChangedEvent());
        }

        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            lb.RemoveHandler(Control.MouseDoubleClickEvent, _rehDoubleClick);
        }

        private void Lb_OnKeyUp(object sender, KeyEventArgs e)
        {
            bool altPressed, ctrlPressed, winPressed, shiftPressed;

            shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            ctrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            altPressed = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            winPressed = (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

            // Enter opens the selected artist only when no modifier key is held, and the key is
            // marked handled so it goes no further.
            if (e.Key == Key.Enter && (!altPressed && !ctrlPressed && !shiftPressed && !winPressed))
            {
                e.Handled = true;
                ShowSelectedArtist();
            }
        }

        #region Implementation of IActivePage

        public ViewModelBase? ViewModel => _vm;

        #endregion


        /// <summary>
        /// The map from shortcut keys to view-model commands is rebuilt on each call. An unknown
        /// key returns null, and a known key can also return null when the command itself is null.
        /// </summary>
        public RelayCommand? CommandByKey(string key)
        {
            var shortcuts = new Dictionary<string, RelayCommand?>
            {
                { "Art_EditArtistCommand", _vm.EditArtistCommand },
                { "Art_ChangeArtistPictureCommand", _vm.ChangeArtistPictureCommand },
                { "Art_DownloadArtistPictureCommand", _vm.DownloadArtistPictureCommand },
                { "Art_ViewOriginalCommand", _vm.ViewOriginalCommand },
            };

            return shortcuts.TryGetValue(key, out RelayCommand? action)
                ? action
                : null;
        }

        public string StatusbarText
        {
            // With 12 artists loaded, the text reads "12", then the translated "ArtistsLower"
            // word, then the translated "ShownLower" word.
            get => $"{_vm.Artists.Count} {TranslationHelper.GetString("ArtistsLower")} {TranslationHelper.GetString("ShownLower")}";
        }

        /// <summary>
        /// Clearing the view model's collection empties the list bound to it.
        /// </summary>
        public void UnloadContent()
        {
            _vm.Artists.Clear();
        }

        private void ArtistRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // Menu actions do nothing when no artist is selected.
            if (lb.SelectedItem is not HeliumArtist artist)
            {
                return;
            }

            var artistId = artist.ArtistId;
            var cmd = ((RadMenuItem)sender).Tag;

            // The menu item's Tag selects the command: 0 changes the picture, 1 views the
            // original, 2 edits and 3 downloads. Any other value does nothing.
            switch ((int)cmd)
            {
                case 0: _vm.ChangeArtistPictureCommand?.Execute(artistId); break;
                case 1: _vm.ViewOriginalCommand?.Execute(artistId); break;
                case 2: _vm.EditArtistCommand?.Execute(artistId); break;
                case 3: _vm.DownloadArtistPictureCommand?.Execute(artistId); break;
            }
        }

        private void ArtistRadContextMenuEx_OnOpening(object? sender, RadRoutedEventArgs e)
        {
            // The artist menu is rebuilt each time it opens, wired to ArtistRadMenuItem_OnClick.
            MenuBuilder.BuildArtistsMenu((RadContextMenu)e.Source, ArtistRadMenuItem_OnClick, false, true);
        }

        /// <summary>
        /// Checking or unchecking the toggle reloads the artist stored by the last Refresh call and
        /// rebinds the list.
        /// </summary>
        private async void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            await _vm.Refresh(_vm.ActiveId);
            lb.ItemsSource = _vm.Artists;
        }

        private async void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            await _vm.Refresh(_vm.ActiveId);
            lb.ItemsSource = _vm.Artists;
        }
    }
}
