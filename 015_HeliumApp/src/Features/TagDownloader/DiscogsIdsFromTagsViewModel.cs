/*
 * Runs a batch job that finds Discogs releases for selected albums and writes their data into the
 * audio files' tags. Populate groups the chosen files' tracks by album and builds a selectable
 * preview. ProcessFiles then walks the groups in order and reports progress through the two
 * callback actions. For each group, ProcessGroup fetches a release and may pause on the
 * match-selection control until the user clicks a button. It checks that the release has as many
 * tracks as the group, then hands both to SaveResultToTags. A Cancel All click sets a flag that
 * ends the loop after the current group.
 */
using Helium.App.Dal.Interfaces;
using Helium.Downloading.Discogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader
{
    public class DiscogsIdsFromTagsViewModel : ViewModelBase
    {
        private ObservableCollection<DiscogsPreviewHolder> _preview;
        /// <summary>
        /// Bound list of album rows. Replacing the whole collection raises a change notification,
        /// but checkbox changes rely on each holder's own IsSelected notification.
        /// </summary>
        public ObservableCollection<DiscogsPreviewHolder> Preview
        {
            get { return _preview; }
            set { _preview = value; OnPropertyChanged("Preview"); }
        }
        private IMFileList Files { get; set; }
        /// <summary>
        /// One list per album, each sorted by CD then track number, set by Populate. The order
        /// matters because tags are later paired with release tracks by position.
        /// </summary>
        private List<List<HeliumTrack>> GroupedTracks { get; set; }
        private DiscogsTrackService TrackService { get; } = new DiscogsTrackService();
        private IPluginHelpers PluginHelpers { get; } = ServiceLocator.Instance.Resolve<IPluginHelpers>();
        private IHeliumAlbumCache AlbumCache { get; } = ServiceLocator.Instance.AlbumCache;
        /// <summary>
        /// Set when the user clicks Cancel All in the match dialog. Populate clears it, and
        /// ProcessFiles stops after the group in progress.
        /// </summary>
        private bool CancelAllSet { get; set; }
        public RelayCommand SelectAllCommand { get; set; }
        public RelayCommand SelectNoneCommand { get; set; }
        /// <summary>
        /// Both counts read state set by Populate and throw if it has not run.
        /// </summary>
        public int GroupedCount => GroupedTracks.Count;
        public int FileCount => Files.FileList.Count;
        public DiscogsIdsFromTagsSettings Settings { get; set; }
        public DiscogsIdsFromTagsUiStates State { get; set; }
        /// <summary>
        /// Callbacks supplied by the view. ProcessFiles and ProcessGroup call them without null
        /// checks, so both must be assigned before processing starts.
        /// </summary>
        public Action<DiscogsIdsFromTagsUiStates> ChangeStateAction { get; set; }
        public Action<int, int> UpdateProgressAction { get; set; }
        private DiscogsSelectAlbumMatch SelectAlbumMatchControl { get; set; }
        /// <summary>
        /// CurrentStep counts groups whose album is found in the cache; TotalSteps is the number of
        /// groups.
        /// </summary>
        private int CurrentStep { get; set; }
        private int TotalSteps { get; set; }
        public enum DiscogsIdsFromTagsUiStates
        {
            Summary, Progress, SelectMatch
        }

        public DiscogsIdsFromTagsViewModel()
        {
            // Select All and Select None set every preview row. Their can-execute predicate blocks
            // them while ProcessFiles is running.
            SelectAllCommand = new RelayCommand(_ =>
            {
                foreach (var item in Preview)
                {
                    item.IsSelected = true;
                }
            }, () => !IsWorking);

            SelectNoneCommand = new RelayCommand(_ =>
            {
                foreach (var item in Preview)
                {
                    item.IsSelected = false;
                }
            }, () => !IsWorking);
        }

        /// <summary>
        /// Does nothing when no match control is given, leaving earlier state in place. Tracks
        /// missing from the track cache are dropped, so a group can hold fewer tracks than the
        /// album has.
        /// </summary>
        public void Populate(IMFileList files, DiscogsSelectAlbumMatch selectAlbumMatch)
        {
            if (selectAlbumMatch is not null)
            {
                SelectAlbumMatchControl = selectAlbumMatch;
                CancelAllSet = false;
                Files = files;
                var tracksCache = ServiceLocator.Instance.TracksCache;
                List<HeliumTrack> foundAlbumTracks = new List<HeliumTrack>();
                foreach (var item in files.FileList)
                {
                    HeliumTrack track = tracksCache.GetById(item.DatabaseId);
                    if (track is not null)
                    {
                        foundAlbumTracks.Add(track);
                    }
                }
                // Sorting before grouping keeps each album's tracks in CD-then-track order,
                // because GroupBy keeps element order within a group. For example, CD1/T2, CD2/T1,
                // CD1/T1 becomes CD1/T1, CD1/T2, CD2/T1.
                var orderedTracks = foundAlbumTracks.OrderBy(x => x.AlbumId).ThenBy(x => x.CurrentCd).ThenBy(x => x.CurrentTrack);
                GroupedTracks = orderedTracks
                        .GroupBy(x => x.AlbumId)
                        .Select(x => x.ToList()).ToList();

                var previewItems = new List<DiscogsPreviewHolder>();
                foreach (var item in GroupedTracks)
                {
                    if (item is not null && item.Count > 0)
                    {
                        // Groups whose album is not in the album cache get no preview row.
                        // NumTracks shows the album's total item count, not the number of chosen
                        // tracks.
                        var album = AlbumCache.GetById(item.First().AlbumId);
                        if (album is not null)
                        {
                            previewItems.Add(new DiscogsPreviewHolder
                            {
                                AlbumId = album.AlbumId,
                                Album = album.AlbumName,
                                Artist = album.AlbumArtist,
                                NumTracks = album.TotalItems,
                                AlbumPicture = album.AlbumPicturePath,
                                IsSelected = true
                            });
                        }
                    }
                }

                var aggregatingObservableCollection = new ObservableCollection<DiscogsPreviewHolder>();
                // Rows are shown sorted by album name, regardless of the AlbumId order of
                // GroupedTracks, and all start selected.
                foreach (var item in previewItems.OrderBy(x => x.Album))
                {
                    aggregatingObservableCollection.Add(item);
                }

                Preview = aggregatingObservableCollection;
            }
        }

        public void ReadSettings()
        {
            Settings = DiscogsIdsFromTagsSettingsManager.ReadSettings();
        }

        /// <summary>
        /// Writes to disk first, then keeps the object as the active settings used by matching and
        /// tag writing.
        /// </summary>
        public void SaveSettings(DiscogsIdsFromTagsSettings settings)
        {
            DiscogsIdsFromTagsSettingsManager.SaveSettings(settings);
            Settings = settings;
        }

        private bool IsWorking { get; set; }
        /// <summary>
        /// Runs the whole batch: saves the options, switches the view to progress, then awaits each
        /// group in turn. Because of this, a selection dialog never overlaps another group.
        /// </summary>
        public async Task ProcessFiles(DiscogsIdsFromTagsSettings settings)
        {
            IsWorking = true;
            SaveSettings(settings);
            State = DiscogsIdsFromTagsUiStates.Progress;
            ChangeStateAction.Invoke(State);
            CurrentStep = 0;
            TotalSteps = GroupedCount;
            foreach (var item in GroupedTracks)
            {
                if (item.First() is not null)
                {
                    var album = AlbumCache.GetById(item.First().AlbumId);
                    if (album is not null)
                    {
                        // A group with no preview row is still processed; only an explicit
                        // deselection skips it.
                        var tag = _preview?.FirstOrDefault(x => x.AlbumId == album.AlbumId);
                        // The step advances before processing, so with 3 groups the progress shows
                        // 1/3 while the first group is still running.
                        CurrentStep++;
                        UpdateProgressAction.Invoke(CurrentStep, TotalSteps);
                        if (tag is null || tag.IsSelected)
                        {
                            await ProcessGroup(item);
                            // Checked only after a processed group, since only GetFuzzyMatch sets
                            // the flag.
                            if (CancelAllSet)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            IsWorking = false;
        }

        /// <summary>
        /// Handles one album. If the fetched release's track count differs from the group's, it
        /// asks again with the selection dialog forced open. A result that is still mismatched or
        /// empty skips the album without writing anything.
        /// </summary>
        private async Task ProcessGroup(List<HeliumTrack> tracks)
        {
            var discogsReleaseId = await GetDiscogsReleaseId(tracks);

            if (!string.IsNullOrEmpty(discogsReleaseId))
            {
                return;
            }

            var albumResult = await GetAlbumResult(tracks, false, discogsReleaseId);

            // The match dialog may have switched the view to SelectMatch, so the progress view and
            // counters are restored on the UI thread.
            State = DiscogsIdsFromTagsUiStates.Progress;
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                ChangeStateAction.Invoke(State);
                UpdateProgressAction.Invoke(CurrentStep, TotalSteps);
            });

            if (IsAlbumResultEmpty(albumResult))
            {
                return;
            }

            // Counts must agree because SaveResultToTags pairs files and release tracks by
            // position. For example, 12 files against a 13-track release sends the user to the
            // dialog to choose another release.
            if (albumResult.TrackList.Count != tracks.Count)
            {
                albumResult = await GetAlbumResult(tracks, true, discogsReleaseId);
                if (IsAlbumResultEmpty(albumResult))
                {
                    return; //SKIP!
                }

                if (albumResult.TrackList.Count != tracks.Count)
                {
                    return; //SKIP!
                }
            }

            if (CancelAllSet)
            {
                return;
            }

            await SaveResultToTags(albumResult, tracks);
        }

        /// <summary>
        /// A forced call goes to the fuzzy search with the dialog forced. Otherwise, a known
        /// release ID is fetched straight from the Discogs releases endpoint, and without one a
        /// plain fuzzy search runs.
        /// </summary>
        private async Task<PluginAlbumInformation> GetAlbumResult(List<HeliumTrack> tracks, bool forceUi, string discogsReleaseId)
        {
            if (forceUi)
            {
                return await GetFuzzyMatch(tracks, true);
            }
            else if (!string.IsNullOrEmpty(discogsReleaseId))
            {
                string path = $"https://api.discogs.com/releases/{discogsReleaseId}";
                return await TrackService.GetAlbumWithTrackInformation(path, CancellationToken.None, PluginHelpers, HeliumGlobal.Instance, true);
            }
            else
            {
                return await GetFuzzyMatch(tracks, false);
            }
        }

        /// <summary>
        /// Searches with the album's payload. Exactly one candidate is accepted without asking
        /// unless forceUi is set. In every other case the method returns null under
        /// TakeOnlyExactMatches; otherwise it opens the selection control and awaits the user's
        /// button.
        /// </summary>
        private async Task<PluginAlbumInformation> GetFuzzyMatch(List<HeliumTrack> tracks, bool forceUi)
        {
            var albumId = tracks.First().AlbumId;
            var payload = GetPayload(tracks);

            var result = await DiscogsSelectAlbumMatch.GetInitialResults(payload);
            if (result.Count == 1 && !forceUi)
            {
                var path = result.First().Id;
                return await TrackService.GetAlbumWithTrackInformation(path, CancellationToken.None, PluginHelpers, HeliumGlobal.Instance, true);
            }
            else
            {
                // This check also applies to forced calls, so in exact-only mode a track-count
                // mismatch always skips the album.
                if (Settings.TakeOnlyExactMatches)
                {
                    return null;
                }

                State = DiscogsIdsFromTagsUiStates.SelectMatch;
                SelectAlbumMatchControl.SetData(result, albumId, payload);
                ChangeStateAction.Invoke(State);
                var dialogResult = await SelectAlbumMatchControl.WaitForButtonClickAsync();
                // Cancel skips just this album, Cancel All also sets the flag that ends the batch,
                // and any other result is treated as OK.
                if (dialogResult.Equals("CancelButton"))
                {
                    return null;
                }
                else if (dialogResult.Equals("CancelAllButton"))
                {
                    CancelAllSet = true;
                    return null;
                }
                else //OkButton
                {
                    // OK with no selected item also yields null, which the caller treats as an
                    // empty result.
                    var path = SelectAlbumMatchControl.SelectedItem;
                    if (!string.IsNullOrEmpty(path))
                    {
                        return await TrackService.GetAlbumWithTrackInformation(path, CancellationToken.None, PluginHelpers, HeliumGlobal.Instance, true);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the search request from album data. ISRC and catalog number each come from the
        /// first distinct value across the tracks. If the first track's value is null, later
        /// tracks' values are not used.
        /// </summary>
        private TrackDownloadPayload GetPayload(List<HeliumTrack> tracks)
        {
            var isrc = tracks.Select(x => x.Isrc).Distinct().FirstOrDefault();
            if (!string.IsNullOrEmpty(isrc))
            {
                // Spaces are removed, e.g. "5 012345 678900" becomes "5012345678900".
                isrc = isrc.Replace(" ", string.Empty);
            }

            var catNo = tracks.Select(x => x.CatalogNumber).Distinct().FirstOrDefault();

            var albumId = tracks.First().AlbumId;
            var album = AlbumCache.GetById(albumId);

            // The search mode prefers the barcode, then the catalog number, and stays Unknown when
            // neither is present.
            var downloadMode = TrackDownloadMode.Unknown;
            if (!string.IsNullOrWhiteSpace(isrc))
            {
                downloadMode = TrackDownloadMode.Barcode;
            }
            else if (!string.IsNullOrEmpty(catNo))
            {
                downloadMode = TrackDownloadMode.CatalogNumber;
            }

            // An album artist of "Various Artists", in any letter case, is searched as "Various".
            var albumArtist = album.AlbumArtist.Equals("Various Artists", StringComparison.InvariantCultureIgnoreCase) ? "Various" : album.AlbumArtist;

            return new TrackDownloadPayload(downloadMode, albumArtist, album.AlbumName, isrc, catNo);
        }

        /// <summary>
        /// Looks for an existing release ID: the album-level value first, then the first track
        /// whose external IDs hold one. If neither is found, it returns the album lookup's empty
        /// value.
        /// </summary>
        private static async Task<string> GetDiscogsReleaseId(List<HeliumTrack> tracks)
        {
            var discogsReleaseId = await GeneralAppHelpers.GetDiscogsReleaseId(tracks.First().AlbumId, false);
            if (string.IsNullOrEmpty(discogsReleaseId))
            {
                foreach (var track in tracks)
                {
                    var externalIDs = ServiceLocator.Instance.TrackViewBusiness.ExternalIdsForTrack(track.DetailId);
                    if (externalIDs.TryGetValue(PluginExternalIds.DiscogsReleaseId, out var val))
                    {
                        discogsReleaseId = val;
                        break;
                    }
                }
            }

            return discogsReleaseId;
        }

        /// <summary>
        /// A null result, a null track list and an empty track list all count as empty.
        /// </summary>
        private static bool IsAlbumResultEmpty(PluginAlbumInformation albumResult)
        {
            if (albumResult is null || albumResult.TrackList is null)
            {
                return true;
            }
            return albumResult.TrackList.Count == 0;
        }

        /// <summary>
        /// Writes tags for one album. It clears the shared artist-to-Discogs map, which SetTagData
        /// refills per track. One audio-file object is reused: each file is loaded, its active tag
        /// type copied into ID3v2, filled, and saved as temp files. The database update then runs
        /// over the whole list.
        /// </summary>
        private async Task SaveResultToTags(PluginAlbumInformation albumResult, List<HeliumTrack> tracks)
        {
            GlobalViewStates.CachedArtistDiscogsMapper.Clear();
            var af = AudioFileFactory.GetInstance(false);
            var i = 0;
            var fileList = new IMFileList();
            fileList.Assign(tracks);
            foreach (var item in fileList.FileList)
            {
                // The i-th file gets the i-th release track, which relies on the count check in
                // ProcessGroup.
                var trackListItem = albumResult.TrackList[i];
                if (File.Exists(item.Filename))
                {
                    try
                    {
                        af.LoadFile(item.Filename, false);
                        af.CopyActiveTagTypeToId3V2();
                        SetTagData(af, trackListItem, albumResult);
                        af.SaveId3V2CacheAsFile(item.TempFilename, true);
                        // An ID3v1 temp file is written only when the file already has an ID3v1
                        // tag.
                        if (af.Id3V1Tag.Exists)
                        {
                            af.SaveId3V1CacheAsFile(item.TempFilenameId3v1, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one file is logged and the loop moves on to the rest.
                        ServiceLocator.Instance.Log.Info("Unable to set discogs tag type for file: " + item.Filename + ". Error: " + ex.Message);
                    }
                }
                // The index advances even for missing files, keeping later files aligned with
                // their release tracks.
                i++;
            }
            await GeneralToolHelpers.UpdateTagsInDatabase(fileList, false, null, false);
        }

        /// <summary>
        /// Copies one release track into the loaded tag. Discogs release and artist IDs, when
        /// present, are written whatever the settings say; the other fields follow SaveTypes or the
        /// individual flags.
        /// </summary>
        private void SetTagData(ZalreLia.IMAudioFile af, PluginTrackInformation trackListItem, PluginAlbumInformation albumResult)
        {
            if (trackListItem.ExternalIds.TryGetValue(PluginExternalIds.DiscogsReleaseId, out var releaseId))
            {
                af.SetDiscogsReleaseId(releaseId);
            }

            if (trackListItem.ExternalIds.TryGetValue(PluginExternalIds.DiscogsArtistId, out var artistId))
            {
                af.SetDiscogsArtistId(artistId);
            }

            if (trackListItem.MultipleArtists is not null)
            {
                foreach (var mulArtist in trackListItem.MultipleArtists)
                {
                    // An artist that appears again overwrites its entry, so the map ends with the
                    // last ID seen for each artist name.
                    GlobalViewStates.CachedArtistDiscogsMapper[mulArtist.Artist] = mulArtist.DiscogsArtistId;
                }
            }

            // All writes every field and ignores the individual flags; apart from that, the two
            // branches write the same values.
            if (Settings.SaveTypes == DiscogsSaveTypes.All)
            {
                af.SetCatalogNumber(albumResult.CatalogNumber);
                // The release barcode is stored through the ISRC setter.
                af.SetISRC(albumResult.Barcode);
                af.SetPublisher(albumResult.Publisher);
                af.SetGenre(trackListItem.Genre);
                // Converts between the two enum types by underlying numeric value.
                af.SetReleaseType((ZalreLia.Abstractions.Types.ReleaseTypes)trackListItem.ReleaseType);
                af.SetReleaseDate(new ZalreLia.Abstractions.Structs.ImDate(trackListItem.ReleaseYear));
                af.SetArtist(trackListItem.Artist);
                if (trackListItem.MultipleArtists is not null)
                {
                    var mulArtists = new Helium.Abstractions.Models.MultipleArtists();
                    foreach (var mulArtist in trackListItem.MultipleArtists)
                    {
                        mulArtists.AddItem(mulArtist.ArtistFunction, mulArtist.Artist, mulArtist.ArtistSortOrder, mulArtist.DiscogsArtistId);
                    }
                    af.SetMultipleArtists(mulArtists.GetContentStringForSave);
                }
                af.SetTitle(trackListItem.Title);
                af.SetRemix(trackListItem.Remix);
                af.SetAlbum(trackListItem.Album);
                af.SetPartOfSeries(trackListItem.PartOfSeries);
                af.SetTrack(ZalreLia.Abstractions.Structs.ImTrackNumber.Create(trackListItem.CurrentTrack, trackListItem.TotalTracks));
                af.SetCD(ZalreLia.Abstractions.Structs.ImTrackNumber.Create(trackListItem.CurrentCd, trackListItem.TotalCds));
            }
            else
            {
                if (Settings.SaveCatalogNumber)
                {
                    af.SetCatalogNumber(albumResult.CatalogNumber);
                }
                if (Settings.SaveBarcode)
                {
                    af.SetISRC(albumResult.Barcode);
                }
                if (Settings.SavePublisher)
                {
                    af.SetPublisher(albumResult.Publisher);
                }
                if (Settings.SaveGenres)
                {
                    af.SetGenre(trackListItem.Genre);
                }
                if (Settings.SaveReleaseType)
                {
                    af.SetReleaseType((ZalreLia.Abstractions.Types.ReleaseTypes)trackListItem.ReleaseType);
                }
                if (Settings.SaveReleaseYear)
                {
                    af.SetReleaseDate(new ZalreLia.Abstractions.Structs.ImDate(trackListItem.ReleaseYear));
                }
                // The artist flag covers both the single artist field and the multiple-artists
                // list.
                if (Settings.SaveArtist)
                {
                    af.SetArtist(trackListItem.Artist);
                    if (trackListItem.MultipleArtists is not null)
                    {
                        var mulArtists= new Helium.Abstractions.Models.MultipleArtists();
                        foreach (var mulArtist in trackListItem.MultipleArtists)
                        {
                            mulArtists.AddItem(mulArtist.ArtistFunction, mulArtist.Artist, mulArtist.ArtistSortOrder, mulArtist.DiscogsArtistId);
                        }
                        af.SetMultipleArtists(mulArtists.GetContentStringForSave);
                    }
                }
                if (Settings.SaveTitle)
                {
                    af.SetTitle(trackListItem.Title);
                }
                if (Settings.SaveRemix)
                {
                    af.SetRemix(trackListItem.Remix);
                }
                if (Settings.SaveAlbum)
                {
                    af.SetAlbum(trackListItem.Album);
                }
                if (Settings.SavePartOfSeries)
                {
                    af.SetPartOfSeries(trackListItem.PartOfSeries);
                }
                if (Settings.SaveTrack)
                {
                    af.SetTrack(ZalreLia.Abstractions.Structs.ImTrackNumber.Create(trackListItem.CurrentTrack, trackListItem.TotalTracks));
                }
                if (Settings.SaveCds)
                {
                    af.SetCD(ZalreLia.Abstractions.Structs.ImTrackNumber.Create(trackListItem.CurrentCd, trackListItem.TotalCds));
                }
            }
        }
    }
}
