/*
 * Steps back and forth through a list of artist ids with Previous and Next commands. Iterator is
 * the current index into ArtistIds, and each move reports the newly selected id through the
 * callback given to Populate. Populate must run before the commands are queried, because
 * NextCommand's predicate reads ArtistIds.
 */
using Helium.App.Infrastructure.Commands;
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DuplicateArtistFinder
{
    public class CompareArtistsWindowViewModel : ViewModelBase
    {
        public RelayCommand PreviousCommand { get; }
        public RelayCommand NextCommand { get; }

        private int Iterator { get; set; }

        private List<int> ArtistIds { get; set; }
        private Action<int>? ArtistChangedAction { get; set; }

        public CompareArtistsWindowViewModel()
        {
            // Example with ids [5, 9, 12]: at index 0, Previous is disabled and Next moves to
            // index 1 and reports 9. At index 2, Next is disabled.
            PreviousCommand = new RelayCommand(ExecutePrevious, () => Iterator > 0);

            NextCommand = new RelayCommand(ExecuteNext, () => Iterator < ArtistIds.Count - 1);
        }

        /// <summary>
        /// This resets the index to 0 but does not invoke changedAction, so the first artist has to
        /// be loaded separately. An empty list disables both commands.
        /// </summary>
        public void Populate(List<int> artistIds, Action<int> changedAction)
        {
            Iterator = 0;
            ArtistIds = artistIds;
            ArtistChangedAction = changedAction;
        }

        public int GetFirstDestArtist()
        {
            // Throws when the list is empty.
            return ArtistIds[0];
        }

        private void ExecutePrevious(object? obj)
        {
            // The bounds are checked again here, so executing the command while its predicate is
            // false does nothing.
            if (Iterator > 0)
            {
                Iterator--;
                OnPropertyChanged(nameof(Iterator));
                ArtistChangedAction?.Invoke(ArtistIds[Iterator]);
            }
        }

        private void ExecuteNext(object? obj)
        {
            if (Iterator < ArtistIds.Count - 1)
            {
                Iterator++;
                OnPropertyChanged(nameof(Iterator));
                ArtistChangedAction?.Invoke(ArtistIds[Iterator]);
            }
        }
    }
}
