/*
 * Builds the album insights dashboard: KPI counts, a top-genre bar chart, albums per decade, a
 * random spotlight album, and "recently played" and "rediscover" tiles. LoadInsightsAsync is the
 * entry point. On a worker thread it gathers the cached albums, narrowed by the active album
 * filter or volume. It then stores them in _insightsAlbums together with _lastPlayedMap, a map
 * from album id to last play time, and every later builder, command and filter query reads those
 * two fields. Heavy list building runs on worker threads, and results reach the bound collections
 * through GeneralAppHelpers.InvokeOnUiThread. The file also holds selection, picture, multi-select
 * and favourite command handlers for the album view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;

namespace Helium.App.ViewModels
{
    public partial class AlbumViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        // ── Top Genres ─────────────────────────────────────────────────
        public ObservableCollection<GenreAlbumCount> TopGenres
        {
            get => _topGenres;
            set
            {
                // Builders always assign a new collection here rather than editing the old one, so
                // bindings get one change notification per rebuild.
                _topGenres = value;
                OnPropertyChanged(() => TopGenres);
            }
        }

        // ── Albums by Decade ───────────────────────────────────────────
        public ObservableCollection<DecadeCount> AlbumsByDecade
        {
            get => _albumsByDecade;
            set
            {
                _albumsByDecade = value;
                OnPropertyChanged(() => AlbumsByDecade);
            }
        }

        // ── Visibility ─────────────────────────────────────────────────
        public bool InsightsVisible
        {
            get => _insightsVisible;
            set
            {
                // Set to false by the filter and "total albums" commands before they move away
                // from the insights panel.
                _insightsVisible = value;
                OnPropertyChanged(() => InsightsVisible);
            }
        }

        /// <summary>
        /// Creates the insights commands. Each command checks its parameter's type or the spotlight
        /// state and returns silently when the check fails, so a bad binding does nothing instead
        /// of throwing.
        /// </summary>
        private void InitInsightsCommands()
        {
            PlaySpotlightCommand = new RelayCommand(_ =>
            {
                // SpotlightAlbum stays null until a load with at least one album has picked one.
                if (SpotlightAlbum != null)
                    GeneralAppHelpers.PlayAlbum(SpotlightAlbum.AlbumId);
            });

            NavigateToSpotlightCommand = new RelayCommand(_ =>
            {
                if (SpotlightAlbum != null)
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(SpotlightAlbum.AlbumId, true);
            });

            RandomizeSpotlightCommand = new RelayCommand(_ => PickRandomSpotlight());

            NavigateToSpotlightYearCommand = new RelayCommand(async _ =>
            {
                // A ReleaseYear of zero or less is treated as "no year", the same rule the decade
                // chart uses.
                if (SpotlightAlbum == null || SpotlightAlbum.ReleaseYear <= 0) return;
                await GeneralAppHelpers.GetMainWindow.ShowYearsView(SpotlightAlbum.ReleaseYear, true);
            });

            NavigateWithFilterCommand = new RelayCommand(o =>
            {
                // The parameter must be the filter's enum member name as a string; names that do
                // not parse are ignored.
                if (o is not string filterName) return;
                if (!Enum.TryParse<AlbumInsightsFilter>(filterName, out var filter)) return;

                // TotalAlbums has no filter query of its own, so it just hides insights and shows
                // the album view without reloading it; every other filter goes through
                // ApplyInsightsFilter.
                if (filter == AlbumInsightsFilter.TotalAlbums)
                {
                    InsightsVisible = false;
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsViewNoRefresh();
                }
                else
                {
                    ApplyInsightsFilter(filter);
                }
            });

            // Starts a new random pick of six albums without awaiting it, so the command returns
            // at once.
            ShuffleRediscoverCommand = new RelayCommand(o => { _ = LoadRediscoverAlbumsAsync(); });

            NavigateToAlbumCommand = new RelayCommand(o =>
            {
                int albumId;
                // Only a boxed int id is accepted; any other parameter type ends the command.
                if (o is int id)
                    albumId = id;
                else
                    return;
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
            });

            NavigateToGenreCommand = new RelayCommand(async o =>
            {
                if (o is not string genre) return;
                await GeneralAppHelpers.BrowseGenreInGenreView(genre);
            });

            BrowseInsightArtistCommand = new RelayCommand(ExecuteBrowseInsightArtist);

            // When any album picture changes, the matching tiles and the spotlight are refreshed.
            ServiceLocator.Instance.EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnInsightsAlbumPictureChanged);
        }

        private void OnInsightsAlbumPictureChanged(AlbumPictureChangedEvent e)
        {
            // The event may arrive off the UI thread, and the collections below are bound, so the
            // work is marshalled there. The spotlight only needs a property change so its bindings
            // re-read the picture.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                foreach (var item in RediscoverAlbums)
                    if (item.Album.AlbumId == e.AlbumId) item.RefreshPicture();

                foreach (var item in RecentlyPlayedAlbums)
                    if (item.Album.AlbumId == e.AlbumId) item.RefreshPicture();

                if (SpotlightAlbum?.AlbumId == e.AlbumId)
                    OnPropertyChanged(() => SpotlightAlbum);
            });
        }

        // ── Load entry point ───────────────────────────────────────────

        public async Task LoadInsightsAsync()
        {
            // Albums with an empty name are dropped. When either the filter or the volume string
            // is set, only ids returned by NodeFilter.FilteredAlbumIds survive; the HashSet keeps
            // each lookup constant time.
            _insightsAlbums = await Task.Run(() =>
            {
                var albums = AlbumViewBusiness.GetAlbumsFromCacheWithExclusion(null)
                    .Where(a => a.AlbumName != "")
                    .ToList();

                var filter = Models.HeliumGlobal.Instance.ActiveAlbumFilter;
                var volume = Models.HeliumGlobal.Instance.AlbumVolumeFilter;
                if (!string.IsNullOrEmpty(filter) || !string.IsNullOrEmpty(volume))
                {
                    var allowed = Types.NodeFilter.FilteredAlbumIds(filter, volume).ToHashSet();
                    albums = albums.Where(a => allowed.Contains(a.AlbumId)).ToList();
                }
                return albums;
            });

            // An empty result leaves every KPI and chart as it was and leaves _insightsLoaded
            // unset, so the spotlight and lists are built on a later load that finds albums.
            if (_insightsAlbums.Count == 0)
                return;

            _lastPlayedMap = await AlbumViewBusiness.GetLastPlayedPerAlbumAsync();

            // Asks for ten genres; BuildGenreBarWidths then adds an "Other" bar for the remainder.
            var genreResult = await AlbumViewBusiness.GetGenreInsightsAsync(10);
            UniqueGenreCount = genreResult.UniqueGenreCount;
            BuildGenreBarWidths(genreResult.TopGenres);

            var hours = await AlbumViewBusiness.GetTotalHoursListenedAsync();
            TotalHoursListened = FormatHours(hours);
            FavouriteAlbumCount = _insightsAlbums.Count(a => a.IsFavourite);

            RefreshInsightsKpis();
            await Task.Run(() => BuildDecadeChartData());

            // Only the first load that finds albums picks a spotlight and starts the two tile
            // lists, without awaiting them. Later loads refresh only the KPIs and charts, so the
            // spotlight and tiles change only through their commands.
            if (!_insightsLoaded)
            {
                _insightsLoaded = true;
                PickRandomSpotlight();
                _ = LoadInsightsListsAsync();
                _ = LoadRediscoverAlbumsAsync();
            }
        }

        /// <summary>
        /// Both cutoffs are strict comparisons against the same "now". An album last played 200
        /// days ago is in neither the 90-day count nor the "not played last year" count. A
        /// never-played album counts only in NeverPlayedCount, because TryGetValue fails for it.
        /// </summary>
        private void RefreshInsightsKpis()
        {
            var now = DateTime.Now;
            var cutoff90 = now.AddDays(-90);
            var cutoff365 = now.AddYears(-1);

            TotalAlbumCount = _insightsAlbums.Count;
            NeverPlayedCount = _insightsAlbums.Count(a => !_lastPlayedMap.ContainsKey(a.AlbumId));
            PlayedLast90DaysCount = _insightsAlbums.Count(a =>
                _lastPlayedMap.TryGetValue(a.AlbumId, out var dt) && dt > cutoff90);
            NotPlayedLastYearCount = _insightsAlbums.Count(a =>
                _lastPlayedMap.TryGetValue(a.AlbumId, out var dt) && dt < cutoff365);
            MissingCoverArtCount = _insightsAlbums.Count(a => string.IsNullOrEmpty(a.AlbumPicturePath));
            // Counts ratings at or above the value TalrofenHelpers.UpsizeRating returns for 9.
            TopRatedCount = _insightsAlbums.Count(a =>
                a.Rating >= TalrofenHelpers.UpsizeRating(9));
        }

        /// <summary>
        /// One static instance serves both the spotlight pick and the rediscover shuffle.
        /// </summary>
        private static readonly Random _rng = new();

        private void PickRandomSpotlight()
        {
            if (_insightsAlbums.Count == 0) return;
            // Next(count) returns an index from 0 to count - 1. SpotlightArtistId falls back to 0
            // when the album has no cached artists.
            SpotlightAlbum = _insightsAlbums[_rng.Next(_insightsAlbums.Count)];
            SpotlightArtistDetails = BuildArtistDetailsForAlbum(SpotlightAlbum.AlbumId);
            SpotlightArtistId = SpotlightArtistDetails.FirstOrDefault()?.ArtistId ?? 0;
        }

        /// <summary>
        /// Returns an empty list when either cache is missing or the album has no artist mapping,
        /// and skips artist ids not found in the artist cache. The album's functions are paired by
        /// position with the details that were actually added; any extra functions or details stay
        /// unpaired.
        /// </summary>
        private static List<HeliumArtistDetailItem> BuildArtistDetailsForAlbum(int albumId)
        {
            var artistsCache = ServiceLocator.Instance.ArtistCache;
            var mapper = ServiceLocator.Instance.AlbumArtistMapperCache;
            if (artistsCache == null || mapper == null) return new List<HeliumArtistDetailItem>();

            var details = new List<HeliumArtistDetailItem>();
            if (!mapper.AlbumArtistMapper.TryGetValue(albumId, out var artistIds)) return details;

            foreach (var aId in artistIds)
            {
                var artist = artistsCache.GetById(aId);
                if (artist != null)
                    details.Add(new HeliumArtistDetailItem { ArtistId = aId, Name = artist.ArtistName });
            }

            if (mapper.CommandsDictionary.TryGetValue(albumId, out var functions))
            {
                var funcList = functions.ToList();
                for (var i = 0; i < details.Count && i < funcList.Count; i++)
                    details[i].Function = funcList[i];
            }

            return details;
        }

        // ── Async list builders ────────────────────────────────────────

        private async Task LoadInsightsListsAsync()
        {
            // The cutoff is taken once, so every album is measured against the same moment.
            var cutoff90 = DateTime.Now.AddDays(-90);

            await Task.Run(() =>
            {
                // Keeps albums played in the last 90 days, newest first, at most six.
                // LastPlayedRelative is formatted now, so it does not update until the list is
                // rebuilt.
                var recent = _insightsAlbums
                    .Where(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var dt) && dt > cutoff90)
                    .OrderByDescending(a => _lastPlayedMap[a.AlbumId])
                    .Take(6)
                    .Select(a => new AlbumInsightsItem
                    {
                        Album = a,
                        LastPlayedRelative = FormatRelativeDate(_lastPlayedMap[a.AlbumId]),
                        ArtistDetails = BuildArtistDetailsForAlbum(a.AlbumId)
                    })
                    .ToList();

                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    RecentlyPlayedAlbums = new ObservableCollection<AlbumInsightsItem>(recent);
                });
            });
        }

        private void BuildDecadeChartData()
        {
            // Integer division floors each year to its decade, for example 1987 / 10 * 10 = 1980,
            // labelled "1980s". Sorting is by the label text, which gives chronological order for
            // four-digit years.
            var grouped = _insightsAlbums
                .Where(a => a.ReleaseYear > 0)
                .GroupBy(a => a.ReleaseYear / 10 * 10)
                .Select(g => new DecadeCount { Decade = $"{g.Key}s", Count = g.Count() })
                .OrderBy(d => d.Decade)
                .ToList();

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                AlbumsByDecade = new ObservableCollection<DecadeCount>(grouped);
            });
        }

        /// <summary>
        /// Hides the panel and publishes the chosen filter for whatever view handles
        /// AlbumInsightsFilterEvent.
        /// </summary>
        private void ApplyInsightsFilter(AlbumInsightsFilter filter)
        {
            InsightsVisible = false;
            EventAggregator.Publish(new AlbumInsightsFilterEvent { Filter = filter });
        }

        /// <summary>
        /// Returns a deferred LINQ query, so the album list and play map are read when the result
        /// is enumerated, while "now" is fixed at call time. RecentlyPlayed covers every played
        /// album, newest first, with no 90-day limit. TotalAlbums and any other value give null.
        /// </summary>
        public IEnumerable<int> GetInsightsFilterAlbumIds(AlbumInsightsFilter filter)
        {
            var now = DateTime.Now;

            return filter switch
            {
                AlbumInsightsFilter.NeverPlayed =>
                    _insightsAlbums.Where(a => !_lastPlayedMap.ContainsKey(a.AlbumId)).Select(a => a.AlbumId),
                AlbumInsightsFilter.PlayedLast90Days =>
                    _insightsAlbums.Where(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var dt) && dt > now.AddDays(-90)).Select(a => a.AlbumId),
                AlbumInsightsFilter.NotPlayedLastYear =>
                    _insightsAlbums.Where(a => _lastPlayedMap.TryGetValue(a.AlbumId, out var dt) && dt < now.AddYears(-1)).Select(a => a.AlbumId),
                AlbumInsightsFilter.RecentlyPlayed =>
                    _insightsAlbums.Where(a => _lastPlayedMap.ContainsKey(a.AlbumId))
                        .OrderByDescending(a => _lastPlayedMap[a.AlbumId]).Select(a => a.AlbumId),
                _ => null
            };
        }

        /// <summary>
        /// The passed items are changed in place. "Other" is the filtered album total minus the
        /// top-ten sum and is added only when positive. Bar widths are relative to the largest bar,
        /// scaled so it is 0.9 wide. For counts 40, 20 and an Other of 10, the widths are 0.9, 0.45
        /// and 0.225. An empty genre list leaves TopGenres unchanged.
        /// </summary>
        private void BuildGenreBarWidths(List<GenreAlbumCount> genres)
        {
            if (genres.Count == 0) return;

            var top10 = genres.Take(10).ToList();
            var otherCount = _insightsAlbums.Count - top10.Sum(g => g.Count);
            var all = new List<GenreAlbumCount>(top10);

            if (otherCount > 0)
                all.Add(new GenreAlbumCount { Genre = "Other", Count = otherCount });

            var maxCount = all.Max(g => g.Count);
            foreach (var item in all)
                item.BarWidth = maxCount > 0 ? (double)item.Count / maxCount * 0.9 : 0;

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                TopGenres = new ObservableCollection<GenreAlbumCount>(all);
            });
        }

        /// <summary>
        /// async void lets this serve directly as the command handler. It looks up the artist by
        /// name and navigates only when one is found.
        /// </summary>
        private async void ExecuteBrowseInsightArtist(object parameter)
        {
            if (parameter is not string name) return;
            var artist = await ArtistViewBusiness.GetSpecificArtist(name);
            if (artist != null)
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }

        private async Task LoadRediscoverAlbumsAsync()
        {
            await Task.Run(() =>
            {
                // Ordering by a random key shuffles the albums before the first six are taken.
                // IsNeverPlayed is true when the album has no entry in the play map.
                var shuffled = _insightsAlbums.OrderBy(_ => _rng.Next()).Take(6)
                    .Select(a => new AlbumInsightsItem
                    {
                        Album = a,
                        IsNeverPlayed = !_lastPlayedMap.ContainsKey(a.AlbumId),
                        ArtistDetails = BuildArtistDetailsForAlbum(a.AlbumId)
                    })
                    .ToList();
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    RediscoverAlbums = new ObservableCollection<AlbumInsightsItem>(shuffled);
                });
            });
        }

        /// <summary>
        /// Values from 1000 up are shown in thousands with at most one decimal place, so 1234.5
        /// becomes "1.2k"; smaller values give, for example, 12.34 → "12.3".
        /// </summary>
        private static string FormatHours(double hours)
        {
            if (hours >= 1000)
                return $"{hours / 1000:0.#}k";
            return $"{hours:0.#}";
        }

        /// <summary>
        /// Each threshold truncates rather than rounds. From 24 up to 48 hours the result is
        /// "Yesterday". Ten days gives 10 / 7 → "1 weeks ago", 45 days gives "1 months ago" and 400
        /// days gives "1 years ago".
        /// </summary>
        private static string FormatRelativeDate(DateTime lastPlayed)
        {
            var span = DateTime.Now - lastPlayed;
            if (span.TotalMinutes < 60) return $"{(int)span.TotalMinutes} min ago";
            if (span.TotalHours < 24) return $"{(int)span.TotalHours} hours ago";
            if (span.TotalDays < 2) return "Yesterday";
            if (span.TotalDays < 7) return $"{(int)span.TotalDays} days ago";
            if (span.TotalDays < 30) return $"{(int)(span.TotalDays / 7)} weeks ago";
            if (span.TotalDays < 365) return $"{(int)(span.TotalDays / 30)} months ago";
            return $"{(int)(span.TotalDays / 365)} years ago";
        }

        /// <summary>
        /// The parameter is ignored; the command acts on the current selection and runs only when
        /// UnlockPartymode succeeds and an album is selected.
        /// </summary>
        private void ExecuteChangeSelectedPicture(object parameter)
        {
            if (!GeneralAppHelpers.UnlockPartymode())
            {
                return;
            }

            if (this._selectedAlbum != null)
            {
                ChangePictureCommand.Execute(this._selectedAlbumId);
            }
        }

        private void ExecuteDownloadSelectedPicture(object parameter)
        {
            if (!GeneralAppHelpers.UnlockPartymode())
            {
                return;
            }

            if (this._selectedAlbum != null)
            {
                DownloadAlbumPictureCommand.Execute(this._selectedAlbumId);
            }
        }

        /// <summary>
        /// Flips the flag, stores it on HeliumGlobal, updates the style, then asks the album view
        /// to redraw.
        /// </summary>
        private void ExecuteToggleMultiSelect(object parameter)
        {
            EnableMultiSelect = !EnableMultiSelect;
            HeliumGlobal.Instance.MultiSelectAlbums = EnableMultiSelect;
            StyleHelper.UpdateMultiSelect(EnableMultiSelect);
            EventAggregator.Publish(new RedrawAlbumViewEvent());
        }

        /// <summary>
        /// Marks every album in _albums as selected; ExecuteDeselectAll below clears the same flag.
        /// </summary>
        private void ExecuteSelectAll(object parameter)
        {
            foreach(var album in this._albums)
                album.IsSelected = true;
        }

        private void ExecuteDeselectAll(object parameter)
        {
            foreach (var album in this._albums)
                album.IsSelected = false;
        }

        /// <summary>
        /// async void wrappers let the awaitable Execute methods be used as command handlers.
        /// </summary>
        private async void OnNewCollection(object o)
        {
            await this.ExecuteNewCollection(o);
        }

        private async void OnSetReleaseType(object o)
        {
            await this.ExecuteSetReleaseType(o);
        }

        /// <summary>
        /// The parameter is expected to be the letter as a string.
        /// </summary>
        private void ExecuteScrollToLetter(object o)
        {
            this.ScrollToLetterAction.Invoke((string)o);
        }

        private void ExecuteSetFavourite(object o)
        {
            if (!GeneralAppHelpers.UnlockPartymode())
            {
                return;
            }

            // The parameter must be a SetFavouriteHolder. The change is saved through
            // AlbumViewBusiness first, then the soft-change event is published without awaiting
            // it.
            var holder = (SetFavouriteHolder)o;

            this.AlbumViewBusiness.SetAlbumFavourite(holder.Id, holder.State);
            this.EventAggregator.PublishAsync(new AlbumFavouriteChangedSoftEvent() { AlbumId = holder.Id, IsFavourite = holder.State});
        }
    }
}
