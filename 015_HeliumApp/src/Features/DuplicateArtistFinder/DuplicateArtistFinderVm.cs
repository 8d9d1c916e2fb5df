/*
 * Finds duplicate artists, then lets the user filter, select and merge them. InternalFindAsync
 * gets match groups from the duplicate business on a background task. It flattens each group's
 * artist items into rows and keeps the unfiltered rows in _orgMatchItems. FilterResults copies the
 * rows whose MatchRating reaches FilterValue into MatchItems and counts the groups they belong to.
 * Changing FilterValue filters again without a new search. A merge needs the party-mode unlock,
 * exactly two selected rows from one group, a chosen kept artist and a confirmation; afterwards
 * the search runs again.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.App.Types;
using Helium.Business.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DuplicateArtistFinder;

public class DuplicateArtistFinderVm : ViewModelBase
{
    private readonly IDuplicateFinderBusiness _duplicateBusiness;
    private readonly IArtistViewBusiness _artistViewBusiness;
    private bool _isBusy;
    private int _numberOfMatches;
    /// <summary>
    /// Holds the full result of the last search. FilterResults always reads from this list, so
    /// raising and then lowering the threshold brings rows back.
    /// </summary>
    private List<DupeFinderArtistMatchItem> _orgMatchItems = [];
    private ObservableCollection<DupeFinderArtistMatchItem> _matchItems = [];
    /// <summary>
    /// With the starting threshold of 50, only rows whose MatchRating is 50 or more are shown.
    /// </summary>
    private int _filterValue = 50;

    public DuplicateArtistFinderVm()
    {
        _duplicateBusiness = ServiceLocator.Instance.DuplicateFinderBusiness;
        _artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;

        FindCommand = new RelayCommand(ExecuteFindCommand, CanExecuteFind);
        MergeCommand = new RelayCommand(ExecuteMergeCommand, CanExecuteMerge);
        SelectAllCommand = new RelayCommand(_ =>
        {
            // Rows marked as the target are left out of Select All.
            foreach (DupeFinderArtistMatchItem item in MatchItems.Where(i => !i.IsTarget))
                item.IsSelected = true;
        });
        SelectNoneCommand = new RelayCommand(_ =>
        {
            foreach (DupeFinderArtistMatchItem item in MatchItems)
                item.IsSelected = false;
        });
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(() => IsBusy);
        }
    }

    public ObservableCollection<DupeFinderArtistMatchItem> MatchItems
    {
        get => _matchItems;
        set
        {
            _matchItems = value;
            OnPropertyChanged(() => MatchItems);
        }
    }

    public int NumberOfMatches
    {
        get => _numberOfMatches;
        set
        {
            _numberOfMatches = value;
            OnPropertyChanged(() => NumberOfMatches);
        }
    }

    public int FilterValue
    {
        get => _filterValue;
        set
        {
            _filterValue = value;
            OnPropertyChanged(() => FilterValue);
            // Filters the cached search results again at once, without starting a new search.
            FilterResults();
        }
    }

    /// <summary>
    /// An optional callback that every caller invokes through ?. so it can stay null.
    /// </summary>
    public Action<bool>? SetAnimationState { get; set; }
    public RelayCommand FindCommand { get; }
    public RelayCommand MergeCommand { get; }
    public RelayCommand SelectAllCommand { get; }
    public RelayCommand SelectNoneCommand { get; }

    /// <summary>
    /// Find and Merge report that they cannot run while a search or merge has IsBusy set.
    /// </summary>
    private bool CanExecuteFind() => !IsBusy;
    private bool CanExecuteMerge() => !IsBusy;

    private async void ExecuteFindCommand(object? a)
    {
        await InternalFindAsync();
    }

    public async Task InternalFindAsync()
    {
        IsBusy = true;
        SetAnimationState?.Invoke(true);

        // The search and the flattening run on a thread-pool thread. Only _orgMatchItems is
        // assigned there, and the bound MatchItems collection is rebuilt after the await.
        await Task.Run(async () =>
        {
            IHeliumArtistCache artistCache = ServiceLocator.Instance.ArtistCache;
            List<MatchGroup> groups = await _duplicateBusiness.FindDuplicateArtistsAsync(artistCache, byArtistImage: true);

            List<DupeFinderArtistMatchItem> workItems = [];
            foreach (MatchGroup group in groups)
            {
                // The index restarts at 0 for each group, so Index is the row's position within
                // its group. Items that are not ArtistMatchItem are skipped and do not move it
                // forward.
                var i = 0;
                foreach (ArtistMatchItem groupItem in group.Items.OfType<ArtistMatchItem>())
                {
                    workItems.Add(new DupeFinderArtistMatchItem
                    {
                        ArtistId = groupItem.ArtistId,
                        ArtistName = groupItem.ArtistName,
                        Country = groupItem.Country,
                        TotalItems = groupItem.TotalItems,
                        Rating = groupItem.Rating,
                        MatchRating = groupItem.MatchRating,
                        Group = group.Name,
                        Index = i,
                        IsTarget = groupItem.IsTarget,
                        IsSelected = false,
                        ThumbnailUrl = GetArtistPictureFilename(groupItem.ArtistId),
                    });
                    i++;
                }
            }

            _orgMatchItems = workItems;
        });

        FilterResults();

        IsBusy = false;
        SetAnimationState?.Invoke(false);
    }

    private string GetArtistPictureFilename(int artistId)
    {
        HeliumArtist? artist = ServiceLocator.Instance.ArtistCache.GetById(artistId);
        // An artist that is missing from the cache gets an empty thumbnail path.
        return artist == null ? string.Empty : artist.ArtistImage;
    }

    private void FilterResults()
    {
        // The comparison is inclusive. With FilterValue 50 and ratings 40, 50 and 80, the rows
        // rated 50 and 80 remain.
        List<DupeFinderArtistMatchItem> list = _orgMatchItems.Where(i => i.MatchRating >= FilterValue).ToList();
        MatchItems = new ObservableCollection<DupeFinderArtistMatchItem>(list);
        // Counts groups, not rows. Rows in groups A, A and B give 2, and a group with only one row
        // left after filtering still counts.
        NumberOfMatches = MatchItems.Select(i => i.Group).Distinct().Count();
    }

    private async void ExecuteMergeCommand(object? a)
    {
        // If the unlock fails, the merge stops without a message.
        bool result = GeneralAppHelpers.UnlockPartymode();
        if (!result)
        {
            return;
        }

        List<DupeFinderArtistMatchItem> selectedItems = MatchItems.Where(i => i.IsSelected).ToList();

        if (selectedItems.Count != 2)
        {
            MessageBoxWindow.ShowMessage("Select exactly two artists to merge", "");
            return;
        }

        // must be in the same group (i.e. duplicates of each other)
        if (selectedItems[0].Group != selectedItems[1].Group)
        {
            MessageBoxWindow.ShowMessage("The two selected artists must be duplicates of each other", "");
            return;
        }

        DupeFinderArtistMatchItem keepArtist, target;
        // The user chooses which of the two rows is kept and which is the target. Cancelling ends
        // the merge.
        if (!SelectMergeTargetWindow.TrySelectTarget(selectedItems[0], selectedItems[1], out keepArtist, out target))
        {
            return;
        }

        // Turns the callback-based confirm dialog into a task that can be awaited. A null
        // DialogResult counts as not confirmed.
        var confirmation = new TaskCompletionSource<bool>();
        // The number 1 fills the placeholder in the translated confirmation text.
        RadWindow.Confirm(string.Format(TranslationHelper.GetString("MergeArtistsConfirm"), 1), (_, args) =>
        {
            // The callback completes the wait below once the dialog closes.
            confirmation.TrySetResult(args.DialogResult ?? false);
        });
        var confirmed = await confirmation.Task;

        if (!confirmed)
        {
            return;
        }

        IsBusy = true;
        SetAnimationState?.Invoke(true);
        try
        {
            // The target's id is passed first and the kept artist's id second.
            await _artistViewBusiness.MergeDuplicateArtistAsync(target.ArtistId, keepArtist.ArtistId);
            // Recaches the kept artist by its name.
            await _artistViewBusiness.RecacheArtistsAsync(new List<string> { keepArtist.ArtistName });
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new ArtistNameChangedEvent { ArtistId = 0 });
        }
        finally
        {
            // The finally block clears the busy state even when the merge or recache throws.
            IsBusy = false;
            SetAnimationState?.Invoke(false);
        }

        // Runs a new search so the list matches the data after the merge.
        await InternalFindAsync();
    }
}
