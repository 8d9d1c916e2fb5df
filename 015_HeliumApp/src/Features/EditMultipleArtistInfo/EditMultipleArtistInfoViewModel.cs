/*
 * Drives a window for editing many artists at once: it lists the given artists, downloads details
 * for the selected ones from Discogs, and saves the results in one batch. Populate fills
 * SourceArtists, and FilterArtists builds DisplayArtists from it using the picture filter and the
 * selected-only flag. DownloadExecute walks the selected artists one at a time. Each artist is
 * matched by a stored Discogs id or by a name search, and the user picks a result when the match
 * is unclear. Downloaded data is kept in DownloadedResults, keyed by artist id, until
 * SaveCommandExecute writes it and closes the window through the view's callbacks.
 */
#nullable enable

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Converters;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Downloading.Discogs;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using System.Collections.ObjectModel;
using System.Threading;
using Telerik.Windows.Controls;

namespace Helium.App.Features.EditMultipleArtistInfo
{
    /// <summary>
    /// Holds no reference to its view. The view sets the Action properties and
    /// DiscogsArtistControl, and every callback is invoked with a null check, so an unset callback
    /// is skipped.
    /// </summary>
    public class EditMultipleArtistInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// A new source is created at the start of each download run. StopDownloadExecute cancels
        /// it, but the flag is only checked before each artist, so the artist being processed when
        /// Stop is pressed still finishes.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;
        private EditArtistsViewStates _viewState;
        private bool _selectedOnly;
        private bool _isDownloading;
        private ObservableCollection<Models.Types.HeliumArtist> _displayArtists;

        public DiscogsArtistResultUserControl DiscogsArtistControl { get; set; } = null!;
        public Action<EditArtistsViewStates> ChangeViewStateAction { get; set; } = null!;
        public Action CloseWindowAction { get; set; } = null!;
        public Action<int, int> SetProgressAction { get; set; } = null!;
        public Action RefreshSelectedArtistAction { get; set; } = null!;
        public Action SelectNextAction { get; set; } = null!;
        public Action SelectPreviousAction { get; set; } = null!;
        public Action SelectNextSelectedAction { get; set; } = null!;
        public Action SelectPreviousSelectedAction { get; set; } = null!;
        public Action UpdateHeaderAction { get; set; } = null!;
        public Action CheckForChangesBeforeSaveAction { get; set; } = null!;
        public Action ToggleSelectedAction { get; set; } = null!;
        public Action<string> CacheCurrentArtistWithPictureAction { get; set; } = null!;

        private string NoArtistImage { get; set; } = null!;
        public List<Models.Types.HeliumArtist> SourceArtists { get; set; } = null!;
        /// <summary>
        /// Holds one entry per artist id that downloaded successfully. A second download of the
        /// same artist replaces its entry. Only artists with an entry are passed to the save.
        /// </summary>
        public Dictionary<int, OriginalArtistContents> DownloadedResults = new Dictionary<int, OriginalArtistContents>();

        /// <summary>
        /// Raises no property-change notification. Instead, each assignment is forwarded to the
        /// view through ChangeViewStateAction.
        /// </summary>
        public EditArtistsViewStates ViewState
        {
            get => _viewState;
            set
            {
                _viewState = value;
                ChangeViewStateAction?.Invoke(_viewState);
            }
        }

        /// <summary>
        /// Setting this rebuilds DisplayArtists straight away, so the list switches between all
        /// artists and selected artists only.
        /// </summary>
        public bool SelectedOnly
        {
            get => _selectedOnly;
            set
            {
                _selectedOnly = value;
                OnPropertyChanged(() => SelectedOnly);
                FilterArtists();
            }
        }

