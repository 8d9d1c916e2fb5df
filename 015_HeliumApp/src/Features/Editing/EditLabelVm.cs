/*
 * Backs a label editor. Populate loads a stored label, its parent, the country list and its
 * sublabels into bindable fields, and StoreChanges writes the edited values back, resolving the
 * label by name when its id is -1. Picture commands only change SelectedPicture; the file work
 * happens in StoreChanges, which compares that value with the picture captured at load time.
 * Downloaded plugin information flows through SetInformationFromResult, which can create a
 * placeholder label with id -1 for StoreChanges to match or create. IsDownloading is raised around
 * store and download work, and the owner supplies UpdateModelAction and UpdateDownloadAction as
 * hooks that run before and after a download.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;
using System.Text;

namespace Helium.App.Features.Editing;

public class EditLabelVm : ViewModelBase
{
    private bool _isDownloading;

    private string? _selectedPicture;
    private string? _profile;
    private string? _oldProfile = string.Empty;

    private string? _parentLabel;
    private string? _sublabels;
    private ObservableCollection<HeliumCountry>? _countries;
    private HeliumLabel? _label;
    private string? _contactInfo;
    private string? _originalPicture;
    private string? _resultingImage;

    public Action? UpdateModelAction { get; set; }

    public Action<HeliumLabel>? UpdateDownloadAction { get; set; }

    public bool IsDownloading
    {
        get => this._isDownloading;
        set
        {
            this._isDownloading = value;
            this.OnPropertyChanged(() => this.IsDownloading);
        }
    }
        
    public RelayCommand ChangePictureCommand { get; }
    public RelayCommand DownloadPictureCommand { get; }
    public RelayCommand RemovePictureCommand { get; }
    public RelayCommand DownloadInfoCommand { get; }
    public RelayCommand DropPictureCommand { get; }

    public EditLabelVm()
    {
        ChangePictureCommand = new RelayCommand(ExecuteChangePicture);
        DownloadPictureCommand = new RelayCommand(ExecuteDownloadPicture);
        RemovePictureCommand = new RelayCommand(ExecuteRemovePicture);
        DropPictureCommand = new RelayCommand(ExecuteDropPicture);
        DownloadInfoCommand = new RelayCommand(ExecuteDownloadInfo);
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


    private void ExecuteChangePicture(object? param)
    {
        // The file picker starts at the folder derived from the label's current picture path and
        // the configured label image folder. An empty result, as from a cancelled picker, keeps
        // the current picture.
        var filename = SelectPictureFileHelper.SelectFile(GeneralAppHelpers.GetPath(GeneralAppHelpers.GetImagePath(_label?.LabelPicturePath, HeliumGlobal.Instance.LabelImageFolder)));
        if (string.IsNullOrEmpty(filename)) return;
        SelectedPicture = filename;
    }

    private void ExecuteDropPicture(object? param)
    {
        // Dropped data is used only when it is a non-empty string; anything else is ignored.
        if (param is not string filename) return;
        if (string.IsNullOrEmpty(filename)) return;
        SelectedPicture = filename;
    }

    private void ExecuteDownloadPicture(object? param)
    {

    }

    /// <summary>
    /// Removes the picture
    /// </summary>
    /// <param name="param"></param>
    private void ExecuteRemovePicture(object? param)
    {
        // Selects the bundled placeholder under BaseDirectory, in Images, or in ImagesDark when
        // UseLightTheme is set. StoreChanges recognises the file name no-label.jpg and calls the
        // removal helper instead of the update helper.
        var noImage = "Images";
        if (HeliumGlobal.Instance.UseLightTheme) noImage = "ImagesDark";
            
        var filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, noImage);
        filename = Path.Combine(filename, "no-label.jpg");
        string.Intern(filename);
        SelectedPicture = filename;
    }
    public string? Profile
    {
        get => _profile;
        set
        {
            _profile = value;
            OnPropertyChanged(() => Profile);
        }
    }

    public string? ParentLabel
    {
        get => _parentLabel;
        set
        {
            _parentLabel = value;
            OnPropertyChanged(() => ParentLabel);
        }
    }

    /// <summary>
    /// The labels the parent-label box offers (every label of the library); filled by Populate.
    /// </summary>
    public List<HeliumLabelContainer> ParentLabels { get; private set; } = new();

    /// <summary>
    /// The entry of ParentLabels that names the label's parent, or null.
    /// </summary>
    public HeliumLabelContainer? SelectedParentLabel => ParentLabels.FirstOrDefault(x => x.DisplayName == ParentLabel);

    public string? Sublabels
    {
        get => _sublabels;
        set
        {
            _sublabels = value;
            OnPropertyChanged(() => Sublabels);
        }
    }

    public ObservableCollection<HeliumCountry>? Countries
    {
        get => _countries;
        set
        {
            _countries = value;
            OnPropertyChanged(() => Countries);
        }
    }

    public HeliumLabel? Label
    {
        get => _label;
        set
        {
            _label = value;
            OnPropertyChanged(() => Label);
        }
    }

    public string? ContactInfo
    {
        get => _contactInfo;
        set
        {
            _contactInfo = value;
            OnPropertyChanged(() => ContactInfo);
        }
    }

    /// <summary>
    /// Id -1 means no stored label and leaves every field unset; otherwise the stored label
    /// is used.
    /// </summary>
    public async Task Populate(int labelId)
    {
        if (labelId == -1) return;
        var ab = ServiceLocator.Instance.ArtistViewBusiness;
        var lb = ServiceLocator.Instance.LabelViewBusiness;

        // Assumes the id names a stored label, since its fields are read straight away without a
        // null check.
        this.Label = await lb.GetSpecificLabel(labelId);
        this.ParentLabel = this.Label.ParentLabel;
        this.ParentLabels = await ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.ILabelViewDal>().GetParentLabelsAsync();
        this._countries = new ObservableCollection<HeliumCountry>(await ab.CountriesAsync());
        this.Profile = this.Label.Profile;
        // Snapshot of the loaded profile that RestoreData writes back to the label.
        _oldProfile = _profile;

        this.SelectedPicture = this.Label.LabelImage;
        this.ContactInfo = this.Label.ContactInfo;

        // Load-time picture; StoreChanges only touches picture files when SelectedPicture differs
        // from this value.
        this._originalPicture = this.SelectedPicture;
            
        // Get Sublabels
        var labelss = await lb.GetSublabelsAsync(this.Label.LabelId);
        var sb = new StringBuilder();
        // Sublabel names are joined one per line, with empty names skipped, which is the format
        // StoreChanges splits again.
        foreach (var label in labelss)
        {
            if (!string.IsNullOrEmpty(label)) sb.AppendLine(label);
        }

        this.Sublabels = sb.ToString();
    }

    public void RestoreData()
    {
        // Undoes profile changes written into the label, such as those a plugin merge in
        // SetInformationFromResult may make. If Populate never ran, the snapshot is still the
        // empty string it started with.
        if (this.Label != null) this.Label.Profile = _oldProfile;
    }
        
    public HeliumCountry? SelectedCountry
    {
        get
        {
            if (Countries == null || Label == null) return null;
            // Matches Label.Country against country display names ignoring case, so "germany"
            // finds "Germany"; no match, or no list or label, gives null.
            return Countries.FirstOrDefault(x => x.DisplayName != null && x.DisplayName.Equals(Label.Country, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    /// <summary>
    /// Path returned by the picture helper during a StoreChanges that changed the picture;
    /// otherwise it keeps its previous value, which starts as null.
    /// </summary>
    public string? ResultingImage => _resultingImage;
        
    /// <summary>
    /// Saves the edited fields, picture and sublabel links, then refreshes the label cache; an
    /// exception ends the save and is passed on to the caller.
    /// </summary>
    public async Task StoreChanges(string? country, string? parentLabel)
    {
        try
        {
            var lb = ServiceLocator.Instance.LabelViewBusiness;
            // Without a label there is nothing to store, and IsDownloading is left untouched.
            if (Label == null) return;
            // Id -1 marks a label without a stored record, such as one built from plugin data. An
            // existing label with the same name is reused; otherwise a new one is created, so the
            // update below has an id to work with.
            if (Label.LabelId == -1)
            {
                // We don't have a label, but one might be loaded by the database, let's check
                var lbl = await lb.GetSpecificLabel(await lb.GetLabelIdByNameAsync(Label.LabelName));
                if (lbl == null) Label.LabelId = lb.CreateLabel(Label.LabelName);
                else Label.LabelId = lbl.LabelId;
            }

            IsDownloading = true;
            if (_countries != null)
            {
                // The country text is matched to a country id ignoring case. No match, or no
                // loaded list, stores -1, while the text itself is still kept in Label.Country.
                var cn = _countries.FirstOrDefault(x => x.DisplayName != null && x.DisplayName.Equals(country, StringComparison.InvariantCultureIgnoreCase));    
                if (cn != null) Label.CountryId = cn.Id;
                else Label.CountryId = -1;
            }
            else Label.CountryId = -1;
            Label.Country = country;
            Label.Profile = this.Profile;
            Label.ParentLabel = parentLabel;
            Label.ContactInfo = this._contactInfo;
            Label.LabelPicturePath = this.SelectedPicture;
            await lb.UpdateLabelInformation(Label);

            // Picture files are only handled when the selection changed since Populate. The
            // placeholder name routes to removal, and any other non-null path routes to an update.
            if (!string.Equals(_originalPicture, _selectedPicture))
            {
                if (_selectedPicture != null && _selectedPicture.Contains("no-label.jpg"))
                {
                    _resultingImage = await SelectPictureFileHelper.RemoveLabelPictureAsync(_label);
                }
                else if (_selectedPicture != null)
                {
                    _resultingImage = await SelectPictureFileHelper.UpdateLabelPictureAsync(_label, _selectedPicture);
                }
            }

            if (Sublabels != null)
            {
                // On Windows, where the newline is two characters, splitting on each character
                // with StringSplitOptions.None yields an empty piece between every carriage return
                // and line feed: "A\r\nB" gives A, an empty piece, then B. The empty check below
                // skips those pieces.
                var splits = Sublabels.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.None).ToList();
                foreach (var split in splits)
                {
                    if (!string.IsNullOrEmpty(split))
                    {
                        await lb.SetParentLabelForLabel(split, Label.LabelId);
                    }
                }
            }

            await lb.RecacheLabelsAsync(new List<string>{Label.LabelName});

            IsDownloading = false;
        }
        catch
        {
            // Resets the busy flag before rethrowing, so a failed save does not leave the view
            // busy.
            IsDownloading = false;
            throw;
        }
            
    }

    private async void ExecuteDownloadInfo(object? param)
    {
        // The owner's hook runs before IsDownloading is raised and before the label name is read
        // for the query.
        UpdateModelAction?.Invoke();
        IsDownloading = true;
        var pman = Infrastructure.Bootstrapper.ServiceLocator.Instance.HeliumDownloadPluginEngine;
        var plugInfo = new PluginLabelInformation {Name = this.Label?.LabelName};
        // Queries the plugins selected in HeliumGlobal by the label's name; a null Label sends a
        // null name. A null result leaves every field as it was.
        var item = await pman.DownloadLabelInformation(plugInfo, HeliumGlobal.SelectedLabelInfoPlugins);
        if (item == null)
        {
            IsDownloading = false;
            return;
        }

        SetInformationFromResult(item);
            
        IsDownloading = false;
    }

    public void SetInformationFromResult(PluginLabelInformation res)
    {
        // Without a loaded label, a placeholder with id -1 is made from the result's name and
        // image, and StoreChanges resolves it by name later.
        if (Label == null)
        {
            Label = new HeliumLabel {LabelId = -1, LabelName = res.Name, LabelPicturePath = res.ImageName};
            ParentLabel = string.Empty;
        }

        GeneralAppHelpers.MergeLabelWithPluginLabel(Label, res);
        this.Profile = Label.Profile;

        // An exception from the picture step is swallowed, so contact info and the
        // UpdateDownloadAction callback still run.
        try
        {
            // Image names starting with http, in any case, go through
            // PluginHelper.DownloadImageIfNeeded, and its result becomes the picture; other
            // non-null names are used as paths directly.
            if (res.ImageName != null && res.ImageName.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
            {
                this.SelectedPicture = PluginHelper.DownloadImageIfNeeded(res.ImageName);
            }
            else if (res.ImageName != null)
            {
                this.SelectedPicture = res.ImageName;
            }
        }
        catch
        {
        }
        this.ContactInfo = Label.ContactInfo;
        // Passes the merged label to the owner after every field has been set.
        UpdateDownloadAction?.Invoke(Label);
    }
}
