/*
 * Hosts the editor for one artist or group: a view model holds the data, and nine nav buttons
 * switch between panels for general details, aliases, members, relations and songs performed. Data
 * arrives through Populate, SetFromDownloadDataAsync or SetFromCacheData. After loading, each of
 * these records a snapshot from GetContentData as the view model's InitialData. Init must run
 * first to connect the view model's close, update and post-download callbacks. The markdown editor
 * keeps its own text, so it is copied into Biography by UpdateBioAction before StoreChanges saves.
 */
using Helium.App.Features.SelectItemWindow;
namespace Helium.App.UserControls.EmbeddedArtistEdit;

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Classes;
using Helpers;
using Infrastructure.Bootstrapper;
using Helium.Abstractions.Interfaces;
using BrateRix.Abstractions.Entities;
using Models;
using Models.Classes;
using Models.Helpers;
using Models.Types;
using Telerik.Windows.Controls;
using ViewModels;

/// <summary>
/// Interaction logic for EmbeddedArtistEditUserControl.xaml
/// </summary>
public partial class EmbeddedArtistEditUserControl : UserControl
{
    /// <summary>
    /// Called through the view model's CloseWindowAction once Init has wired it; the
    /// null-conditional call means nothing happens if no owner set it.
    /// </summary>
    public Action CloseAction { get; set; }

    /// <summary>
    /// Tracks whether Populate or SetFromCacheData has re-assigned the DataContext, so that is done
    /// at most once per instance.
    /// </summary>
    private bool DataContextSet { get; set; }

    private IImLog Log { get; }

    /// <summary>
    /// Created with the control, so it is never null and is the same object for the control's whole
    /// life.
    /// </summary>
    public EditArtistVm ViewModel { get; } = new();

    public EmbeddedArtistEditUserControl()
    {
        this.InitializeComponent();
        // The view model is bound here already; Populate and SetFromCacheData bind it once more
        // the first time either runs.
        this.DataContext = this.ViewModel;

        this.Log = ServiceLocator.Instance.Log;

        this.ViewModel.IsLight = HeliumGlobal.Instance.UseLightTheme;
        // The editor is not bound to IsLight, so the theme flag is pushed to it directly.
        this.MarkDownEditorUserControl.SetIsLight(this.ViewModel.IsLight);

        // All nine nav buttons share one handler, which tells them apart by their XAML Name.
        this.GeneralButton.OnSelected += this.OnButtonSelected;
        this.AkaButton.OnSelected += this.OnButtonSelected;
        this.GroupMembersButton.OnSelected += this.OnButtonSelected;
        this.MemberOfButton.OnSelected += this.OnButtonSelected;
        this.SimilarButton.OnSelected += this.OnButtonSelected;
        this.InfluencedByButton.OnSelected += this.OnButtonSelected;
        this.FollowersButton.OnSelected += this.OnButtonSelected;
        this.SeeAlsoButton.OnSelected += this.OnButtonSelected;
        this.PerformedSongsByButton.OnSelected += this.OnButtonSelected;

        // Lets the view model ask for the editor text to be copied into Biography at a time it
        // chooses.
        this.ViewModel.UpdateBioAction += this.UpdateBioAction;
    }

    private void OnButtonSelected(object sender, EventArgs e)
    {
        if (sender is not NavLinkButtonUserControl button)
        {
            return;
        }

        // Shows only the panel whose button name matches the sender. If the name matches none of
        // the nine, every panel collapses.
        this.GeneralContent.Visibility = button.Name.Equals("GeneralButton") ? Visibility.Visible : Visibility.Collapsed;
        this.AkaContent.Visibility = button.Name.Equals("AkaButton") ? Visibility.Visible : Visibility.Collapsed;
        this.GroupMembersContent.Visibility = button.Name.Equals("GroupMembersButton") ? Visibility.Visible : Visibility.Collapsed;
        this.MemberOfContent.Visibility = button.Name.Equals("MemberOfButton") ? Visibility.Visible : Visibility.Collapsed;
        this.SimilarContent.Visibility = button.Name.Equals("SimilarButton") ? Visibility.Visible : Visibility.Collapsed;
        this.InfluencedByContent.Visibility = button.Name.Equals("InfluencedByButton") ? Visibility.Visible : Visibility.Collapsed;
        this.FollowersContent.Visibility = button.Name.Equals("FollowersButton") ? Visibility.Visible : Visibility.Collapsed;
        this.SeeAlsoContent.Visibility = button.Name.Equals("SeeAlsoButton") ? Visibility.Visible : Visibility.Collapsed;
        this.PerformedByContent.Visibility = button.Name.Equals("PerformedSongsByButton") ? Visibility.Visible : Visibility.Collapsed;

        // Selection is derived from panel visibility, so the highlighted button always matches the
        // visible panel.
        this.GeneralButton.IsSelected = this.GeneralContent.Visibility == Visibility.Visible;
        this.AkaButton.IsSelected = this.AkaContent.Visibility == Visibility.Visible;
        this.GroupMembersButton.IsSelected = this.GroupMembersContent.Visibility == Visibility.Visible;
        this.MemberOfButton.IsSelected = this.MemberOfContent.Visibility == Visibility.Visible;
        this.SimilarButton.IsSelected = this.SimilarContent.Visibility == Visibility.Visible;
        this.InfluencedByButton.IsSelected = this.InfluencedByContent.Visibility == Visibility.Visible;
        this.FollowersButton.IsSelected = this.FollowersContent.Visibility == Visibility.Visible;
        this.SeeAlsoButton.IsSelected = this.SeeAlsoContent.Visibility == Visibility.Visible;
        this.PerformedSongsByButton.IsSelected = this.PerformedByContent.Visibility == Visibility.Visible;
    }

