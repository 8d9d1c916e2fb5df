/*
 * Backs the countries options page, which edits two separate things: the country list in the
 * database and the flag definitions kept by FlagManager. Countries load on a background task with
 * retries on lock errors; add, edit and delete each build a GeneralBusiness, write to the database
 * and then rebuild Countries sorted or reload it. Flag definitions are copied into a static
 * dictionary by Init, edited one key at a time as newline-joined text in ActiveContents through
 * SetSelectedIndex, and written back by SaveFlagDefinitions. Init must run before
 * SetSelectedIndex, which reads the dictionary Init builds.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Dialogs;
using Helium.App.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Countries;

public class OptionsCountriesViewModel : ViewModelBase
{
    #region Commands
    public RelayCommand AddCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand DeleteCommand { get; }
    #endregion

    /// <summary>
    /// _selectedCountryIndex indexes Countries and _selectedIndex indexes the flag dictionary; -1
    /// means nothing is selected in either.
    /// </summary>
    private int _selectedCountryIndex = -1;
    private int _selectedIndex = -1;

    public OptionsCountriesViewModel()
    {
        AddCommand = new RelayCommand(ExecuteAddCommand);
        // Edit and delete can only execute once a country row is selected.
        EditCommand = new RelayCommand(ExecuteEditCommand, () => SelectedCountryIndex != -1);
        DeleteCommand = new RelayCommand(ExecuteDeleteCommand, () => SelectedCountryIndex != -1);
    }

    #region Properties
    private System.Collections.ObjectModel.ObservableCollection<Helium.App.Dal.Repositories.CountryDto> _countries;
    public System.Collections.ObjectModel.ObservableCollection<Helium.App.Dal.Repositories.CountryDto> Countries
    {
        get => _countries;
        set
        {
            _countries = value;
            OnPropertyChanged(nameof(Countries));
        }
    }

    private System.Collections.ObjectModel.ObservableCollection<FlagComboItem> _comboItems;
    public System.Collections.ObjectModel.ObservableCollection<FlagComboItem> ComboItems
    {
        get => _comboItems;
        set
        {
            _comboItems = value;
            OnPropertyChanged(nameof(ComboItems));
        }
    }

    private string _activeContents;
    public string ActiveContents
    {
        get => _activeContents;
        set
        {
            _activeContents = value;
            OnPropertyChanged(nameof(ActiveContents));
        }
    }

    public int SelectedCountryIndex
    {
        get => _selectedCountryIndex;
        set
        {
            _selectedCountryIndex = value;
            OnPropertyChanged(nameof(SelectedCountryIndex));
        }
    }

    /// <summary>
    /// Static, so every instance shares the same working copy; each Init call replaces it.
    /// </summary>
    private static Dictionary<string, List<string>> _lookup { get; set; }
    #endregion

    #region Methods

    public void Init()
    {
        // Each list is copied, so edits stay out of FlagManager.Lookup until SaveFlagDefinitions.
        _lookup = new Dictionary<string, List<string>>();
        foreach (var key in FlagManager.Lookup.Keys)
        {
            _lookup[key] = new List<string>();
            foreach (var line in FlagManager.Lookup[key])
            {
                _lookup[key].Add(line);
            }
        }
        var items = new List<FlagComboItem>();
        // The combo items follow the same key order as _lookup, which lets SetSelectedIndex map a
        // combo position back to a key with ElementAt. The first line of each list becomes the
        // label, so every key needs at least one line or First throws.
        foreach (string key in _lookup.Keys)
        {
            items.Add(new FlagComboItem(key, _lookup[key].First()));
        }

        ComboItems = new System.Collections.ObjectModel.ObservableCollection<FlagComboItem>(items);
    }

    public async Task LoadCountriesAsync()
    {
        try
        {
            // The query runs on a thread-pool thread; ConfigureAwait(true) resumes on the caller's
            // context, so Countries is assigned there.
            var result = await System.Threading.Tasks.Task.Run(GetCountriesWithRetry).ConfigureAwait(true);
            Countries = new System.Collections.ObjectModel.ObservableCollection<Helium.App.Dal.Repositories.CountryDto>(result);
        }
        catch (Exception ex)
        {
            // Any failure, including a fourth locked attempt, is logged and leaves an empty
            // collection rather than null.
            ServiceLocator.Instance.Log.Error($"OptionsCountriesViewModel.Init: Could not load countries from database: {ex.Message}\n{ex.StackTrace}");
            Countries = new System.Collections.ObjectModel.ObservableCollection<Helium.App.Dal.Repositories.CountryDto>();
        }
    }

    /// <summary>
    /// Retries country loading when a transient lock is detected, since the database
    /// may be momentarily locked by other concurrent operations.
    /// </summary>
    private static readonly int[] RetryDelaysMs = [500, 1000, 2000];

    private static System.Collections.Generic.List<Helium.App.Dal.Repositories.CountryDto> GetCountriesWithRetry()
    {
        // Example: three failures whose message contains "locked" wait 500, 1000 and 2000 ms, 3.5
        // s in all; the fourth attempt's exception no longer passes the filter and reaches the
        // caller. Any other exception escapes on the first attempt.
        for (int attempt = 0; attempt <= RetryDelaysMs.Length; attempt++)
        {
            try
            {
                return InternalGetCountries();
            }
            catch (Exception ex) when (ex.Message.Contains("locked") && attempt < RetryDelaysMs.Length)
            {
                System.Threading.Thread.Sleep(RetryDelaysMs[attempt]);
            }
        }
        return InternalGetCountries();
    }

    private static System.Collections.Generic.List<Helium.App.Dal.Repositories.CountryDto> InternalGetCountries()
    {
        // Services come from the service locator on each call, and a new GeneralBusiness is built
        // for this single query.
        var fromGenerator = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Core.Utils.IFromGenerator>();
        var business = Helium.Business.GeneralBusiness.GeneralBusinessFactory(
            Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>(),
            Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log,
            fromGenerator);
        return business.GetCountries().ToList();
    }

    public void SetSelectedIndex(int index)
    {
        // The text edited for the previous key is stored before ActiveContents is replaced, or
        // switching keys would drop the edits.
        if (_selectedIndex >= 0)
        {
            InternalStoreCurrentMappings();
        }

        try
        {
            _selectedIndex = index;
            // ElementAt walks the dictionary in enumeration order, the same order Init used for
            // ComboItems. An out-of-range index throws and is only logged as a warning.
            var kvp = _lookup.ElementAt(_selectedIndex);
            ActiveContents = String.Join(Environment.NewLine, kvp.Value);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Error setting country id: " + ex.Message);
        }
    }

    /// <summary>
    /// Lines were joined with Environment.NewLine, so splitting on it restores them: "a" and "b"
    /// joined round-trip to two entries, and empty text becomes one empty entry.
    /// </summary>
    private void InternalStoreCurrentMappings()
    {
        if (_selectedIndex < 0)
        {
            return;
        }
        // Save edited lines
        string[] lines = ActiveContents.Split(Environment.NewLine);
        string key = _lookup.Keys.ElementAt(_selectedIndex);
        _lookup[key] = lines.ToList();
    }

    public void SetSelectedCountryIndex(int idx)
    {
        // Sets the field without raising PropertyChanged.
        _selectedCountryIndex = idx;
    }

    public void SaveFlagDefinitions()
    {
        // The text still open in ActiveContents is stored first, so the last key edited is part of
        // the save.
        InternalStoreCurrentMappings();
        FlagManager.SaveFlagDefinition(_lookup, true);
    }

    #endregion

    #region Event handlers

    private void ExecuteAddCommand(object param)
    {
        if (Countries == null)
        {
            return;
        }
        // Empty or whitespace-only input cancels. The duplicate check ignores case under the
        // current culture, so adding "france" when "France" exists only shows a message.
        var res = ScriptInputDialog.InputDialog(TranslationHelper.GetString("AddCountry", StringCasing.Normal), string.Empty);
        if (res.Trim() == String.Empty)
        {
            return;
        }
        var fromGenerator = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Core.Utils.IFromGenerator>();
        var business = Helium.Business.GeneralBusiness.GeneralBusinessFactory(
            Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>(),
            Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log,
            fromGenerator);

        if (Countries.FirstOrDefault(x => x.DisplayName.Equals(res, StringComparison.CurrentCultureIgnoreCase)) != null)
        {
            MessageBox.Show($"country {res} already exists");
            return;
        }

        // The id returned by the database is used for the new row, which is appended before the
        // whole list is rebuilt in DisplayName order.
        int newId = business.AddCountry(res);
        var temp = _countries;
        temp.Add(new Helium.App.Dal.Repositories.CountryDto(newId, res));
        Countries = new ObservableCollection<Helium.App.Dal.Repositories.CountryDto>(temp.OrderBy(x => x.DisplayName));
    }

    private void ExecuteEditCommand(object param)
    {
        // The command's CanExecute keeps this from running while the index is -1.
        var selected = _countries.ElementAt(_selectedCountryIndex);

        var res = ScriptInputDialog.InputDialog(TranslationHelper.GetString("EditCountry", StringCasing.Normal), selected.DisplayName);
        if (res.Trim() == string.Empty)
        {
            return;
        }

        var fromGenerator = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Core.Utils.IFromGenerator>();
        var business = Helium.Business.GeneralBusiness.GeneralBusinessFactory(
            Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>(),
            Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log,
            fromGenerator);

        if (Countries.FirstOrDefault(x => x.DisplayName.Equals(res, StringComparison.CurrentCultureIgnoreCase)) != null)
        {
            MessageBox.Show($"country {res} already exists");
            return;
        }

        business.UpdateCountry(res, selected.Id);
        // CountryDto is copied with only DisplayName changed, then the list is rebuilt sorted by
        // name, so the edited row may move.
        Countries[_selectedCountryIndex] = selected with { DisplayName = res };
        var temp = _countries;
        Countries = new ObservableCollection<Helium.App.Dal.Repositories.CountryDto>(temp.OrderBy(x => x.DisplayName));
    }

    private void ExecuteDeleteCommand(object param)
    {
        var selected = _countries.ElementAt(_selectedCountryIndex);

        // Confirm returns before the user answers; the delegate deletes later, and a null
        // DialogResult counts as no.
        RadWindow.Confirm(TranslationHelper.GetString("DeleteCountry", StringCasing.Normal),
        delegate (object s, WindowClosedEventArgs args)
            {
                if (args.DialogResult.GetValueOrDefault())
                {
                    var fromGenerator = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Core.Utils.IFromGenerator>();
                    var business = Helium.Business.GeneralBusiness.GeneralBusinessFactory(
                        Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>(),
                        Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log,
                        fromGenerator);
                    var artistCache = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.ArtistCache;
                    var labelCache = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.LabelCache;
                    // The artist and label caches are passed along with the id.
                    business.DeleteCountry(selected.Id, artistCache, labelCache);
                    // The list is reloaded from the database rather than edited locally, without
                    // the retry used when loading.
                    var countries = InternalGetCountries();
                    Countries = new ObservableCollection<Helium.App.Dal.Repositories.CountryDto>(countries);
                }
            });
    }

    /// <summary>
    /// Key is the flag dictionary key and DisplayName the first line of its list, as built in Init.
    /// </summary>
    public record FlagComboItem(string Key, string DisplayName);

    #endregion
}
