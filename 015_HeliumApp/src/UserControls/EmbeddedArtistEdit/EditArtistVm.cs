/*
 * View model behind the embedded artist editor. Populate loads one artist, its country list,
 * biography and eight relation lists into bindable properties; the relations are held as strings
 * with one name per line. Plugin downloads (ExecuteDownloadInfo, DownloadUsingSpecificPlugin) and
 * cached contents (SetCacheData) fill the same properties, and the picture commands change
 * SelectedPicture and publish EditArtistPictureChangedEvent. StoreChanges writes everything back,
 * first creating or matching the artist when ArtistId is -1. Artist and _artist share one backing
 * field. The snapshots _originalPicture, _oldBiography and _relationsLoadFailed are taken in
 * Populate and read during the save. The host view supplies the Action callbacks that this class
 * invokes at fixed points.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Core.Utils;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.EmbeddedArtistEdit;

/// <summary>
/// Property setters raise change notifications through the base class's OnPropertyChanged so the
/// bound editor refreshes; the setters of IsArtist and Biography also invoke host callbacks.
/// </summary>
public class EditArtistVm : ViewModelBase
{
    #region Fields
    /// <summary>
    /// Set by the host; not read anywhere in this class.
    /// </summary>
    public IMFileList? Files {get; set;}
    /// <summary>
    /// Invoked at the start of ExecuteStoreChanges, before StoreChanges runs, so the host can push
    /// pending editor text into Biography first.
    /// </summary>
    public Action? UpdateBioAction {get; set;}
    /// <summary>
    /// Invoked on the UI thread only at the end of a save that completed without an exception.
    /// </summary>
    public Action? CloseWindowAction {get; set;}
    /// <summary>
    /// Invoked only by DownloadUsingSpecificPlugin, after the downloaded data has been applied.
    /// </summary>
    public Action? UpdateAction {get; set;}
    /// <summary>
    /// Invoked after downloaded data is applied, at the end of a Populate that did not throw, and
    /// on every actual change of IsArtist.
    /// </summary>
    public Action? PostDownloadAction {get; set;}
    private string? _artistSortOrder;
    private string? _bornName;
    private string? _country;
    private string? _artistWebPage;
    private string? _discogsArtistId;
    private bool _isArtist;
    private bool _isLight;
    private int _formed;
    private int _disbanded;
    private string? _formedDate;
    private string? _disbandedDate;
    private string? _selectedPicture;
    private string? _aka;
    private string? _groupMembers;
    private string? _memberOf;
    private string? _similar;
    private string? _influencedBy;
    private string? _followers;
    private string? _seeAlso;
    private string? _performed;
    /// <summary>
    /// Set to true when Populate starts and back to false after its load finishes or its exception
    /// is caught.
    /// </summary>
    public bool IsPopulating {get; set;}
    private bool _isDownloading;
    private string? _progressText;
    private HeliumArtist? _artist;
    public OriginalArtistContents InitialData {get; set;}
    /// <summary>
    /// Set by StoreChanges to true when the artist had ArtistId -1 before saving, so the caller can
    /// tell a new artist was created or matched.
    /// </summary>
    public bool NeedToBindTracks {get; set;}
    /// <summary>
    /// Invoked by the Biography setter on every assignment, including assignments made during
    /// Populate and merges.
    /// </summary>
    public Action? BindAction {get; set;}
    /// <summary>
    /// Picture path captured in Populate. The save step compares it with _selectedPicture to decide
    /// whether the picture files need updating.
    /// </summary>
    private string? _originalPicture;
    /// <summary>
    /// Set when Populate throws at any step. While it is true the save skips relation updates, so
    /// partly loaded relation text cannot replace what is stored.
    /// </summary>
    private bool _relationsLoadFailed;
    /// <summary>
    /// Holds the result of the picture helper from the last save, and is assigned only when the
    /// picture differed from _originalPicture.
    /// </summary>
    public string? ResultingImage {get; private set;}
    
    #endregion

    #region Commands
    public RelayCommand ChangePictureCommand { get; }
    public RelayCommand DownloadPictureCommand { get; }
    public RelayCommand RemovePictureCommand { get; }
    public RelayCommand DownloadInfoCommand { get; }
    public RelayCommand DropPictureCommand { get; }
    public RelayCommand StoreChangesCommand { get; }
    public RelayCommand PastePictureCommand { get; }
    #endregion

    #region Constructor
    /// <summary>
    /// Biography text captured at the end of Populate; RestoreData writes it back onto the model.
    /// </summary>
    private string _oldBiography = string.Empty;
    /// <summary>
    /// All services are fetched from the ServiceLocator singleton, so it must be set up before this
    /// view model is created.
    /// </summary>
    public EditArtistVm()
    {
        _tracksCache = ServiceLocator.Instance.TracksCache;
        _log = ServiceLocator.Instance.Log;
        _pluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        _eventAggregator = ServiceLocator.Instance.EventAggregator;
        _artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        _fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        _artistCache = ServiceLocator.Instance.ArtistCache;
        _connectionProps = ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>();

        ChangePictureCommand = new RelayCommand(ExecuteChangePicture);
        DownloadPictureCommand = new RelayCommand(ExecuteDownloadPicture);
        RemovePictureCommand = new RelayCommand(ExecuteRemovePicture);
        DropPictureCommand = new RelayCommand(ExecuteDropPicture);
        DownloadInfoCommand = new RelayCommand(ExecuteDownloadInfo);
        StoreChangesCommand = new RelayCommand(ExecuteStoreChanges);
        PastePictureCommand = new RelayCommand(ExecutePastePicture);
    }
    #endregion

    /// <summary>
    /// Adds the names in newData that are not yet present to the line-based existingData. A null
    /// newData returns existingData unchanged, and a null existingData returns the new names joined
    /// with CRLF. For example, where Environment.NewLine is CRLF, existing "A\r\nB" with new ["B",
    /// "", "C"] gives "A\r\nB\r\nC".
    /// </summary>
    private string MergeResultContents(string existingData, List<string> newData, string relationType)
    {
        if (newData == null)
        {
            return existingData;
        }

        try
        {
            if (existingData == null)
            {
                // Empty entries are not filtered on this path; Trim only removes blank lines left
                // at either end of the joined text.
                return string.Join("\r\n", newData).Trim();
            }
            var existing = new List<string>(existingData.Split(new[]{Environment.NewLine}, StringSplitOptions.None));
            foreach (var s in newData)
            {
                if(string.IsNullOrEmpty(s))
                    continue;

                // The match is exact and case-sensitive. Each added name goes into the same list,
                // so a name repeated within newData is added only once.
                if(existing.IndexOf(s) != -1)
                    continue;
             
                existing.Add(s);
            }
            return string.Join("\r\n", existing).Trim();
        }
        catch (Exception ex)
        {
            _log.Warning($"Could not merge relations of type {relationType}. {ex.Message}\n{ex.StackTrace}");
        }

        // Reached only after an exception, so the caller's relation text is replaced by an empty
        // string.
        return string.Empty;
    }

    /// <summary>
    /// This is async void, so callers cannot await it and all errors are logged here. It does
    /// nothing if there is no artist, no plugins are available, or no plugin's name matches
    /// exactly. The request carries the artist's name and the current DiscogsArtistId, and the call
    /// cannot be cancelled. IsDownloading is cleared on every path after it has been set.
    /// </summary>
    public async void DownloadUsingSpecificPlugin(string name)
    {
        if(Artist == null)
            return;
        if(_pluginEngine.AvailablePlugins.Count == 0)
            return;
        var plugin = _pluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName == name);
        if(plugin == null)
            return;

        IsDownloading = true;
        var res = new PluginArtist(){Name = Artist.ArtistName, DiscogsArtistId = DiscogsArtistId};
        _log.Warning("DownloadUsingSpecificPlugin: " + plugin.PluginName);
        try
        {
            var result = await plugin.DownloadArtistInformation(res, CancellationToken.None);
            if (result == null)
            {
                _log.Warning("No data found");
                IsDownloading = false;
                return;
            }
            
            // Serialize result to JSON
            var json = JsonSerializer.Serialize(result);
            
            // Log result
            _log.Warning($"Got result: {json}");
            
            // Merges or creates the data first, so UpdateAction sees the updated properties.
            await SetDownloadedDataAsync(result);
            UpdateAction?.Invoke();
            IsDownloading = false;
        }
        catch (Exception ex)
        {
            _log.Error($"Error DownloadUsingSpecificPlugin: {ex.Message}\n{ex.StackTrace}");
            IsDownloading = false;
        }
    }
    /// <summary>
    /// Replaces Discogs URLs in the biography only when the global ResolveDiscogsLinks setting is
    /// on; otherwise it returns the text unchanged.
    /// </summary>
    private static async Task<string> ResolveDiscogsLinksFromBiography(string? localBio)
    {
        if (HeliumGlobal.Instance.ResolveDiscogsLinks)
        {
            localBio = await GeneralAppHelpers.ResolveDiscogsUrlsFromBio(localBio);
        }
        return localBio;
    }

    /// <summary>
    /// Extracts a country from the biography only when the loaded artist has no Country. In every
    /// other case, and when extraction throws, it returns an empty string.
    /// </summary>
    private string ResolveCountryFromBio(string? biography)
    {
        try
        {
            if (string.IsNullOrEmpty(_artist.Country))
            {
                return CountryExtractor.ExtractFirstCountry(biography);
            }
        }
        catch (Exception ex)
        {
            _log.Warning($"Could not extract country: {ex.Message}\n{ex.StackTrace}");
        }

        return string.Empty;
    }

    /// <summary>
    /// Decides person versus group in this order. A null result keeps defaultValue. IsGroup also
    /// keeps defaultValue, which the caller has already set to false. Two or more group members
    /// give false. Otherwise the result is the negated born-name check, falling back to
    /// defaultValue if parsing throws. For example, GroupMembers ["X", "Y"] returns false, while a
    /// single member falls through to the born-name check.
    /// </summary>
    private bool ResolveIsArtist(PluginArtist? res, bool defaultValue)
    {
        if(res == null)
            return defaultValue;

        var returnValue = defaultValue;
        if (res.IsGroup)
            return returnValue;
        if (res.GroupMembers is {Count: > 1})
        {
            return false;
        }
        
        try
        {
            returnValue = !GeneralAppHelpers.ParseIsGroupFromBornName(res.BornName);
        }
        catch (Exception ex)
        {
            _log.Warning($"Could not resolve IsArtist: {ex.Message}\n{ex.StackTrace}");
        }

        return returnValue;
    }

    /// <summary>
    /// Changes both res and the view model when the biography yields a date. For example,
    /// 1975-03-07 sets Formed to 1975 and FormedDate to "0307" (MMDD). Because this runs after
    /// Formed was copied from the artist, a parsed date overrides it. Failures are logged and leave
    /// both values unchanged.
    /// </summary>
    private void ResolveFormedDateFromBio(PluginArtist? res)
    {
        try
        {
            var formedDate = GeneralAppHelpers.ParseBornDateFromBio(res.Biography);
            if (formedDate != null)
            {
                res.Formed = formedDate.Value.Year;
                res.FormedMonth = formedDate.Value.Month;
                res.FormedDay = formedDate.Value.Day;
                Formed = res.Formed;
                FormedDate = res.FormedMonth > 0 ? $"{res.FormedMonth:D2}{res.FormedDay:D2}" : string.Empty;
            }
        }
        catch (Exception ex)
        {
            _log.Warning($"Could not resolve FormedDate: {ex.Message}\n{ex.StackTrace}");
        }
    }

    /// <summary>
    /// Falls back to the unprocessed text if stripping the HTML throws.
    /// </summary>
    private string? RenderBiography(string? biography)
    {
        try
        {
            return GeneralAppHelpers.RemoveHtmlFormattingIfNeeded(biography);
        }
        catch (Exception ex)
        {
            _log.Warning($"Could not render biography: {ex.Message}\n{ex.StackTrace}");
        }
        return biography;
    }

    

    /// <summary>
    /// Used when no Artist is loaded. It builds a new model with ArtistId -1, which StoreChanges
    /// later matches by name or creates, and fills every property from the plugin result.
    /// </summary>
    private void PopulateEmptyArtist(PluginArtist? res)
    {
        Artist = new HeliumArtist()
        {
            ArtistId = -1, BornName = res.BornName, ArtistUrl = res.ArtistUrl,
            Biography = res.Biography, Formed = res.Formed, Disbanded = res.Disbanded, Country = res.Country,
            ArtistName = res.Name
        };
        ArtistSortOrder = string.Empty;
        BornName = res.BornName;
        Country = res.Country;
        ArtistWebPage = res.ArtistUrl;
        DiscogsArtistId = res.DiscogsArtistId;
        IsArtist = !res.IsGroup;
        Formed = res.Formed;
        Disbanded = res.Disbanded;
        Biography = res.Biography;
        if (res.IsGroup)
        {
            // Keeps the model's flag in step with the view model's IsArtist for groups.
            Artist.IsArtist = false;
        }

        // Only an existing local file is used here; unlike UpdatePicture, URLs are not downloaded.
        if (System.IO.File.Exists(res.ImageName))
        {
            SelectedPicture = res.ImageName;
        }

        // A null relation list becomes an empty string, so the editor fields are never null after
        // this.
        Aka = string.Join("\r\n", res.Akas ?? new List<string>());
        GroupMembers = string.Join("\r\n", res.GroupMembers ??  new List<string>());
        MemberOf = string.Join("\r\n", res.MemberOf ??  new List<string>());
        Similar = string.Join("\r\n", res.SimilarArtists ?? new List<string>());
        InfluencedBy = string.Join("\r\n", res.InfluencedBy ?? new List<string>());
        Followers = string.Join("\r\n", res.Followers ?? new List<string>());
        SeeAlso = string.Join("\r\n", res.SeeAlso ?? new List<string>());
        Performed = string.Join("\r\n", res.PerformedSongsBy ?? new List<string>());
    }

    /// <summary>
    /// Applies a plugin result. With a loaded Artist, the result is merged into the model first,
    /// and the scalar properties are then read back from _artist (the same object) so they show the
    /// merged values. Without an Artist, a new one is built from the result. A null result returns
    /// early and skips PostDownloadAction.
    /// </summary>
    public async Task SetDownloadedDataAsync(PluginArtist res)
    {
        _log.Info("SetDownloadedDataAsync");
        
        if(res == null)
        {
            _log.Info("result is null");
            return;
        }
        
        // Only logged. _artist is the backing field of Artist, so the else branch below handles
        // this case.
        if(_artist == null)
        {
            _log.Info("_artist is null");
        }

        if (Artist != null)
        {
            _log.Info("MergeArtistWithPluginArtist");
            GeneralAppHelpers.MergeArtistWithPluginArtist(Artist, res);
            ArtistSortOrder = _artist != null ? _artist.ArtistSortOrder : string.Empty;
            _log.Info("ArtistSort");
            BornName = _artist != null ? _artist.BornName : string.Empty;
            _log.Info("BornName");
            Country = _artist != null ? _artist.Country : string.Empty;
            _log.Info("Country");
            ArtistWebPage = _artist != null ? _artist.ArtistUrl : string.Empty;
            _log.Info("ArtistWebPage");
            DiscogsArtistId = res.DiscogsArtistId;
            _log.Info("DiscogsArtistId");
            // This assignment can fire PostDownloadAction through the IsArtist setter when the
            // value changes.
            IsArtist = !res.IsGroup;
            _log.Info("IsArtist");
            Formed = _artist?.Formed ?? 0;
            _log.Info("Formed");
            Disbanded = _artist?.Disbanded ?? 0;
            _log.Info("Disbanded");
            // The plugin's biography wins when it is non-empty; otherwise the existing text is
            // kept.
            var localBio = string.IsNullOrEmpty(res.Biography) ? Artist.Biography : res.Biography;
            _log.Info("LocalBio");
            localBio = await ResolveDiscogsLinksFromBiography(localBio);
            _log.Info("ResolveDiscogsLinksFromBiography");
            // Extraction uses the plugin's biography, not localBio, and only fills Country when it
            // is still empty after the merge.
            var resolvedFromBio = ResolveCountryFromBio(res.Biography);
            if (string.IsNullOrEmpty(Country))
            {
                Country = resolvedFromBio;
            }
            _log.Info("ResolveCountry");
            // Refines the value just set from IsGroup, such as turning it false when two or more
            // members were found.
            IsArtist = ResolveIsArtist(res, IsArtist);
            _log.Info("ResolveIsArtist");
            // Must follow the Formed assignment above so a date parsed from the biography can
            // override it.
            ResolveFormedDateFromBio(res);
            _log.Info("ResolveFormedDateFromBio");
            Biography = RenderBiography(localBio);
            _log.Info("RenderBiography");
            // A URL is downloaded to a local file here; an empty ImageName leaves the current
            // picture.
            UpdatePicture(res.ImageName);
            _log.Info("UpdatePicture");
            // Relations are merged rather than replaced, so names already in the editor are kept.
            Aka = MergeResultContents(Aka, res.Akas, "Aka");
            GroupMembers = MergeResultContents(GroupMembers, res.GroupMembers, "GroupMembers");
            MemberOf = MergeResultContents(MemberOf, res.MemberOf, "MemberOf");
            Similar = MergeResultContents(Similar, res.SimilarArtists, "Similar");
            InfluencedBy = MergeResultContents(InfluencedBy, res.InfluencedBy, "InfluencedBy");
            Followers = MergeResultContents(Followers, res.Followers, "Followers");
            SeeAlso = MergeResultContents(SeeAlso, res.SeeAlso, "SeeAlso");
            Performed = MergeResultContents(Performed, res.PerformedSongsBy, "PerformedSongsBy");
            _log.Info("Relations");
            if (res.IsGroup)
            {
                Artist.IsArtist = false;
            }
            _log.Info("parsingDone");
        }
        else
        {
            _log.Info("PopulateEmptyArtist");
            PopulateEmptyArtist(res);
        }
        
        // Runs for both the merge and the new-artist paths, but not for a null result.
        PostDownloadAction?.Invoke();
    }

    /// <summary>
    /// Downloads through the engine using the globally selected info plugins. Exceptions are shown
    /// in an error dialog on the UI thread. IsDownloading is cleared at the end of every path.
    /// Unlike DownloadUsingSpecificPlugin, it does not invoke UpdateAction.
    /// </summary>
    private async void ExecuteDownloadInfo(object? param)
    {
        if(Artist == null)
            return;
        try
        {
            IsDownloading = true;
            
            var requestResuslt = new PluginArtist(){Name = Artist.ArtistName, DiscogsArtistId = DiscogsArtistId};
            var res = await _pluginEngine.DownloadArtistInformation(requestResuslt, HeliumGlobal.SelectedArtistInfoPlugins);
            if (res == null)
            {
                _log.Warning("Download result is null");
                IsDownloading = false;
                return;
            }

            await SetDownloadedDataAsync(res);
        }
        catch (Exception ex)
        {
            GeneralAppHelpers.InvokeOnUiThread(() => Dialogs.MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex));
        }
        IsDownloading = false;
    }

    

    /// <summary>
    /// Opens the file picker at the artist's current image path. A non-empty choice only becomes
    /// SelectedPicture and is announced through the event; files are changed only when StoreChanges
    /// compares it with _originalPicture.
    /// </summary>
    private void ExecuteChangePicture(object? param)
    {
        if(_artist == null)
            return;
        var currentPicture = GeneralAppHelpers.GetPath(GeneralAppHelpers.GetImagePath(_artist.ArtistPicturePath,
            HeliumGlobal.Instance.ArtistImageFolder));
        
        var result = SelectPictureFileHelper.SelectFile(currentPicture);
        if (!string.IsNullOrEmpty(result))
        {
            SelectedPicture = result;
            _eventAggregator.Publish(new EditArtistPictureChangedEvent {ArtistId = Artist.ArtistId, NewPicture = result});
        }
    }

    /// <summary>
    /// The helper is given the artist id and returns the path of the pasted image, or an empty
    /// value when nothing was pasted.
    /// </summary>
    private void ExecutePastePicture(object? param)
    {
        if(_artist == null)
            return;
        var result = GeneralAppHelpers.PerformPasteArtistImage(_artist.ArtistId);
        if (!string.IsNullOrEmpty(result))
        {
            SelectedPicture = result;
            _eventAggregator.Publish(new EditArtistPictureChangedEvent {ArtistId = Artist.ArtistId, NewPicture = result});
        }
    }

    /// <summary>
    /// Accepts either a DropHelper, whose Filename is used without an existence check, or a plain
    /// path string, which is ignored unless the file exists. Errors are logged.
    /// </summary>
    private void ExecuteDropPicture(object? param)
    {
        try
        {
            if (param is DropHelper dropHelper)
            {
                SelectedPicture = dropHelper.Filename;
                _eventAggregator.Publish(new EditArtistPictureChangedEvent {ArtistId = Artist.ArtistId, NewPicture = dropHelper.Filename});
            }
            else if (param is string filename)
            {
                if(!System.IO.File.Exists(filename))
                    return;
                SelectedPicture = filename;
                _eventAggregator.Publish(new EditArtistPictureChangedEvent {ArtistId = Artist.ArtistId, NewPicture = filename});
            }
        }
        catch (Exception ex)
        {
            _log.Warning($"Error in ExecuteDropPicture: {ex.Message}\n{ex.StackTrace}");
        }
    }

    /// <summary>
    /// Copies the current DiscogsArtistId into ArtistIdSearch before the download so the helper can
    /// use it. The picture is applied only when the returned file exists, and the event is awaited
    /// with PublishAsync.
    /// </summary>
    private async void ExecuteDownloadPicture(object? param)
    {
        if(_artist == null)
            return;

        _artist.ArtistIdSearch = DiscogsArtistId;
        var result = await PluginHelper.DownloadArtistPictureAsync(_artist);
        if (result != null)
        {
            if (System.IO.File.Exists(result.Filename))
            {
                SelectedPicture = result.Filename;
                await _eventAggregator.PublishAsync(new EditArtistPictureChangedEvent() {ArtistId = Artist.ArtistId, NewPicture = result.Filename});
            }
        }
    }

    /// <summary>
    /// Sets the default artist placeholder path instead of clearing the picture. Unless that path
    /// is empty, the save step treats it as a picture update and not as a removal.
    /// </summary>
    private void ExecuteRemovePicture(object? param)
    {
        if(Artist == null)
            return;
        var image = Converters.DefaultImageProvider.GetDefaultImagePath(Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Artist);
        SelectedPicture = image;
        _eventAggregator.Publish(new EditArtistPictureChangedEvent {ArtistId = Artist.ArtistId, NewPicture = image});
    }

    

    #region Properties

    public string? ArtistSortOrder
    {
        get => _artistSortOrder;
        set
        {
            _artistSortOrder = value;
            OnPropertyChanged(() => ArtistSortOrder);
        }
    }

    public string? BornName
    {
        get => _bornName;
        set
        {
            _bornName = value;
            OnPropertyChanged(() => BornName);
        }
    }

    public string? Country
    {
        get => _country;
        set
        {
            _country = value;
            OnPropertyChanged(() => Country);
        }
    }

    public string? ArtistWebPage
    {
        get => _artistWebPage;
        set
        {
            _artistWebPage = value;
            OnPropertyChanged(() => ArtistWebPage);
        }
    }

    public string? DiscogsArtistId
    {
        get => _discogsArtistId;
        set
        {
            _discogsArtistId = value;
            OnPropertyChanged(() => DiscogsArtistId);
        }
    }

    /// <summary>
    /// Notifies and invokes PostDownloadAction only when the value actually changes, so repeated
    /// assignments are cheap.
    /// </summary>
    public bool IsArtist
    {
        get => _isArtist;
        set
        {
            if(value != _isArtist)
            {
                _isArtist = value;
                OnPropertyChanged(() => IsArtist);
                PostDownloadAction?.Invoke();
            }
        }
    }

    public bool IsLight
    {
        get => _isLight;
        set { _isLight = value; OnPropertyChanged(() => IsLight);}
    }

    public int Formed
    {
        get => _formed;
        set
        {
            _formed = value;
            OnPropertyChanged(() => Formed);
        }
    }

    public int Disbanded
    {
        get => _disbanded;
        set
        {
            _disbanded = value;
            OnPropertyChanged(() => Disbanded);
        }
    }
    /// <summary>
    /// Stored as text; ResolveFormedDateFromBio writes it as MMDD or as an empty string.
    /// </summary>
    public string? FormedDate
    {
        get => _formedDate;
        set
        {
            _formedDate = value;
            OnPropertyChanged(() => FormedDate);
        }
    }

    public string? DisbandedDate
    {
        get => _disbandedDate;
        set
        {
            _disbandedDate = value;
            OnPropertyChanged(() => DisbandedDate);
        }
    }


    public string? SelectedPicture
    {
        get => _selectedPicture;
        set
        {
            _selectedPicture = value;
            OnPropertyChanged(() => SelectedPicture);
        }
    }

    public string? Aka
    {
        get => _aka;
        set {_aka = value; OnPropertyChanged(() => Aka);}
    }

    public string? GroupMembers
    {
        get => _groupMembers;
        set {_groupMembers = value; OnPropertyChanged(() => GroupMembers);}
    }
    public string? MemberOf
    {
        get => _memberOf;
        set {_memberOf = value; OnPropertyChanged(() => MemberOf);}
    }
    public string? Similar
    {
        get => _similar;
        set {_similar = value; OnPropertyChanged(() => Similar);}
    }
    public string? InfluencedBy
    {
        get => _influencedBy;
        set {_influencedBy = value; OnPropertyChanged(() => InfluencedBy);}
    }
    public string? Followers
    {
        get => _followers;
        set {_followers = value; OnPropertyChanged(() => Followers);}
    }
    public string? SeeAlso
    {
        get => _seeAlso;
        set {_seeAlso = value; OnPropertyChanged(() => SeeAlso);}
    }
    public string? Performed
    {
        get => _performed;
        set {_performed = value; OnPropertyChanged(() => Performed);}
    }

    /// <summary>
    /// Setting it to true also replaces ProgressText with the translated download message, so any
    /// custom text must be set after this, as the save does.
    /// </summary>
    public bool IsDownloading
    {
        get => _isDownloading;
        set
        {
            if (value)
            {
                ProgressText = TranslationHelper.GetString("DownloadingData");
            }
            _isDownloading = value; OnPropertyChanged(() => IsDownloading);
        }
    }
    public string? ProgressText
    {
        get => _progressText;
        set {_progressText = value; OnPropertyChanged(() => ProgressText);}
    }
    /// <summary>
    /// Shares its backing field with _artist, which the other methods read directly.
    /// </summary>
    public HeliumArtist? Artist
    {
        get => _artist;
        set
        {
            _artist = value;
            OnPropertyChanged(() => Artist);  
        }
    }
    #endregion
    private string? _biography;
    private readonly Helium.App.Dal.Interfaces.IHeliumTracksCache _tracksCache;
    private readonly Helium.Abstractions.Interfaces.IImLog _log;
    private readonly Helium.App.PluginEngines.DownloadPlugins.Interfaces.IHeliumDownloadPluginEngine _pluginEngine;
    private readonly Helium.App.Classes.IEventAggregator _eventAggregator;
    private readonly Helium.Business.Interfaces.IArtistViewBusiness _artistViewBusiness;
    private readonly IFromGenerator _fromGenerator;
    private readonly Helium.App.Dal.Interfaces.IHeliumArtistCache _artistCache;
    private readonly Abstractions.Interfaces.IConnectionProps _connectionProps;

    /// <summary>
    /// Biography property containing the artist's biography text.
    /// Setting this property will trigger the BindAction.
    /// </summary>
    public string? Biography
    {
        get => _biography;
        set
        {
            _biography = value;
            OnPropertyChanged(() => Biography);
            BindAction?.Invoke();
        }
    }
    /// <summary>
    /// Populate fills this field directly, so no Countries change notification is raised for it.
    /// </summary>
    private ObservableCollection<HeliumCountry> _countries;
    public ObservableCollection<HeliumCountry> Countries
    {
        get => _countries;
        set
        {
            _countries = value;
            OnPropertyChanged(() => Countries);
        }
    }
    /// <summary>
    /// Loads the artist by id, then the countries, biography, scalar fields, Discogs id and the
    /// eight relation types, each joined with CRLF. If the artist is not found, it returns before
    /// anything else is loaded. Any exception at any step is logged and sets _relationsLoadFailed,
    /// which later stops the save from writing relations.
    /// </summary>
    public async Task Populate(int artistId)
    {
        try
        {
            IsPopulating = true;
            _relationsLoadFailed = false;

            Artist = await _artistViewBusiness.GetSpecificArtistNoDetailAsync(artistId);

            if (Artist == null)
            {
                return;
            }

            _countries = new ObservableCollection<HeliumCountry>(await _artistViewBusiness.CountriesAsync());

            var bio = _artistViewBusiness.GetBiography(artistId, false);
            // An empty sort order falls back to the artist's name.
            ArtistSortOrder = string.IsNullOrEmpty(_artist.ArtistSortOrder) ? _artist.ArtistName : _artist.ArtistSortOrder;
            BornName = _artist.BornName;
            // Maps the stored CountryId to its display name; an id with no match becomes an empty
            // string.
            var resCts = _countries.FirstOrDefault(x => x.Id == Artist.CountryId);
            Country = resCts?.DisplayName ?? string.Empty;
            ArtistWebPage = _artist.ArtistUrl;
            DiscogsArtistId = await GeneralAppHelpers.GetDiscogsArtistId(artistId);
            IsArtist = _artist.IsArtist;
            Formed = _artist.Formed;
            FormedDate = _artist.FormedDate;
            Disbanded = _artist.Disbanded;
            DisbandedDate = _artist.DisbandedDate;
            Biography = bio;
            // Snapshots taken after the Biography and SelectedPicture assignments, so they hold
            // the loaded values for RestoreData and the picture comparison at save.
            _oldBiography = _biography;
            SelectedPicture = Artist.ArtistPicturePath;
            _originalPicture = SelectedPicture;

            var rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Aka);
            Aka = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.GroupMembers);
            GroupMembers = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.MemberOf);
            MemberOf = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Similar);
            Similar = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.InfluencedBy);
            InfluencedBy = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Followers);
            Followers = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.SeeAlso);
            SeeAlso = string.Join("\r\n", rel);
            rel = await _artistViewBusiness.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.PerformedSongsBy);
            Performed = string.Join("\r\n", rel);
            PostDownloadAction?.Invoke();
        }
        catch (Exception ex)
        {
            _log.Warning($"Error in Populate: {ex.Message}");
            _relationsLoadFailed = true;
        }
        IsPopulating = false;
    }

    /// <summary>
    /// Writes the snapshot onto the model directly and not through the Biography property, so
    /// BindAction is not triggered.
    /// </summary>
    public void RestoreData()
    {
        if (Artist == null)
        {
            return;
        }
        Artist.Biography = _oldBiography;
    }

    /// <summary>
    /// Compares against the model's Country, not the edited Country property, ignoring case. It
    /// returns null when countries are not loaded or none match.
    /// </summary>
    public HeliumCountry? SelectedCountry => _countries?.FirstOrDefault(x => x.DisplayName.Equals(Artist.Country, StringComparison.InvariantCultureIgnoreCase));
    
    /// <summary>
    /// CurrentOperationPhase is set to a numbered value at each step (0 to 10) so the phase reached
    /// can be read globally. An artist with ArtistId -1 first gets an id from the name cache or
    /// from creating the artist. Exceptions are logged and clear IsDownloading, and the window is
    /// not closed in that case.
    /// </summary>
    public async Task StoreChanges()
    {
        HeliumGlobal.Instance.CurrentOperationPhase = 0; 
        if(Artist == null)
            return;
        
        // Captured before the id is replaced below, since afterwards ArtistId is no longer -1.
        NeedToBindTracks = Artist.ArtistId == -1;
        try
        {
            if (Artist.ArtistId == -1)
            {
                HeliumGlobal.Instance.CurrentOperationPhase = 1;
                var res = _artistViewBusiness.GetArtistByNameFromCache(Artist.ArtistName);
                HeliumGlobal.Instance.CurrentOperationPhase = 2;
                if (res == null)
                {
                    Artist.ArtistId = await _artistViewBusiness.CreateArtistAsync(Artist.ArtistName);
                }
                else
                {
                    Artist.ArtistId = res.ArtistId;
                }
                HeliumGlobal.Instance.CurrentOperationPhase = 3;
            }
            await InternalExecuteStoreChanges();
        }
        catch (Exception ex)
        {
            var artistName = Artist != null ? Artist.ArtistName : "Null artist";
            _log.Warning($"EditArtistVm: ExecuteStoreChanges: {ex.Message}: null: {Artist == null}, artist: {artistName}");
            IsDownloading = false;
        }
    }

    private async void ExecuteStoreChanges(object? param)
    {
        UpdateBioAction?.Invoke();
        await StoreChanges();
    }

    /// <summary>
    /// Copies the edited scalar fields and biography onto the model; relations, picture and Discogs
    /// id are saved separately.
    /// </summary>
    private void MapViewModelToArtist()
    {
        Artist.ArtistSortOrder = ArtistSortOrder;
        Artist.BornName = BornName;
        Artist.Country = Country;
        Artist.ArtistUrl = ArtistWebPage;
        Artist.IsArtist = IsArtist;
        Artist.Formed = Formed;
        Artist.FormedDate = FormedDate;
        Artist.Disbanded = Disbanded;
        Artist.DisbandedDate = DisbandedDate;
        Artist.Biography = Biography;
    }

    /// <summary>
    /// Saves in a fixed order: model fields, country, picture, relations, Discogs id, then the sort
    /// order on tracks. It finally closes the window on the UI thread.
    /// </summary>
    private async Task InternalExecuteStoreChanges()
    {
        IsDownloading = true;
        ProgressText = "Saving data";

        // Must be computed before MapViewModelToArtist overwrites Artist.ArtistSortOrder, or the
        // change would never be detected.
        var sortOrderChanged = !ArtistSortOrder.Equals(Artist.ArtistSortOrder);
        MapViewModelToArtist();
        
        HeliumGlobal.Instance.CurrentOperationPhase = 4;
        var matchingCountry = _countries?.FirstOrDefault(x => x.DisplayName.Equals(Artist.Country, StringComparison.InvariantCultureIgnoreCase));
        // An existing country name is reused by id; otherwise the business layer is asked to
        // ensure a country with that name.
        Artist.CountryId = matchingCountry?.Id ?? _artistViewBusiness.EnsureCountry(Artist.Country);
        HeliumGlobal.Instance.CurrentOperationPhase = 5;
        _artistViewBusiness.UpdateArtistInformation(Artist); 
        HeliumGlobal.Instance.CurrentOperationPhase = 6;
        if (!string.Equals(_originalPicture, _selectedPicture))
        {
            // An empty selection removes the stored picture, and any other path replaces it.
            // Nothing is done if the picture is the same as at load time.
            ResultingImage = string.IsNullOrEmpty(_selectedPicture) ? SelectPictureFileHelper.RemoveArtistPicture(_artist) : SelectPictureFileHelper.UpdateArtistPicture(_artist, _selectedPicture);
        }
        HeliumGlobal.Instance.CurrentOperationPhase = 7;
        // Relations that failed to load are left as stored, so a save does not wipe them.
        if (!_relationsLoadFailed)
            await UpdateRelationsForArtist(_artistViewBusiness);
        HeliumGlobal.Instance.CurrentOperationPhase = 8;
        await SaveDiscogsId();
        HeliumGlobal.Instance.CurrentOperationPhase = 9;
        if (sortOrderChanged)
        {
            await InternalUpdateSortOrder();
            HeliumGlobal.Instance.CurrentOperationPhase = 10;
        }

            
        IsDownloading = false;
        GeneralAppHelpers.InvokeOnUiThread(() => { CloseWindowAction?.Invoke(); });
    }

    /// <summary>
    /// Updates the sort order in the artist-detail table, then walks every linked track in the
    /// in-memory cache and sets SortName on this artist's entries, so cached tracks match without a
    /// reload.
    /// </summary>
    private async Task InternalUpdateSortOrder()
    {
        await _artistViewBusiness.UpdateSortOrderInTblArtistXDetail(Artist.ArtistId, ArtistSortOrder);
        var detailIds = await _artistViewBusiness.GetDetailIdsFromArtistXDetailByArtistId(Artist.ArtistId);
        foreach (var id in detailIds)
        {
            var track = _tracksCache.GetById(id);
            if (track != null)
            {
                if (track.Artists != null)
                {
                    foreach (var a in track.Artists)
                    {
                        if (a.ArtistId == Artist.ArtistId)
                        {
                            a.SortName = ArtistSortOrder;
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Nothing is stored when DiscogsArtistId is empty, so an existing stored id is not cleared by
    /// an empty field.
    /// </summary>
    private async Task SaveDiscogsId()
    {
        if (!string.IsNullOrEmpty(DiscogsArtistId))
        {
            var gb = Business.GeneralBusiness.GeneralBusinessFactory(_connectionProps, _log, _fromGenerator);
            var item = new Helium.App.Dal.Repositories.IdReferenceItem(BrateRix.Abstractions.Entities.Enums.PluginExternalIds.DiscogsArtistId, Artist.ArtistId, DiscogsArtistId);
            await gb.UpdateIdReference(item);
            item = new Helium.App.Dal.Repositories.IdReferenceItem(BrateRix.Abstractions.Entities.Enums.PluginExternalIds.DiscogsArtistId, Artist.ArtistId, DiscogsArtistId);
            await gb.UpdateIdReference(item);
        }
    }

    /// <summary>
    /// Packs the eight line-based relation strings into OriginalArtistContents under the current
    /// ArtistId and hands them, together with the artist name and artist cache, to the business
    /// layer.
    /// </summary>
    private async Task UpdateRelationsForArtist(Business.Interfaces.IArtistViewBusiness ab)
    {
        var contents = new OriginalArtistContents()
        {
            OriginalArtistId = Artist.ArtistId, Aka = Aka,
            Followers = Followers, GroupMembers = GroupMembers, InfluencedBy = InfluencedBy, MemberOf = MemberOf,
            Performed = Performed, SeeAlso = SeeAlso, Similar = Similar
        };
        await ab.UpdateRelationsForArtist(Artist.ArtistName, contents, _artistCache);
    }

    /// <summary>
    /// A source starting with "http" (ignoring case) is downloaded or looked up through the plugin
    /// helper, and any other value is used as a path as it is. An empty source, or an exception,
    /// leaves SelectedPicture unchanged.
    /// </summary>
    private void UpdatePicture(string source)
    {
        try
        {
            if (!string.IsNullOrEmpty(source))
            {
                if (source.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                {
                    SelectedPicture = PluginHelper.DownloadImageIfNeeded(source);
                }
                else
                {
                    SelectedPicture = source;
                }
                _log.Debug("UpdatePicture SelectedPicture:" + SelectedPicture);
            }
            else
            {
                _log.Debug("UpdatePicture source is null or empty");
            }
        }
        catch (Exception ex)
        {
            _log.Warning($"UpdatePicture could not set picture: {source}, {ex.Message}\n{ex.StackTrace}");
        }
    }
    
    /// <summary>
    /// Applies previously cached contents to a loaded artist and does nothing when Artist is null.
    /// Unlike SetDownloadedDataAsync, relations and scalar fields are replaced by the cached values
    /// rather than merged. Only the sort order falls back to the artist's own value when the cached
    /// one is empty.
    /// </summary>
    public void SetCacheData(OriginalArtistContents? contents)
    {
        if(Artist != null)
        {
            GeneralAppHelpers.MergeArtistWithContentData(Artist, contents);
            ArtistSortOrder = string.IsNullOrEmpty(contents.SortOrder) ? Artist.ArtistSortOrder : contents.SortOrder;
            BornName = contents.BornName;
            Country = contents.Country;
            ArtistWebPage = contents.ArtistUrl;
            DiscogsArtistId = contents.DiscogsArtistId;
            IsArtist = !contents.IsGroup;
            Formed = contents.Formed;
            FormedDate = contents.FormedDate;
            Disbanded = contents.Disbanded;
            DisbandedDate = contents.DisbandedDate;
            Biography = contents.Biography;
            _log.Debug("LoadFromCache: " + Artist.ArtistName + ", pic:" + contents.ImageSource);
            if(HeliumGlobal.Instance.ExtendedLogging)
                _log.Debug(System.IO.File.Exists(contents.ImageSource) ?  "Image exists: " + contents.ImageSource : "Image does not exists: " + contents.ImageSource);

            // Routed through UpdatePicture so that a cached URL is downloaded rather than set as a
            // path.
            UpdatePicture(contents.ImageSource);
            Aka = contents.Aka;
            GroupMembers = contents.GroupMembers;
            MemberOf = contents.MemberOf;
            Similar = contents.Similar;
            InfluencedBy = contents.InfluencedBy;
            Followers = contents.Followers;
            SeeAlso = contents.SeeAlso;
            Performed = contents.Performed;     
        }

    }
}
