/*
 * Holds the album search results for a download panel, scores each returned album against the
 * user's input, and exposes a filtered copy for display. PopulateFromItem compares an album's
 * title, artist and track count with DownloadInputHelper and sets the item's match state.
 * UpdateFilteredResults rebuilds FilteredAlbumResults from AlbumResults whenever SelectedFilter or
 * FilterText is set. Adding, clearing or rescoring results does not trigger it, so callers must
 * call it to refresh the view. PluginMergeMode is written through to HeliumGlobal.Instance on
 * every set. DownloadInputHelper must be set before PopulateFromItem reaches its comparisons.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    public class TeDownloadViewModel : ViewModelBase
    {
        private bool _detailsExpanded;
        private GlyphTypes _glyphType;

        public bool DetailsExpanded
        {
            get => _detailsExpanded;
            set
            {
                _detailsExpanded = value;
                OnPropertyChanged(() => DetailsExpanded);
                // Setting the flag also swaps the chevron, so the glyph follows the flag whenever
                // the flag is changed through this property.
                GlyphType = _detailsExpanded ? GlyphTypes.ChevronUp : GlyphTypes.ChevronDown;
            }
        }

        public GlyphTypes GlyphType
        {
            get => _glyphType;
            set
            {
                _glyphType = value;
                OnPropertyChanged(() => GlyphType);
            }
        }

        private DownloadInputHelper _downloadInputHelper;
        public DownloadInputHelper DownloadInputHelper
        {
            get => _downloadInputHelper;
            set
            {
                _downloadInputHelper = value;
                OnPropertyChanged(() => DownloadInputHelper);
            }
        }

        private PluginMergeMode _pluginMergeMode;
        public PluginMergeMode PluginMergeMode
        {
            get => _pluginMergeMode;
            set
            {
                _pluginMergeMode = value;
                OnPropertyChanged(() => PluginMergeMode);
                // Writes through to the shared global setting; the constructor reads the same
                // setting back when a new view model is created.
                HeliumGlobal.Instance.PluginMergeMode = _pluginMergeMode;
            }
        }

        private ObservableCollection<PluginTrackSearchResultUi> _albumResults = new ObservableCollection<PluginTrackSearchResultUi>();
        public ObservableCollection<PluginTrackSearchResultUi> AlbumResults
        {
            get => _albumResults;
            set
            {
                _albumResults = value;
                OnPropertyChanged(() => AlbumResults);
            }
        }

        private ObservableCollection<PluginTrackSearchResultUi> _filteredAlbumResults = new ObservableCollection<PluginTrackSearchResultUi>();
        public ObservableCollection<PluginTrackSearchResultUi> FilteredAlbumResults
        {
            get => _filteredAlbumResults;
            set
            {
                _filteredAlbumResults = value;
                OnPropertyChanged(() => FilteredAlbumResults);
            }
        }

        private PluginAlbumInformation _albumInfo = new PluginAlbumInformation();
        public PluginAlbumInformation AlbumInfo
        {
            get => _albumInfo;
            set
            {
                _albumInfo = value;
                OnPropertyChanged(() => AlbumInfo);
            }
        }

        private int _selectedFilter;
        public int SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                _selectedFilter = value;
                OnPropertyChanged(() => SelectedFilter);
                // Each change of filter immediately rebuilds FilteredAlbumResults from the current
                // AlbumResults.
                UpdateFilteredResults();
            }
        }

        private string _filterText;
        public string FilterText
        {
            get => _filterText;
            set
            {
                _filterText = value;
                OnPropertyChanged(() => FilterText);
                // A null or empty value turns the text filter off, since UpdateFilteredResults
                // checks with IsNullOrEmpty.
                UpdateFilteredResults();
            }
        }



        public TeDownloadViewModel()
        {
            // Goes through the setter, so it also writes the same value back to
            // HeliumGlobal.Instance.
            PluginMergeMode = HeliumGlobal.Instance.PluginMergeMode;
            // DetailsExpanded starts false but its setter never runs here, so the glyph is set
            // directly to match the collapsed state.
            GlyphType = GlyphTypes.ChevronDown;
        }

        public void ToggleDetailsExpanded()
        {
            DetailsExpanded = !DetailsExpanded;
        }

        public void ClearDownloadData()
        {
            // Empties the list and leaves one placeholder marked IsDefault, titled with the
            // localized "ClickToRestoreOriginalData" string; FilteredAlbumResults is not refreshed
            // here.
            _albumResults.Clear();
            var defaultResult = new PluginTrackSearchResultUi
            {
                IsDefault = true,
                Result = new PluginTrackSearchResult
                {
                    Title = TranslationHelper.GetString("ClickToRestoreOriginalData", StringCasing.Normal)
                },
                DownloadItemState = DownloadItemStates.Default
            };
            AlbumResults.Add(defaultResult);
        }

        public void ResetDownloadItems()
        {
            foreach (var item in _albumResults)
            {
                // Only items still in the Downloading state go back to None; items in every other
                // state keep it.
                if (item.DownloadItemState == DownloadItemStates.Downloading)
                {
                    item.DownloadItemState = DownloadItemStates.None;
                }
            }
        }

        /// <summary>
        /// Finds the result whose Id equals the album's Id and scores it; maxItems is the track
        /// count the album must have for a track match. A null collection, null album or unknown Id
        /// leaves everything unchanged.
        /// </summary>
        public void PopulateFromItem(PluginAlbumInformation item, int maxItems)
        {
            if (_albumResults == null)
            {
                return;
            }
            if (item == null)
            {
                return;
            }

            var resultItem = _albumResults.FirstOrDefault(x => x.Id == item.Id);
            if (resultItem == null)
            {
                return;
            }

            // The album object is attached as is, so the blank-string substitutions below also
            // change the caller's object.
            resultItem.AlbumInformation = item;

            if (resultItem.AlbumInformation.TrackList.Count == 0)
            {
                // An album with no tracks is marked Error and is not compared at all.
                resultItem.DownloadItemState = DownloadItemStates.Error;
                return;
            }

            // Null title and album artist become empty strings so the Equals calls below have a
            // non-null receiver.
            if (resultItem.AlbumInformation.Title == null)
            {
                resultItem.AlbumInformation.Title = string.Empty;
            }
            if (resultItem.AlbumInformation.AlbumArtist == null)
            {
                resultItem.AlbumInformation.AlbumArtist = string.Empty;
            }

            // Exact whole-string match using invariant culture and ignoring case, so a substring
            // or an extra space does not count.
            var albumMatch = resultItem.AlbumInformation.Title.Equals(DownloadInputHelper.Album, StringComparison.InvariantCultureIgnoreCase);

            var artist = resultItem.AlbumInformation.AlbumArtist;
            if (string.IsNullOrEmpty(artist))
            {
                // Falls back to Artist when AlbumArtist is empty; if both are empty, artistFound
                // stays false.
                artist = resultItem.AlbumInformation.Artist;
            }
            var artistFound = false;
            if (!string.IsNullOrEmpty(artist))
            {
                artistFound = artist.Equals(DownloadInputHelper.Artist, StringComparison.InvariantCultureIgnoreCase);
            }
            var tracksMatch = resultItem.AlbumInformation.TrackList.Count == maxItems;

            // Title match is required for any match. With maxItems 10: title and artist match with
            // 12 tracks gives PartialMatch; title matches, artist differs, 10 tracks gives
            // PartialMatch; a different title gives DownloadedNoMatch whatever the artist or track
            // count.
            if (albumMatch && artistFound && tracksMatch)
            {
                resultItem.DownloadItemState = DownloadItemStates.FullMatch;
            }
            else if ((albumMatch && artistFound) || (albumMatch && tracksMatch))
            {
                resultItem.DownloadItemState = DownloadItemStates.PartialMatch;
            }
            else
            {
                resultItem.DownloadItemState = DownloadItemStates.DownloadedNoMatch;
            }
        }

        public void SelectResultItemById(int id)
        {
            var resultItem = _albumResults.FirstOrDefault(x => x.Id == id);
            if (resultItem == null)
            {
                return;
            }
            // AlbumInformation may still be null here, so AlbumInfo can become null;
            // GetFilteredAlbums allows for the same case.
            AlbumInfo = resultItem.AlbumInformation;
        }

        public void UpdateFilteredResults()
        {
            var result = new System.Collections.Generic.List<PluginTrackSearchResultUi>();
            // 0 keeps every result, 1 keeps only FullMatch, 2 keeps only PartialMatch; any other
            // value falls through to the empty list created above.
            switch (SelectedFilter)
            {
                case 0:
                    result = _albumResults.ToList();
                    break;
                case 1:
                    result = _albumResults.Where(x => x.DownloadItemState == DownloadItemStates.FullMatch).ToList();
                    break;
                case 2:
                    result = _albumResults.Where(x => x.DownloadItemState == DownloadItemStates.PartialMatch).ToList();
                    break;
            }

            // The text filter narrows what the state filter already kept, so both conditions apply
            // together.
            if (!string.IsNullOrEmpty(_filterText))
            {
                var items = GetFilteredAlbums(result);
                // A new collection is assigned each time, so bound views are notified through the
                // property change rather than per-item changes.
                FilteredAlbumResults = new ObservableCollection<PluginTrackSearchResultUi>(items);
            }
            else
            {
                FilteredAlbumResults = new ObservableCollection<PluginTrackSearchResultUi>(result);
            }
        }

        private System.Collections.Generic.List<PluginTrackSearchResultUi> GetFilteredAlbums(System.Collections.Generic.List<PluginTrackSearchResultUi> result)
        {
            var resultList = new System.Collections.Generic.List<PluginTrackSearchResultUi>();
            // Uses the current culture here, unlike the invariant-culture comparison used when
            // scoring.
            var comparison = StringComparison.CurrentCultureIgnoreCase;
            foreach (var pluginTrackSearchResult in result)
            {
                // Items without album data always pass the text filter.
                if (pluginTrackSearchResult.AlbumInformation == null)
                {
                    resultList.Add(pluginTrackSearchResult);
                    continue;
                }
                // Fields are tested in order and the first one containing the text adds the item,
                // so each item is added at most once; for example, filter "abc" matching both
                // Artist and Title adds the item a single time.
                if (pluginTrackSearchResult.AlbumInformation.Artist != null &&
                    pluginTrackSearchResult.AlbumInformation.Artist.Contains(_filterText, comparison))
                {
                    resultList.Add(pluginTrackSearchResult);
                }
                else if (pluginTrackSearchResult.AlbumInformation.AlbumArtist != null &&
                         pluginTrackSearchResult.AlbumInformation.AlbumArtist.Contains(_filterText, comparison))
                {
                    resultList.Add(pluginTrackSearchResult);
                }
                else if (pluginTrackSearchResult.AlbumInformation.Barcode != null &&
                         pluginTrackSearchResult.AlbumInformation.Barcode.Contains(_filterText, comparison))
                {
                    resultList.Add(pluginTrackSearchResult);
                }
                else if (pluginTrackSearchResult.AlbumInformation.CatalogNumber != null &&
                         pluginTrackSearchResult.AlbumInformation.CatalogNumber.Contains(_filterText, comparison))
                {
                    resultList.Add(pluginTrackSearchResult);
                }
                else if (pluginTrackSearchResult.AlbumInformation.Publisher != null &&
                         pluginTrackSearchResult.AlbumInformation.Publisher.Contains(_filterText, comparison))
                {
                    resultList.Add(pluginTrackSearchResult);
                }
                else if (pluginTrackSearchResult.AlbumInformation.Title != null &&
                         pluginTrackSearchResult.AlbumInformation.Title.Contains(_filterText, comparison))
                {
                    resultList.Add(pluginTrackSearchResult);
                }
            }
            // The result keeps the order of the input list.
            return resultList;
        }
    }
}