    /// <summary>
    /// Each call adds the handlers again instead of replacing them, so repeated calls would run
    /// each callback more than once.
    /// </summary>
    public void Init(IMFileList files)
    {
        this.ViewModel.Files = files;
        this.ViewModel.CloseWindowAction += () => { CloseAction?.Invoke(); };
        this.ViewModel.UpdateAction += () =>
        {
            // Only the born-name box is refreshed here; other fields depend on their bindings.
            this.TextBoxBornName.Text = this.ViewModel.Artist.BornName;
        };
        this.ViewModel.PostDownloadAction += this.UpdateFromDownload;
    }

    public async Task Populate(int artistId)
    {
        try
        {
            if (!this.DataContextSet)
            {
                this.DataContextSet = true;
                this.DataContext = this.ViewModel;
            }

            await this.ViewModel.Populate(artistId);
        
            // Countries
            if (this.ViewModel.Countries != null)
            {
                // The country list is built from display names only once; later calls keep the
                // first list even if the view model loads a different one.
                if (this.ComboBoxCountryFree.ItemsSource == null)
                {
                    this.ComboBoxCountryFree.ItemsSource = this.ViewModel.Countries.Select(x => x.DisplayName).ToList();
                }
            }
            
            this.UpdateUi();
            // Records the loaded state as the baseline for change checks. Biography is already set
            // by the view model, so the editor text set on the next line is not needed for the
            // snapshot.
            this.ViewModel.InitialData = this.GetContentData(false, string.Empty);
            this.MarkDownEditorUserControl.SetEditText(this.ViewModel.Biography);
        }
        catch (Exception excep)
        {
            // Only the message is logged, and the error is not rethrown; the UI may be left partly
            // updated.
            this.Log.Warning($"Error in populate: {excep.Message}");
        }
    }

    public OriginalArtistContents GetContentData(bool changeFocus, string sourceImage)
    {
        if (changeFocus)
        {
            // Moving focus to the country box can make a field being edited commit its value
            // before the snapshot is read.
            this.ComboBoxCountryFree.Focus();
        }

        // IsGroup is the inverse of IsArtist. SortOrder and ArtistUrl are null when no Artist is
        // loaded. ImageSource falls back to SelectedPicture when sourceImage is null or empty, so
        // GetContentData(false, "") reports the view model's chosen picture.
        return new OriginalArtistContents
        {
            Aka = this.ViewModel.Aka,
            Biography = this.ViewModel.Biography,
            BornName = this.ViewModel.BornName,
            DiscogsArtistId = this.ViewModel.DiscogsArtistId,
            Country = this.ViewModel.Country,
            Formed = this.ViewModel.Formed,
            FormedDate = this.ViewModel.FormedDate,
            Disbanded = this.ViewModel.Disbanded,
            DisbandedDate = this.ViewModel.DisbandedDate,
            Followers = this.ViewModel.Followers,
            GroupMembers = this.ViewModel.GroupMembers,
            InfluencedBy = this.ViewModel.InfluencedBy,
            IsGroup = !this.ViewModel.IsArtist,
            MemberOf = this.ViewModel.MemberOf,
            Performed = this.ViewModel.Performed,
            SeeAlso = this.ViewModel.SeeAlso,
            Similar = this.ViewModel.Similar,
            SortOrder = this.ViewModel.Artist?.ArtistSortOrder,
            ArtistUrl = this.ViewModel.Artist?.ArtistUrl,
            ImageSource = string.IsNullOrEmpty(sourceImage)
                ? this.ViewModel.SelectedPicture
                : sourceImage,
        };
    }

    public void UpdateBioAction()
    {
        this.ViewModel.Biography = this.MarkDownEditorUserControl.EditText;
    }