        /// <summary>
        /// Every command's CanExecute reads this flag. Most commands are disabled while it is true,
        /// and StopDownloadCommand is enabled only while it is true.
        /// </summary>
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                _isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// Filtering replaces the whole collection rather than editing it. The setter therefore
        /// also refreshes the header, for example a selection count, for the new list.
        /// </summary>
        public ObservableCollection<Models.Types.HeliumArtist> DisplayArtists
        {
            get { return _displayArtists; }
            set
            {
                _displayArtists = value;
                OnPropertyChanged(() => DisplayArtists);
                UpdateHeaderAction?.Invoke();
            }
        }

        public Models.Types.HeliumArtist? SelectedArtist { get; set; }

        public RelayCommand SelectAllCommand { get; set; } = null!;
        public RelayCommand SelectNoneCommand { get; set; } = null!;
        public RelayCommand SelectAllWithoutPicturesCommand { get; set; } = null!;
        public RelayCommand DownloadCommand { get; set; } = null!;
        public RelayCommand StopDownloadCommand { get; set; } = null!;
        public RelayCommand SaveCommand { get; set; } = null!;
        public RelayCommand SelectNextCommand { get; set; } = null!;
        public RelayCommand SelectPreviousCommand { get; set; } = null!;
        public RelayCommand SelectNextSelectedCommand { get; set; } = null!;
        public RelayCommand SelectPreviousSelectedCommand { get; set; } = null!;
        public RelayCommand SelectCustomCommand { get; set; } = null!;
        public RelayCommand SelectionChangedCommand { get; set; } = null!;
        public RelayCommand ToggleSelectedCommand { get; set; } = null!;
        
        private IEventAggregator EventAggregator { get; }
        private IImLog Log { get; }
        private IFromGenerator FromGenerator { get; }
        private IConnectionProps ConnectionProps { get; }
        private IArtistViewBusiness ArtistViewBusiness { get; }
        private IPictureCache PictureCache { get; }
        private ITagToString TagToString { get; }
        private IHeliumArtistCache ArtistCache { get; }

        /// <summary>
        /// Dependencies come from the service locator, not from constructor parameters. The Resolve
        /// results are marked non-null, so a missing registration surfaces later as a null
        /// reference on first use.
        /// </summary>
        public EditMultipleArtistInfoViewModel()
        {
            EventAggregator = ServiceLocator.Instance.EventAggregator;
            Log = ServiceLocator.Instance.Log;
            FromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>()!;
            ConnectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>()!;
            ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
            PictureCache = ServiceLocator.Instance.Resolve<IPictureCache>()!;
            TagToString = ServiceLocator.Instance.Resolve<ITagToString>()!;
            ArtistCache = ServiceLocator.Instance.ArtistCache;

            SelectAllCommand = new RelayCommand(SelectAllExecute, 
                () => { return !IsDownloading; });

            SelectNoneCommand = new RelayCommand(SelectNoneExecute, 
                () => { return !IsDownloading; });

            SelectAllWithoutPicturesCommand = new RelayCommand(SelectAllWithoutPicturesExecute, 
                () => { return !IsDownloading; });
            
            DownloadCommand = new RelayCommand(DownloadExecute, 
                () => { return !IsDownloading; });

            StopDownloadCommand = new RelayCommand(StopDownloadExecute, 
                () => { return IsDownloading; });
            
            SaveCommand = new RelayCommand(SaveCommandExecute, 
                () => { return !IsDownloading; });

            SelectCustomCommand = new RelayCommand(SelectCustomCommandExecute, 
                () => { return !IsDownloading; });

            SelectNextCommand = new RelayCommand(_ =>
            {
                SelectNextAction?.Invoke();
            }, 
                () => { return !IsDownloading; });

            SelectPreviousCommand = new RelayCommand(_ =>
            {
                SelectPreviousAction?.Invoke();
            }, 
                () => { return !IsDownloading; });

            SelectNextSelectedCommand = new RelayCommand(_ =>
            {
                SelectNextSelectedAction?.Invoke();
            }, 
                () => { return !IsDownloading; });

            SelectPreviousSelectedCommand = new RelayCommand(_ =>
            {
                SelectPreviousSelectedAction?.Invoke();
            }, 
                () => { return !IsDownloading; });

            // SelectionChangedCommand and ToggleSelectedCommand have no CanExecute, so they stay
            // usable during a download.
            SelectionChangedCommand = new RelayCommand(OnSelectionChanged);

            ToggleSelectedCommand = new RelayCommand(_ =>
            {
                ToggleSelectedAction?.Invoke();
            });

            // This subscription stays active until ClearStateData removes it, which happens after
            // a save.
            EventAggregator.Subscribe<EditArtistPictureChangedEvent>(OnEditArtistPictureChanged);
        }
        
