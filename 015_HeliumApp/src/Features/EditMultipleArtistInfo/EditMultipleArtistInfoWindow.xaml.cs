/*
 * Runs a modal window for editing several artists at once, entered through the static method,
 * which creates the window with its artist list and shows it as a dialog. The constructor wires
 * the view model's callback actions to handlers here, so the view model drives selection,
 * progress, header text and view state. On load, the artists are sorted and handed to the view
 * model. Each selection change commits the edited content of the artist being left into the view
 * model's DownloadedResults cache, keyed by artist ID, and then loads the new artist from that
 * cache or fresh. On close, the handlers are detached and window layout is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Features.EditMultipleArtistInfo
{
    public partial class EditMultipleArtistInfoWindow
    {
        /// <summary>
        /// Set through the object initializer, which runs after the constructor, so it is first
        /// read in the Loaded handler rather than in the constructor.
        /// </summary>
        private List<HeliumArtist> Payload { get; init; }

        /// <summary>
        /// Shows the upgrade dialog and opens nothing when the premium check fails; otherwise it
        /// blocks in ShowDialog until the window closes, and the dialog result is not passed back
        /// to the caller.
        /// </summary>
        public static void EditMultipleArtistInfoSync(List<HeliumArtist> artists)
        {
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                PremiumVersionWindow.UpgradeVersionWindow.ShowUpgradeVersionDialog();
                return;
            }
            new EditMultipleArtistInfoWindow { Payload = artists }.ShowDialog();
        }

        public EditMultipleArtistInfoWindow()
        {
            InitializeComponent();
            // AutomationManager is static, so this mode setting is not limited to this window.
            AutomationManager.AutomationMode = AutomationMode.Disabled;
            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
            // Every subscription made here is removed again in ImBaseWindow_Closed; a handler
            // added here needs a matching removal there.
            _vm.RefreshSelectedArtistAction += OnRefreshSelectedArtist;
            _vm.SetProgressAction += OnSetProgress;
            _vm.CloseWindowAction += OnCloseWindow;
            _vm.SelectNextAction += OnSelectNext;
            _vm.SelectPreviousAction += OnSelectPrevious;
            _vm.SelectNextSelectedAction += OnSelectNextSelected;
            _vm.SelectPreviousSelectedAction += OnSelectPreviousSelected;
            _vm.CacheCurrentArtistWithPictureAction += OnCacheCurrentArtistWithPicture;
            _vm.ChangeViewStateAction += UpdateUi;
            _vm.UpdateHeaderAction += OnUpdateHeader;
            _vm.CheckForChangesBeforeSaveAction += CheckForChangesBeforeSave;
            _vm.ToggleSelectedAction += OnToggleSelected;
            TotalProgressRing.ToggleSubtitle(true);
            PictureFilterUserControl.FilterChanged += OnPictureFilterChanged;
            // Restores the left column width that the Closed handler saves into the same global
            // setting.
            LeftCd.Width = new GridLength(HeliumGlobal.Instance.EditMartLsbWidth);
            _vm.DiscogsArtistControl = DiscogsArtistControl;
        }

        private void OnRefreshSelectedArtist()
        {
            // Nothing is refreshed when no artist is selected or the artist has no cached entry;
            // the list is disabled while the edit control is filled from the cache and enabled
            // again afterwards.
            var selTrack = ArtistsRadListBox.SelectedItem as HeliumArtist;
            if (selTrack == null)
            {
                return;
            }
            if (_vm.DownloadedResults.TryGetValue(selTrack.ArtistId, out var content))
            {
                ArtistsRadListBox.IsEnabled = false;
                EditArtistControl.SetFromCacheData(selTrack, content);
                ArtistsRadListBox.IsEnabled = true;
            }
        }

        private void OnSetProgress(int current, int total)
        {
            TotalProgressRing.UpdateProgress(current, total);
            // The subtitle adds one to current, so the first item (current 0 of 5) reads
            // "Downloading 1/5", while the ring gets the raw values.
            TotalProgressRing.SetSubtitleText($"Downloading {current + 1}/{total}");
        }

        private void OnCloseWindow()
        {
            // A completed run closes with true; Close_Click closes with false.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Created during field initialization, before the constructor body runs, so the
        /// subscriptions there always find an instance.
        /// </summary>
        private readonly EditMultipleArtistInfoViewModel _vm = new();

        private void OnSelectNext()
        {
            int index = ArtistsRadListBox.SelectedIndex;
            // Stays put on the last item; with no selection (index -1) it moves to index 0, even
            // when the list has a single artist.
            if (index < _vm.DisplayArtists.Count - 1)
            {
                ArtistsRadListBox.SelectedIndex = index + 1;
            }
        }

        private void OnSelectPrevious()
        {
            int index = ArtistsRadListBox.SelectedIndex;
            // Does nothing at the first item or when nothing is selected.
            if (index > 0)
            {
                ArtistsRadListBox.SelectedIndex = index - 1;
            }
        }

        private void OnSelectNextSelected()
        {
            int currentIndex = ArtistsRadListBox.SelectedIndex;
            int nextIndex = _vm.GetNextSelectedIndex(currentIndex);
            // A result of -1 from the view model leaves the current selection unchanged.
            if (nextIndex != -1) ArtistsRadListBox.SelectedIndex = nextIndex;
        }

        private void OnSelectPreviousSelected()
        {
            int currentIndex = ArtistsRadListBox.SelectedIndex;
            int prevIndex = _vm.GetPreviousSelectedIndex(currentIndex);
            if (prevIndex != -1) ArtistsRadListBox.SelectedIndex = prevIndex;
        }

        private void OnCacheCurrentArtistWithPicture(string cacheImage)
        {
            // Overwrites any cached entry for the artist with the editor's current content plus
            // the given image, and flags the artist as changed so it counts as edited.
            if (ArtistsRadListBox.SelectedItem is HeliumArtist currentArtist)
            {
                var currentContent = EditArtistControl.GetContentData(false, cacheImage);
                currentContent.ImageSource = cacheImage;
                currentArtist.IsChanged = true;
                _vm.DownloadedResults[currentArtist.ArtistId] = currentContent;
            }
        }

        private void OnUpdateHeader()
        {
            int selectedCount = _vm.DisplayArtists.Count(x => x.IsSelected);
            // For example, 12 shown artists with 3 flagged IsSelected produce "..., 12
            // <ArtistsShown>, 3 artists selected."
            Header = $"{TranslationHelper.GetString("EditMultipleArtists")}, {_vm.DisplayArtists.Count} {TranslationHelper.GetString("ArtistsShown")}, {selectedCount} artists selected.";
        }

        private void OnToggleSelected()
        {
            if (ArtistsRadListBox.SelectedItem is HeliumArtist selectedItem)
            {
                // Flips the flag on the highlighted artist only; it is unrelated to which item the
                // list box has selected.
                selectedItem.IsSelected = !selectedItem.IsSelected;
            }
        }

        private void OnPictureFilterChanged()
        {
            _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
        }

        #region Helper methods

        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the drop-down button that owns the clicked menu item; a click whose source is
            // not a RadMenuItem inside a RadDropDownButton is ignored.
            var ddb = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            if (ddb != null) ddb.IsOpen = false;
        }

        private void MenuBase_OnItemClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var ddb = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            if (ddb != null) ddb.IsOpen = false;
        }

        private void UpdateUi(EditArtistsViewStates state)
        {
            // Each known state makes exactly one of EditGrid, ProgressGrid, DiscogsArtistControl
            // and LoadingGrid visible, and only Editing shows the top toolbar; an unknown state
            // leaves the layout untouched.
            switch (state)
            {
                case EditArtistsViewStates.Editing:
                    TopToolbar.Visibility = Visibility.Visible;
                    EditGrid.Visibility = Visibility.Visible;
                    ProgressGrid.Visibility = Visibility.Collapsed;
                    DiscogsArtistControl.Visibility = Visibility.Collapsed;
                    BottomToolbar.Visibility = Visibility.Visible;
                    LoadingGrid.Visibility = Visibility.Collapsed;
                    break;
                case EditArtistsViewStates.Downloading:
                    TopToolbar.Visibility = Visibility.Collapsed;
                    EditGrid.Visibility = Visibility.Collapsed;
                    ProgressGrid.Visibility = Visibility.Visible;
                    DiscogsArtistControl.Visibility = Visibility.Collapsed;
                    BottomToolbar.Visibility = Visibility.Visible;
                    LoadingGrid.Visibility = Visibility.Collapsed;
                    break;
                case EditArtistsViewStates.SelectResult:
                    TopToolbar.Visibility = Visibility.Collapsed;
                    EditGrid.Visibility = Visibility.Collapsed;
                    ProgressGrid.Visibility = Visibility.Collapsed;
                    DiscogsArtistControl.Visibility = Visibility.Visible;
                    BottomToolbar.Visibility = Visibility.Collapsed;
                    LoadingGrid.Visibility = Visibility.Collapsed;
                    break;
                case EditArtistsViewStates.Saving:
                    // Hides and clears the subtitle so the "Downloading n/m" text from
                    // OnSetProgress does not remain during saving; nothing in this state turns it
                    // back on.
                    TotalProgressRing.ToggleSubtitle(false);
                    TotalProgressRing.SubtitleTb.Text = string.Empty;
                    TopToolbar.Visibility = Visibility.Collapsed;
                    EditGrid.Visibility = Visibility.Collapsed;
                    ProgressGrid.Visibility = Visibility.Visible;
                    DiscogsArtistControl.Visibility = Visibility.Collapsed;
                    BottomToolbar.Visibility = Visibility.Visible;
                    LoadingGrid.Visibility = Visibility.Collapsed;
                    break;
                case EditArtistsViewStates.Loading:
                    TopToolbar.Visibility = Visibility.Collapsed;
                    EditGrid.Visibility = Visibility.Collapsed;
                    ProgressGrid.Visibility = Visibility.Collapsed;
                    DiscogsArtistControl.Visibility = Visibility.Collapsed;
                    BottomToolbar.Visibility = Visibility.Collapsed;
                    LoadingGrid.Visibility = Visibility.Visible;
                    break;
                default:
                    // do nothing
                    return;
            }
        }

        private async Task PopulateAsync(List<HeliumArtist> artists)
        {
            // The view model receives the artists ordered by ArtistName, and the first item is
            // requested once population has finished.
            var listOfArtists = artists.OrderBy(x => x.ArtistName).ToList();
            await _vm.Populate(listOfArtists);
            ArtistsRadListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Commits edits of the artist that is still selected, since the selection-change handler
        /// only commits the artist being left. It returns early with no selection, a non-artist
        /// item, or while InitialData is still null.
        /// </summary>
        public void CheckForChangesBeforeSave()
        {
            if (ArtistsRadListBox.SelectedItem == null) return;
            HeliumArtist? selitm = ArtistsRadListBox.SelectedItem as HeliumArtist;
            if (selitm == null) return;
            if (EditArtistControl.ViewModel.InitialData == null)
            {
                // still in loading phase
                return;
            }

            string existingImageFilename = string.Empty;
            // Carries over any image already cached for the artist so that rebuilding the content
            // does not drop it; with no cache entry the image name stays empty.
            if (_vm.DownloadedResults.TryGetValue(selitm.ArtistId, out var oac))
            {
                existingImageFilename = oac.ImageSource;
            }

            var newContent = EditArtistControl.GetContentData(true, existingImageFilename);
            // Unchanged edits are not cached and do not mark the artist as changed.
            if (!EditArtistControl.ViewModel.InitialData.Equals(newContent))
            {
                _vm.DownloadedResults[selitm.ArtistId] = newContent;
                selitm.IsChanged = true;
            }
        }

        #endregion

        #region Eventhandlers

        private async void ArtistsRadListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selitm = ArtistsRadListBox.SelectedItem;
            HeliumArtist? curItem = selitm as HeliumArtist;
            if (curItem == null) return;
            // Only a change that removes exactly one item commits the previous artist; the first
            // selection (nothing removed) skips straight to loading.
            if (e.RemovedItems is { Count: 1 })
            {
                bool save = false;
                // The flag passed to GetContentData is true only when keyboard focus is on the
                // list box itself at the time of the change.
                if (Keyboard.FocusedElement is RadListBox)
                {
                    save = true;
                }

                selitm = e.RemovedItems[0];
                // save previous
                HeliumArtist? prevItm = selitm as HeliumArtist;
                // A null InitialData means the editor had not finished loading the previous
                // artist, so there is nothing to compare and no commit happens.
                if (prevItm != null && EditArtistControl.ViewModel.InitialData != null)
                {
                    // plan save only when data is changed
                    string currentImgFile = string.Empty;
                    if (_vm.DownloadedResults.TryGetValue(prevItm.ArtistId, out var curc))
                    {
                        currentImgFile = curc.ImageSource;
                    }

                    var newContent = EditArtistControl.GetContentData(save, currentImgFile);
                    if (!EditArtistControl.ViewModel.InitialData.Equals(newContent))
                    {
                        // Both branches store the new content under the previous artist's ID, copy
                        // its Country to the matching DisplayArtists entry and flag the artist as
                        // changed.
                        if (_vm.DownloadedResults.ContainsKey(prevItm.ArtistId))
                        {
                            _vm.DownloadedResults[prevItm.ArtistId] = newContent;
                            _vm.DownloadedResults[prevItm.ArtistId].Country = newContent.Country;

                            var arc = _vm.DisplayArtists.FirstOrDefault(x => x.ArtistId == prevItm.ArtistId);
                            if (arc != null)
                            {
                                arc.Country = newContent.Country;
                            }
                            
                            prevItm.IsChanged = true;
                        }
                        else
                        {
                            _vm.DownloadedResults[prevItm.ArtistId] = newContent;
                            _vm.DownloadedResults[prevItm.ArtistId].Country = newContent.Country;

                            var arc = _vm.DisplayArtists.FirstOrDefault(x => x.ArtistId == prevItm.ArtistId);
                            if (arc != null)
                            {
                                arc.Country = newContent.Country;
                            }

                            prevItm.IsChanged = true;
                        }
                    }
                }
            }

            // A cached entry takes priority, so edits made earlier in this session are shown again
            // instead of being reloaded by ID.
            if (_vm.DownloadedResults.TryGetValue(curItem.ArtistId, out var currentArtist))
            {
                EditArtistControl.SetFromCacheData(curItem, currentArtist);
            }
            else
            {
                await EditArtistControl.Populate(curItem.ArtistId);
            }

            // Assigned only after the editor has been filled, whether from the cache or from the
            // awaited Populate call.
            _vm.SelectedArtist = curItem;
        }
        
        private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the loading view and restores the window state stored under the type name,
            // before any artists are loaded.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                UpdateUi(EditArtistsViewStates.Loading);
                GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
            });

            await PopulateAsync(Payload);
            // The DataContext is assigned only after population has finished, and the editing view
            // follows it.
            DataContext = _vm;

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                UpdateUi(EditArtistsViewStates.Editing);
            });
        }

        private void ImBaseWindow_Closed(object? sender, WindowClosedEventArgs e)
        {
            // Mirrors the constructor's subscriptions one for one, then saves the window state and
            // the left column width that the constructor restores.
            _vm.RefreshSelectedArtistAction -= OnRefreshSelectedArtist;
            _vm.SetProgressAction -= OnSetProgress;
            _vm.CloseWindowAction -= OnCloseWindow;
            _vm.SelectNextAction -= OnSelectNext;
            _vm.SelectPreviousAction -= OnSelectPrevious;
            _vm.SelectNextSelectedAction -= OnSelectNextSelected;
            _vm.SelectPreviousSelectedAction -= OnSelectPreviousSelected;
            _vm.CacheCurrentArtistWithPictureAction -= OnCacheCurrentArtistWithPicture;
            _vm.ChangeViewStateAction -= UpdateUi;
            _vm.UpdateHeaderAction -= OnUpdateHeader;
            _vm.CheckForChangesBeforeSaveAction -= CheckForChangesBeforeSave;
            _vm.ToggleSelectedAction -= OnToggleSelected;
            PictureFilterUserControl.FilterChanged -= OnPictureFilterChanged;
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
            HeliumGlobal.Instance.EditMartLsbWidth = LeftCd.Width.Value;

        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The cancel path clears the view model's state and closes with false, unlike
            // OnCloseWindow, which closes with true.
            _vm.ClearStateData();
            DialogResult = false;
            Close();
        }

        #endregion

        private void ArtistsRadListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;
            // Space runs the view model's ToggleSelectedCommand only when focus is on the list box
            // or one of its items, and then marks the key handled so it goes no further; every
            // other key passes through.
            if (e.Key == Key.Space)
            {
                var focus = Keyboard.FocusedElement;
                if (focus is RadListBoxItem or RadListBox)
                {
                    _vm.ToggleSelectedCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }
    }
}
