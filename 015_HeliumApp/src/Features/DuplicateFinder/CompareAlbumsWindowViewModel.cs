/*
 * Drives a side-by-side comparison of one source album against a list of candidate albums, shown
 * one candidate at a time. Populate stores the candidate ids and a change callback.
 * LoadSummariesAsync then fetches a summary per album, picks a recommended album and builds both
 * sides. Previous and Next move an index through the candidates, rebuild the sides and pass the
 * newly shown album id to the callback. Populate must run before LoadSummariesAsync, since loading
 * reads the candidate list.
 */
using Helium.App.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DuplicateFinder
{
    public class CompareAlbumsWindowViewModel : ViewModelBase
    {
        private readonly IAlbumViewBusiness _albumViewBusiness;

        /// <summary>
        /// Summaries keyed by album id, covering the source and every candidate that could be
        /// loaded; albums that are not found get no entry, so lookups on them yield null.
        /// </summary>
        private readonly Dictionary<int, AlbumCompareSummary> _summaries = new();
        private AlbumCompareSummary _sourceSummary;
        private int? _recommendedAlbumId;

        public RelayCommand PreviousCommand { get; }
        public RelayCommand NextCommand { get; }

        /// <summary>
        /// Index into AlbumIds of the candidate currently shown on the compare side.
        /// </summary>
        private int Iterator { get; set; }

        private List<int> AlbumIds { get; set; } = new ();

        private Action<int> AlbumChangedAction { get; set; }

        public AlbumCompareSide Source { get; private set; }
        public AlbumCompareSide Compare { get; private set; }

        public int? RecommendedAlbumId => _recommendedAlbumId;
        public bool HasRecommendation => _recommendedAlbumId.HasValue;

        public CompareAlbumsWindowViewModel(IAlbumViewBusiness albumViewBusiness)
        {
            _albumViewBusiness = albumViewBusiness;

            // The CanExecute checks keep the index in range: with three candidates, Previous is
            // disabled at index 0 and Next at index 2.
            PreviousCommand = new RelayCommand(ExecutePrevious,
                () => Iterator > 0);

            NextCommand = new RelayCommand(ExecuteNext,
                () => Iterator < AlbumIds.Count - 1);
        }

        /// <summary>
        /// Resets to the first candidate but does not rebuild the sides; LoadSummariesAsync does
        /// that.
        /// </summary>
        public void Populate(List<int> albumIds, Action<int> changedAction)
        {
            Iterator = 0;
            AlbumIds = albumIds;
            AlbumChangedAction = changedAction;
        }

        /// <summary>
        /// Requires at least one candidate; an empty list makes the indexer throw.
        /// </summary>
        public int GetFirstDestAlbum()
        {
            return AlbumIds[0];
        }

        public async Task LoadSummariesAsync(int sourceAlbumId)
        {
            _summaries.Clear();

            // Source first, then candidates; the ContainsKey check fetches a repeated id only
            // once, so source 5 with candidates [7, 5, 9] gives [5, 7, 5, 9] and fetches 5, 7 and
            // 9.
            var allAlbumIds = new List<int>(capacity: 1 + AlbumIds.Count) { sourceAlbumId };
            allAlbumIds.AddRange(AlbumIds);

            foreach (var albumId in allAlbumIds)
            {
                if (!_summaries.ContainsKey(albumId))
                {
                    var album = (await _albumViewBusiness.GetSpecificAlbum(albumId)).FirstOrDefault();
                    if (album != null)
                        _summaries[albumId] = AlbumCompareSummary.Create(album, _albumViewBusiness.GetTracksForAlbum(albumId));
                }
            }

            // The recommendation is chosen among all loaded summaries, so it can be the source
            // album itself.
            _recommendedAlbumId = AlbumCompareSummary.PickBest(_summaries.Values)?.AlbumId;
            _sourceSummary = _summaries.GetValueOrDefault(sourceAlbumId);
            OnPropertyChanged(nameof(HasRecommendation));

            UpdateComparison();
        }

        private void UpdateComparison()
        {
            // The bounds check leaves the compare side without a summary when there are no
            // candidates.
            var compareSummary = Iterator < AlbumIds.Count
                ? _summaries.GetValueOrDefault(AlbumIds[Iterator])
                : null;

            // The sides are built mirror-wise, each measured against the other, with the
            // recommended id passed to both.
            Source = AlbumCompareSide.Create(_sourceSummary, compareSummary, _recommendedAlbumId);
            Compare = AlbumCompareSide.Create(compareSummary, _sourceSummary, _recommendedAlbumId);
            OnPropertyChanged(nameof(Source));
            OnPropertyChanged(nameof(Compare));
        }

        private void ExecutePrevious(object obj)
        {
            if (Iterator > 0)
            {
                Iterator--;
                OnPropertyChanged(nameof(Iterator));
                UpdateComparison();
                // The callback runs after the sides are rebuilt and receives the id of the
                // candidate now shown.
                AlbumChangedAction?.Invoke(AlbumIds[Iterator]);
            }
        }

        private void ExecuteNext(object obj)
        {
            if (Iterator < AlbumIds.Count - 1)
            {
                Iterator++;
                OnPropertyChanged(nameof(Iterator));
                UpdateComparison();
                AlbumChangedAction?.Invoke(AlbumIds[Iterator]);
            }
        }
    }
}