        /// <summary>
        /// Scans forward from the item after currentIndex for the next selected artist, returning
        /// -1 if none is found. Example: with selection flags [true, false, false, true], index 0
        /// gives 3, and index 3 gives -1 because the early check fails.
        /// </summary>
        public int GetNextSelectedIndex(int currentIndex)
        {
            if (currentIndex + 1 >= DisplayArtists.Count) return -1;

            for (var index = currentIndex + 1; index < DisplayArtists.Count; index++)
            {
                if (!DisplayArtists[index].IsSelected) continue;

                return index;
            }

            return -1;
        }

        /// <summary>
        /// Mirrors GetNextSelectedIndex, scanning backwards. With flags [true, false, true], index
        /// 2 gives 0, and index 0 gives -1 straight away.
        /// </summary>
        public int GetPreviousSelectedIndex(int currentIndex)
        {
            if (currentIndex - 1 < 0) return -1;
            
            for (var index = currentIndex - 1; index >= 0; index--)
            {
                if (!DisplayArtists[index].IsSelected) continue;
                
                return index;
            }
            
            return -1;
        }

        /// <summary>
        /// Marks every artist as selected and flags it as already downloaded when its id is among
        /// the items that have a stored Discogs artist id. Any blank ArtistIdSearch is then filled
        /// by a lookup for each artist in turn, one after another. The list is filtered only after
        /// all the lookups finish.
        /// </summary>
        public async Task Populate(List<Models.Types.HeliumArtist> artists)
        {
            var businessItems = GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator);
            var downloadedIds = await businessItems.GetIdItemsForType(PluginExternalIds.DiscogsArtistId);
            
            // The default artist image path is stored here because DownloadExecute later uses it
            // in place of blank thumbnails.
            NoArtistImage = DefaultImageProvider.GetDefaultImagePath(ImageCacheType.Artist);

            Log.Debug($"EditMart: Populate view");
            SourceArtists = artists;

            foreach (var heliumArtist in SourceArtists)
            {
                heliumArtist.IsSelected = true;
                heliumArtist.IsDownloaded = downloadedIds.ContainsKey(heliumArtist.ArtistId);

                if (string.IsNullOrWhiteSpace(heliumArtist.ArtistIdSearch))
                {
                    heliumArtist.ArtistIdSearch = await GeneralAppHelpers
                       .GetDiscogsArtistId(heliumArtist.ArtistId);
                }
            }