    public async Task StoreChanges()
    {
        // The editor text is copied first so that unsaved edits in the markdown editor are part of
        // what gets stored.
        this.UpdateBioAction();
        await this.ViewModel.StoreChanges();
    }

    public async Task SetFromDownloadDataAsync(HeliumArtist sourceArtist, PluginArtist? artist)
    {
        // The artist is assigned before the downloaded data is applied, then the baseline is
        // reset, so downloaded values count as unchanged.
        this.ViewModel.Artist = sourceArtist;
        await this.ViewModel.SetDownloadedDataAsync(artist);
        this.UpdateUi();
        this.ViewModel.InitialData = this.GetContentData(false, string.Empty);
    }

    private void ActionButton_OnClick(object sender, RoutedEventArgs e)
    {
        var url = this.TextBoxWebPage.Text;
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        try
        {
            // Any exception from opening the link is caught and shown to the user instead of being
            // passed on.
            GeneralAppHelpers.OpenUrl(url);
        }
        catch
        {
            MessageBox.Show("Unable to open url: " + url);
        }
    }

    private void UpdateUi()
    {
        // Header updates are skipped while the view model reports it is still populating.
        if (this.ViewModel.IsPopulating)
        {
            return;
        }

        this.UpdateBornTexts();
    }

    /// <summary>
    /// Runs through PostDownloadAction and, unlike UpdateUi, does not check IsPopulating.
    /// </summary>
    public void UpdateFromDownload()
    {
        this.UpdateBornTexts();
        this.MarkDownEditorUserControl.SetEditText(this.ViewModel.Biography);
    }

    private void UpdateBornTexts()
    {
        // A single artist gets Born/Died headings and a group gets Formed/Disbanded, each looked
        // up by translation key.
        this.TextBlockBornHeader.Text = this.ViewModel.IsArtist
            ? TranslationHelper.GetString("Born")
            : TranslationHelper.GetString("Formed");
        this.TextBlockDiedHeader.Text = this.ViewModel.IsArtist
            ? TranslationHelper.GetString("Died")
            : TranslationHelper.GetString("Disbanded");
    }

    private void SelectArtist_Click(object sender, RoutedEventArgs e)
    {
        var artist = SelectItemWindow.SelectArtist();
        if (artist is null)
        {
            return;
        }

        if (sender is not Button button)
        {
            return;
        }

        // The button Tag must be a string holding an integer; 0 to 7 pick the target list, and any
        // other number does nothing. The name is added after a newline, so "A" becomes "A\nB", and
        // an empty box gets a leading blank line.
        switch (int.Parse((string)button.Tag))
        {
            case 0:
                this.AkaTextBox.Text = $"{this.AkaTextBox.Text}\n{artist.ArtistName}";
                break;
            case 1:
                this.GroupMembersTextBox.Text = $"{this.GroupMembersTextBox.Text}\n{artist.ArtistName}";
                break;
            case 2:
                this.MemberOfTextBox.Text = $"{this.MemberOfTextBox.Text}\n{artist.ArtistName}";
                break;
            case 3:
                this.SimilarTextBox.Text = $"{this.SimilarTextBox.Text}\n{artist.ArtistName}";
                break;
            case 4:
                this.InfluencedByTextBox.Text = $"{this.InfluencedByTextBox.Text}\n{artist.ArtistName}";
                break;
            case 5:
                this.FollowersTextBox.Text = $"{this.FollowersTextBox.Text}\n{artist.ArtistName}";
                break;
            case 6:
                this.SeeAlsoTextBox.Text = $"{this.SeeAlsoTextBox.Text}\n{artist.ArtistName}";
                break;
            case 7:
                this.PerformedTextBox.Text = $"{this.PerformedTextBox.Text}\n{artist.ArtistName}";
                break;
        }
    }

    public void SetFromCacheData(HeliumArtist sourceArtist, OriginalArtistContents contents)
    {
        if (!this.DataContextSet)
        {
            this.DataContextSet = true;
            this.DataContext = this.ViewModel;
        }

        this.ViewModel.Artist = sourceArtist;
        this.ViewModel.SetCacheData(contents);

        // Here the baseline is taken before UpdateUi, unlike Populate; UpdateUi only changes
        // header texts, so the snapshot is the same either way.
        this.ViewModel.InitialData = this.GetContentData(false, string.Empty);

        this.UpdateUi();
    }

    private void FormedValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
        // A cleared control stores 0, and the cast drops any fraction, so 1969.7 becomes 1969.
        this.ViewModel.Formed = e.NewValue.HasValue ? (int)e.NewValue.Value : 0;
    }

    private void DisbandedValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
        // Same rule as for Formed: no value gives 0 and the fraction is truncated.
        this.ViewModel.Disbanded = e.NewValue.HasValue ? (int)e.NewValue.Value : 0;
    }

}