            FilterArtists();
        }

        /// <summary>
        /// Returns early before Populate has run. The picture filter is combined with the
        /// SelectedOnly flag, and a PictureFilter value that matches no case leaves DisplayArtists
        /// unchanged.
        /// </summary>
        private void FilterArtists()
        {
            if (SourceArtists is null) return;
            
            switch(PictureFilter)
            {
                case PictureFilters.None:
                    DisplayArtists = SelectedOnly 
                        ? SourceArtists.Where(x => x.IsSelected).ToObservableCollection() 
                        : SourceArtists.ToObservableCollection();
                    break;
                case PictureFilters.Pictures:
                    DisplayArtists = SelectedOnly 
                        ? SourceArtists.Where(x => !ArtistHasNoPicture(x.ArtistPicturePath) && x.IsSelected).ToObservableCollection() 
                        : SourceArtists.Where(x => !ArtistHasNoPicture(x.ArtistPicturePath)).ToObservableCollection();
                    break;
                case PictureFilters.NoPictures:
                    DisplayArtists = SelectedOnly 
                        ? SourceArtists.Where(x => ArtistHasNoPicture(x.ArtistPicturePath) && x.IsSelected).ToObservableCollection() 
                        : SourceArtists.Where(x => ArtistHasNoPicture(x.ArtistPicturePath)).ToObservableCollection();
                    break;
            }
        }
        
        /// <summary>
        /// Returns the processed artist, or null after three failed attempts or on any exception.
        /// After each failed attempt it waits delayTimes[retryCount] with the count already
        /// incremented: 3500, 5000 and then 8000 ms, followed by a final 500 ms before returning
        /// null.
        /// </summary>
        private async Task<PluginArtist?> DownloadArtistInfoByDiscogsId(string discogsId, int artistId, DiscogsArtistService artistService)
        {
            int retryCount = 0;
            var delayTimes = new List<int> { 1000, 3500, 5000, 8000 };

            try
            {
                while (retryCount < 3)
                {
                    await artistService.DownloadArtistById(discogsId);
                    var resultItem = artistService.ExactArtistResponse;
                    if (resultItem is not null)
                    {
                        // Replaces the downloaded id with the local artist id, so the result is
                        // tied to the local artist.
                        resultItem.Id = artistId;

                        if (HeliumGlobal.Instance.ResolveDiscogsLinks)
                        {
                            resultItem.Biography = await GeneralAppHelpers
                                .ResolveDiscogsUrlsFromBio(resultItem.Biography);
                        }
                        
                        resultItem.Biography = GeneralAppHelpers.RemoveHtmlFormattingIfNeeded(resultItem.Biography);

                        // The group flag is only ever raised here, never cleared. An artist counts
                        // as a group when Discogs says so, when it lists more than one member, or
                        // when ParseIsGroupFromBornName decides so from the born name.
                        if (resultItem.IsGroup is false)
                        {
                            resultItem.IsGroup = resultItem.GroupMembers!.Count > 1;

                            if (resultItem.IsGroup is false)
                            {
                                resultItem.IsGroup = GeneralAppHelpers
                                    .ParseIsGroupFromBornName(resultItem.BornName);
                            }
                        }
                        
                        // A date parsed from the biography overwrites the formed year, month and
                        // day even when Discogs already supplied values.
                        var bornDate = GeneralAppHelpers.ParseBornDateFromBio(resultItem.Biography);
                        if (bornDate.HasValue)
                        {
                            resultItem.Formed = bornDate.Value.Year;
                            resultItem.FormedMonth = bornDate.Value.Month;
                            resultItem.FormedDay = bornDate.Value.Day;
                        }

                        // The country is filled from the biography text only when Discogs left it
                        // empty.
                        if (string.IsNullOrEmpty(resultItem.Country) is true)
                        {
                            resultItem.Country = CountryExtractor.ExtractFirstCountry(resultItem.Biography);
                        }

                        return resultItem;
                    }

                    retryCount++;
                    await Task.Delay(TimeSpan.FromMilliseconds(delayTimes[retryCount]));
                }

                await Task.Delay(500);
                return default;
            }
            catch 
            {
                return default;
            }
        }

        /// <summary>
        /// An async void command handler that processes the selected artists strictly one after
        /// another. Progress counts only selected artists: with 3 selected, the reports are 0/3,
        /// 1/3 and 2/3, each sent before that artist is processed.
        /// </summary>
        private async void DownloadExecute(object param)
        {
            Log.Debug($"DownloadExecute: OverwritePics: {HeliumGlobal.Instance.EditMartOverwritePictures}");

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                ChangeViewStateAction?.Invoke(EditArtistsViewStates.Downloading);
            });

            _cancellationTokenSource = new CancellationTokenSource();
            bool refreshSelectedNeeded = false;
            var artistService = new DiscogsArtistService(null);
            int iterator = 0;
            // The total is fixed before the loop, so later selection changes do not alter it.
            int maxItems = SourceArtists.Count(x => x.IsSelected);

            foreach (var artist in SourceArtists)
            {
                if (artist.IsSelected is false) continue;

                if (_cancellationTokenSource.IsCancellationRequested) //Stop downloading
                {
                    break;
                }

                // The counter is copied because the lambda may run later on the UI thread, after
                // iterator has moved on.
                var localIterator = iterator;
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    IsDownloading = true;
                    SetProgressAction?.Invoke(localIterator, maxItems);
                });

                // When the artist on show in the editor is downloaded, this is remembered so its
                // picture and country can be refreshed after the loop.
                if (artist.ArtistId == SelectedArtist?.ArtistId)
                {
                    refreshSelectedNeeded = true;
                }

                var discogsId = await GeneralAppHelpers
                    .GetDiscogsArtistId(artist.ArtistId);

                // A stored Discogs id is used directly. Without one, the artist is searched by
                // name, passing the take-first-match setting.
                if (string.IsNullOrWhiteSpace(discogsId) is false)
                {
                    await DownloadArtistMatch(discogsId, artist, artistService);
                }
                else
                {
                    var artistResults = await artistService.GetArtists(
                        artist.ArtistName, 0, HeliumGlobal.Instance.EditMartTakeFirstMatchByName);

                    foreach (var result in artistResults)
                    {
                        // Blank thumbnails, and those ending in the spacer image, are swapped for
                        // the default artist image before the results are shown.
                        var containsSpacer = result.ThumbnailUrl?.EndsWith("spacer.gif",
                            StringComparison.CurrentCultureIgnoreCase) is true;

                        if (string.IsNullOrWhiteSpace(result.ThumbnailUrl) || containsSpacer)
                        {
                            result.ThumbnailUrl = NoArtistImage;
                        }
                    }

                    // Exactly one result is downloaded without asking. Zero or several results go
                    // to the selection control.
                    if (artistResults is not null && artistResults.Count == 1)
                    {
                        var result = artistResults[0];
                        await DownloadArtistMatch(result.Id.ToString(), artist, artistService);
                    }
                    else
                    {
                        // With no results, the search is repeated once after 500 ms. Whatever
                        // comes back, even an empty list, is still shown to the user.
                        if (artistResults.Count is 0) //retry one time
                        {
                            await Task.Delay(500);
                            artistResults = await artistService.GetArtists(artist.ArtistName, 0, HeliumGlobal.Instance.EditMartTakeFirstMatchByName);
                        }

                        // Switches the view to result selection and fills the control on the
                        // dispatcher. The loop then waits for the user's button click.
                        await GeneralAppHelpers.CurrentDispatcher.InvokeAsync(async () =>
                        {
                            ChangeViewStateAction?.Invoke(EditArtistsViewStates.SelectResult);
                            await DiscogsArtistControl.PopulateAsync(artistResults, artist.ArtistName, artist.ArtistId);
                        });

                        var returnText = await DiscogsArtistControl.WaitForButtonClickAsync();

                        // Cancel-all ends the whole run. Any other button, or OK with no selected
                        // id, skips only this artist.
                        if (returnText.Equals("CancelAllButton"))
                        {
                            break;
                        }

                        if (returnText.Equals("OkButton") &&
                            string.IsNullOrEmpty(DiscogsArtistControl.GetSelectedId()) is false)
                        {
                            await DownloadArtistMatch(DiscogsArtistControl.GetSelectedId(), artist, artistService);
                        }

                        GeneralAppHelpers.InvokeOnUiThread(() =>
                        {
                            ChangeViewStateAction?.Invoke(EditArtistsViewStates.Downloading);
                        });
                    }
                }

                iterator++;
            }

            // Copies the downloaded picture and country into the displayed item for the selected
            // artist, if a download for it succeeded. The view is then asked to refresh.
            if (refreshSelectedNeeded is true)
            {
                var artist = DisplayArtists.FirstOrDefault(x => x.ArtistId == SelectedArtist!.ArtistId);
                if (artist is not null && DownloadedResults.TryGetValue(SelectedArtist!.ArtistId, out var originalArtist))
                {
                    artist.ArtistPicturePath = originalArtist.ImageSource;
                    artist.Country = originalArtist.Country;
                }

                RefreshSelectedArtistAction?.Invoke();
            }

            ChangeViewStateAction?.Invoke(EditArtistsViewStates.Editing);
            IsDownloading = false;
        }

        /// <summary>
        /// Downloads one artist by Discogs id and records the result. On failure nothing changes,
        /// so the artist keeps its old data and is not marked changed.
        /// </summary>
        private async Task DownloadArtistMatch(string discogsId, Models.Types.HeliumArtist artist,
            DiscogsArtistService artistService)
        {
            var downloadedArtist = await DownloadArtistInfoByDiscogsId(discogsId, artist.ArtistId, artistService);
            
            if (downloadedArtist is not null)
            {
                await MergeRelations(downloadedArtist, artist.ArtistId);

                // The stored contents are built with the overwrite-pictures setting and the
                // artist's current picture path, so they can decide which image to save. This
                // happens before the path below is replaced.
                DownloadedResults[artist.ArtistId] = downloadedArtist.ToOriginalArtistContents(HeliumGlobal.Instance.EditMartOverwritePictures,
                    artist.ArtistPicturePath, Log);

                // The list item now shows the downloaded image name. The saved image, though,
                // comes from ImageSource in DownloadedResults.
                artist.ArtistPicturePath = downloadedArtist.ImageName;
                var test = DownloadedResults[artist.ArtistId];
                Log.Debug($"EMART downloaded picture: {artist.ArtistPicturePath} for {artist.ArtistName}, cacheName: {test.ImageSource}");

                artist.IsChanged = true;
                artist.Country = downloadedArtist.Country;
            }
        }

        /// <summary>
        /// Any relation list that the download left null or empty is filled from the relations
        /// already stored for the artist, so they are kept rather than wiped. Lists Discogs did
        /// return are left as they are.
        /// </summary>
        private async Task MergeRelations(PluginArtist originalArtist, int artistId)
        {
            if (originalArtist.Akas is null || originalArtist.Akas.Count == 0)
                originalArtist.Akas = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Aka));

            if (originalArtist.GroupMembers is null || originalArtist.GroupMembers.Count == 0)
                originalArtist.GroupMembers = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.GroupMembers));

            if (originalArtist.MemberOf is null || originalArtist.MemberOf.Count == 0)
                originalArtist.MemberOf = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.MemberOf));

            if (originalArtist.SimilarArtists is null || originalArtist.SimilarArtists.Count == 0)
                originalArtist.SimilarArtists = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Similar));

            if (originalArtist.InfluencedBy is null || originalArtist.InfluencedBy.Count == 0)
                originalArtist.InfluencedBy = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.InfluencedBy));

            if (originalArtist.Followers is null || originalArtist.Followers.Count == 0)
                originalArtist.Followers = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Followers));

            if (originalArtist.SeeAlso is null || originalArtist.SeeAlso.Count == 0)
                originalArtist.SeeAlso = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.SeeAlso));

            if (originalArtist.PerformedSongsBy is null || originalArtist.PerformedSongsBy.Count == 0)
                originalArtist.PerformedSongsBy = (await ArtistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.PerformedSongsBy));
        }

        /// <summary>
        /// Changes only the artists currently displayed, so artists hidden by a filter keep their
        /// selection state.
        /// </summary>
        private void SelectAllExecute(object param)
        {
            foreach (var item in DisplayArtists)
            {
                item.IsSelected = true;
            }

            UpdateHeaderAction?.Invoke();
        }

        private void SelectNoneExecute(object param)
        {
            foreach (var item in DisplayArtists)
            {
                item.IsSelected = false;
            }

            UpdateHeaderAction?.Invoke();
        }

        /// <summary>
        /// A picture counts as missing when the path is null or empty, or when it ends with the
        /// default no-artist image name, ignoring case.
        /// </summary>
        private static bool ArtistHasNoPicture(string picture)
        {
            return string.IsNullOrEmpty(picture) is true ||
                picture.EndsWith("no-artist.jpg", StringComparison.CurrentCultureIgnoreCase) is true;
        }

        /// <summary>
        /// Selects displayed artists without a picture and deselects all the others, rather than
        /// adding to the current selection.
        /// </summary>
        private void SelectAllWithoutPicturesExecute(object param)
        {
            foreach (var item in DisplayArtists)
            {
                item.IsSelected = ArtistHasNoPicture(item.ArtistPicturePath);
            }

            UpdateHeaderAction?.Invoke();
        }

        /// <summary>
        /// Clears the displayed selection, then selects the artists that lack every field ticked in
        /// the dialog, since the conditions are combined with AND. Example: ticking BornName and
        /// Country selects only artists where both are blank. Ticking nothing selects every
        /// displayed artist.
        /// </summary>
        private void SelectCustomCommandExecute(object param)
        {
            var selection = SelectCustomWindow.CustomSelection();
            if (selection.Cancel is true) return;

            foreach (var item in DisplayArtists)
            {
                item.IsSelected = false;
            }

            // The query is lazy, so it runs only in the final loop, after all the chosen filters
            // have been applied.
            var matches = DisplayArtists.Select(a => a);

            if (selection.BornName is true)
            {
                matches = matches.Where(x => string.IsNullOrWhiteSpace(x.BornName));
            }

            if (selection.Country is true)
            {
                matches = matches.Where(x => string.IsNullOrWhiteSpace(x.Country));
            }

            if (selection.Webpage is true)
            {
                matches = matches.Where(x => string.IsNullOrWhiteSpace(x.ArtistUrl));
            }

            if (selection.ExternalId is true)
            {
                matches = matches.Where(x => string.IsNullOrWhiteSpace(x.ArtistIdSearch));
            }

            if (selection.Formed is true)
            {
                matches = matches.Where(x => x.Formed <= 0);
            }

            if (selection.Disbanded is true)
            {
                matches = matches.Where(x => x.Disbanded <= 0);
            }

            if (selection.Biography is true)
            {
                matches = matches.Where(x => string.IsNullOrWhiteSpace(x.Biography));
            }

            if (selection.Picture is true)
            {
                matches = matches.Where(x => ArtistHasNoPicture(x.ArtistPicturePath));
            }

            if (selection.Downloaded is true)
            {
                matches = matches.Where(x => x.IsDownloaded is false);
            }

            foreach (var artist in matches)
            {
                artist.IsSelected = true;
            }

            UpdateHeaderAction?.Invoke();
        }

        private void StopDownloadExecute(object param)
        {
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Copies the picture through the picture manager, then updates the artist's path, rebuilds
        /// its image cache and points ArtistImage at the cache file. Returns the copied path, or
        /// empty when the input is empty, when access is denied or when the copy gives back an
        /// empty path.
        /// </summary>
        private string CopyAndCorrectPictureFile(string newPicture, Models.Types.HeliumArtist artist)
        {
            if (string.IsNullOrEmpty(newPicture) is false)
            {
                try
                {
                    newPicture = ServiceLocator.Instance.Resolve<IPictureManager>().CopyArtistPicture(newPicture, artist.ArtistName);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warning("Unable to update picture(0): " + ex.Message);
                    newPicture = string.Empty;
                }
                
                
                if (string.IsNullOrEmpty(newPicture)) return string.Empty;
                                
                artist.ArtistPicturePath = newPicture;
                PictureCache.CreateImageCache(newPicture, artist.ArtistId, ImageCacheType.Artist);

                var newImagePath = PictureCache.GetPictureCacheFilename(artist.ArtistId, ImageCacheType.Artist);
                artist.ArtistImage = newImagePath;

                return newPicture;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Runs on the UI flow as async void. Missing countries are created first from the distinct
        /// downloaded values, before any artist is saved. Pictures are then copied for each
        /// downloaded artist, and the batch is saved with progress. Finally the state is cleared,
        /// the edit event is published and the window is closed.
        /// </summary>
        private async void SaveCommandExecute(object param)
        {
            CheckForChangesBeforeSaveAction?.Invoke();

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                ChangeViewStateAction?.Invoke(EditArtistsViewStates.Saving);
                SetProgressAction?.Invoke(0, 1);
            });

            var distinctCountries = DownloadedResults.Values.Select(x => x.Country).Distinct().ToList();
            await ArtistViewBusiness.CreateMissingCountries(distinctCountries);

            var saveCollection = new List<OriginalArtistContents>();

            foreach (var artist in SourceArtists)
            {
                // Artists are saved only if they have a downloaded result. Manual changes made
                // without a download are not part of this collection.
                if (DownloadedResults.TryGetValue(artist.ArtistId, out var contentItem) is true)
                {
                    contentItem.OriginalArtistId = artist.ArtistId;
                    contentItem.OriginalArtistName = artist.ArtistName;

                    // The picture copy runs synchronously on the dispatcher, because it updates
                    // artist properties that the view is bound to.
                    GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
                    {
                        contentItem.ImageSource = CopyAndCorrectPictureFile(contentItem.ImageSource, artist);
                    });

                    saveCollection.Add(contentItem);
                }
            }

            await ArtistViewBusiness.SaveAllArtistChanges(saveCollection, ArtistCache, UpdateSaveProgress);
            ClearStateData();
            await EventAggregator.PublishAsync(new MultipleArtistsEditedEvent());
            CloseWindowAction?.Invoke();
        }

        /// <summary>
        /// Save progress may be reported off the UI thread, so it is marshalled back before the
        /// view is updated.
        /// </summary>
        private void UpdateSaveProgress(int current, int total)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                SetProgressAction?.Invoke(current, total);
            });
        }
        
        /// <summary>
        /// Clears the changed and selected flags on all source artists and drops the
        /// picture-changed subscription. After this the view model stops reacting to picture edits.
        /// </summary>
        public void ClearStateData()
        {
            foreach (var heliumArtist in SourceArtists)
            {
                heliumArtist.IsChanged = false;
                heliumArtist.IsSelected = false;
            }

            EventAggregator.Unsubscribe<EditArtistPictureChangedEvent>(OnEditArtistPictureChanged);
        }

        /// <summary>
        /// Only updates the header when the selection parameter is an artist, ignoring other
        /// payloads.
        /// </summary>
        private void OnSelectionChanged(object? param)
        {
            if (param is not Models.Types.HeliumArtist)
                return;

            UpdateHeaderAction?.Invoke();
        }

        private PictureFilters _pictureFilter;
        /// <summary>
        /// Unlike SelectedOnly, this setter rebuilds the list before raising its change
        /// notification.
        /// </summary>
        public PictureFilters PictureFilter
        {
            get => _pictureFilter;
            set
            {
                _pictureFilter = value;
                
                FilterArtists();

                OnPropertyChanged(() => PictureFilter);
            }
        }

        /// <summary>
        /// Searches SourceArtists, not only the displayed ones, so the change applies even to
        /// filtered-out artists. It updates only the picture path, not DownloadedResults, and then
        /// hands the picture to the view for caching.
        /// </summary>
        private void OnEditArtistPictureChanged(EditArtistPictureChangedEvent data)
        {
            var artist = SourceArtists.FirstOrDefault(x => x.ArtistId == data.ArtistId);

            if (artist is not null)
            {
                artist.ArtistPicturePath = data.NewPicture;
                CacheCurrentArtistWithPictureAction?.Invoke(data.NewPicture);
            }
        }
    }
}
