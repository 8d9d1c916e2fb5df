/*
 * Hosts an artist editor whose fields bind to an EditArtistVm, with a Telerik rich-text box, or a
 * plain text box, for the biography. Init must run first: it chooses rich or plain editing from
 * global settings, rebinds the HTML document and hooks the view model's close, born-name, rebind
 * and post-download callbacks. Populate, SetFromDownloadDataAsync and SetFromCacheData load data
 * into the view model, refresh the Born/Died headers and record a snapshot of the fields as
 * ViewModel.InitialData through GetContentData. Toolbar handlers change biography formatting and
 * hyperlinks, and SelectArtist_Click appends a picked artist name to one of eight relation text
 * boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.Abstractions.Interfaces;
using Helium.App.Features.SelectItemWindow;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls.EmbeddedArtistEdit;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;

namespace Helium.App.UserControls;

public partial class EmbeddedArtistEditUserControl : UserControl
{
    public Action? CloseAction { get; set; }
    /// <summary>
    /// Guards the DataContext reassignment so Populate and SetFromCacheData set it only on their
    /// first call; the constructor has already assigned it once.
    /// </summary>
    private bool DataContextSet { get; set; }
    public EditArtistVm ViewModel { get; } = new();
    private IImLog Log { get; }

    public EmbeddedArtistEditUserControl()
    {
        InitializeComponent();
        DataContext = ViewModel;
        Log = ServiceLocator.Instance.Log;
        // The HTML data provider binds against the same view model as the rest of the control.
        HtmlDataProvider.DataContext = ViewModel;
    }

    public void Init(IMFileList files)
    {
        if (!HeliumGlobal.Instance.UseLightTheme)
        {
            // Applied only when UseLightTheme is not set.
            RadRichTextBox.Background = new SolidColorBrush(Color.FromRgb(35, 35, 36));
        }

        // Rich and plain editing are exclusive: when DisableRichTextFormatting is true, the plain
        // text box shows and the rich box is collapsed.
        RadRichTextBox.Visibility = HeliumGlobal.Instance.DisableRichTextFormatting ? Visibility.Collapsed : Visibility.Visible;
        PlaintextTextBox.Visibility = HeliumGlobal.Instance.DisableRichTextFormatting ? Visibility.Visible : Visibility.Collapsed;
        // The format toolbar follows the rich box, so it is hidden whenever plain text editing is
        // used.
        FormatPanel.Visibility = RadRichTextBox.Visibility;
        HtmlDocumentHelper.SetCaretColor(RadRichTextBox);
        GeneralAppHelpers.AssignPasteModes(RadRichTextBox);
        RadRichTextBox.InsertHyperlinkDialog.Owner = this;
        RebindDocument();
        ViewModel.Files = files;
        // The lambda reads CloseAction only when invoked, so CloseAction may be set after Init; if
        // it is null the close request does nothing. The handlers are added with +=, so calling
        // Init again subscribes them a second time.
        ViewModel.CloseWindowAction += () => CloseAction?.Invoke();
        ViewModel.UpdateAction += () => TextBoxBornName.Text = ViewModel.Artist.BornName;
        ViewModel.BindAction += RebindDocument;
        ViewModel.PostDownloadAction += UpdateBornTexts;
    }

    public async Task Populate(int artistId)
    {
        try
        {
            if (!DataContextSet)
            {
                DataContextSet = true;
                DataContext = ViewModel;
            }
            // Any exception from this or the later steps is caught below and only logged. The
            // caller then sees normal completion, and InitialData keeps its previous value.
            await ViewModel.Populate(artistId);

            // The country list is filled only once; later Populate calls keep the first list.
            if (ComboBoxCountryFree.ItemsSource == null)
            {
                ComboBoxCountryFree.ItemsSource = ViewModel.Countries.Select(x => x.DisplayName).ToList();
            }
            UpdateUi();
            // Passing false leaves focus where it is, and the empty string makes ImageSource fall
            // back to ViewModel.SelectedPicture.
            ViewModel.InitialData = GetContentData(false, string.Empty);
        }
        catch (Exception e)
        {
            Log.Warning("Error in populate: " + e.Message);
        }
    }

    /// <summary>
    /// Builds a fresh snapshot from the view model's current values. With changeFocus true, focus
    /// first moves to the country combo. Under WPF's default LostFocus trigger for TextBox.Text,
    /// that pushes a pending text box edit into the view model before the values are read.
    /// </summary>
    public OriginalArtistContents GetContentData(bool changeFocus, string sourceImage)
    {
        if (changeFocus)
        {
            ComboBoxCountryFree.Focus();
        }

        // IsGroup is the inverse of IsArtist. SortOrder and ArtistUrl are null when Artist is
        // null. A null or empty sourceImage, such as "", falls back to SelectedPicture.
        OriginalArtistContents originalArtistContents = new OriginalArtistContents()
        {
            Aka = ViewModel.Aka,
            Biography = ViewModel.Biography,
            BornName = ViewModel.BornName,
            DiscogsArtistId = ViewModel.DiscogsArtistId,
            Country = ViewModel.Country,
            Formed = ViewModel.Formed,
            FormedDate = ViewModel.FormedDate,
            Disbanded = ViewModel.Disbanded,
            DisbandedDate = ViewModel.DisbandedDate,
            Followers = ViewModel.Followers,
            GroupMembers = ViewModel.GroupMembers,
            InfluencedBy = ViewModel.InfluencedBy,
            IsGroup = !ViewModel.IsArtist,
            MemberOf = ViewModel.MemberOf,
            Performed = ViewModel.Performed,
            SeeAlso = ViewModel.SeeAlso,
            Similar = ViewModel.Similar,
            SortOrder = ViewModel.Artist?.ArtistSortOrder,
            ArtistUrl = ViewModel.Artist?.ArtistUrl,
            ImageSource = string.IsNullOrEmpty(sourceImage) ? ViewModel.SelectedPicture : sourceImage,

        };

        return originalArtistContents;
    }

    public async Task StoreChanges()
    {
        await ViewModel.StoreChanges();
    }

    private void RebindDocument()
    {
        HtmlDocumentHelper.RebindDocument(RadRichTextBox, 14);
    }

    public async Task SetFromDownloadDataAsync(HeliumArtist sourceArtist, BrateRix.Abstractions.Entities.PluginArtist artist)
    {
        // Artist is assigned before the downloaded data is applied. Unlike Populate, exceptions
        // here propagate to the caller.
        ViewModel.Artist = sourceArtist;
        await ViewModel.SetDownloadedDataAsync(artist);

        UpdateUi();
        ViewModel.InitialData = GetContentData(false, string.Empty);
    }

    private void ActionButton_OnClick(object sender, RoutedEventArgs e)
    {
        string url = TextBoxWebPage.Text;
        // An empty web page box does nothing; any failure from OpenUrl is reported in a message
        // box instead of being thrown.
        if (!string.IsNullOrEmpty(url))
        {
            try
            {
                GeneralAppHelpers.OpenUrl(url);
            }
            catch
            {
                MessageBox.Show("Unable to open url: " + url);
            }
        }
    }

    private void UpdateUi()
    {
        // Header refresh is skipped while the view model reports it is still populating.
        if (ViewModel.IsPopulating)
        {
            return;
        }

        UpdateBornTexts();
    }

    private void UpdateBornTexts()
    {
        // A person gets "Born"/"Died" headers and a group gets "Formed"/"Disbanded", using
        // translated strings. This method also runs as the view model's PostDownloadAction.
        TextBlockBornHeader.Text = ViewModel!.IsArtist
            ? TranslationHelper.GetString("Born", StringCasing.Normal)
            : TranslationHelper.GetString("Formed", StringCasing.Normal);
        TextBlockDiedHeader.Text = ViewModel!.IsArtist
            ? TranslationHelper.GetString("Died", StringCasing.Normal)
            : TranslationHelper.GetString("Disbanded", StringCasing.Normal);
    }

    private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
    {
        HtmlDocumentHelper.SetupDocument(e);
    }

    private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
    {
        // Uses the same size 14 as RebindDocument.
        HtmlDocumentHelper.OnDocumentChanged(RadRichTextBox, 14);
    }

    private void BoldButton_OnClick(object sender, RoutedEventArgs e)
    {
        RadRichTextBox.ToggleBold();
        // Focus returns to the editor so typing continues there after the toolbar click.
        RadRichTextBox.Focus();
    }

    private void ItalicButton_OnClick(object sender, RoutedEventArgs e)
    {
        RadRichTextBox.ToggleItalic();
        RadRichTextBox.Focus();
    }

    private void UnderlineButton_OnClick(object sender, RoutedEventArgs e)
    {
        RadRichTextBox.ToggleUnderline();
        RadRichTextBox.Focus();
    }

    private void LinkButton_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            RadWindow.Prompt("Enter url:", delegate (object _, WindowClosedEventArgs args)
            {
                // A link is inserted only when the prompt is confirmed and returns text. The text
                // is trimmed, so "  x  " becomes "x".
                if (args.DialogResult == true && (args.PromptResult != null))
                {
                    string url = args.PromptResult.Trim();
                    var info = new HyperlinkInfo { IsAnchor = false, NavigateUri = url };
                    RadRichTextBox.InsertHyperlink(info);
                }
            });
        }
        catch (Exception ex)
        {
            Log.Warning("Error in LinkButton_OnClick: " + ex.Message);
        }
    }

    private void UnLinkButton_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            RadRichTextBox.ClearFormatting();
            // With no selection, the hyperlink at the caret is removed. Otherwise every hyperlink
            // touching any selected layout box is collected, and the HashSet keeps a link that
            // spans several boxes from being handled twice.
            if (RadRichTextBox.Document.Selection.IsEmpty)
            {
                RadRichTextBox.RemoveHyperlink();
            }
            else
            {
                HashSet<HyperlinkRangeStart?> hyperlinks = [];
                foreach (Telerik.Windows.Documents.Layout.InlineLayoutBox inlineLayoutBoxs in RadRichTextBox.Document.Selection.GetSelectedBoxes())
                {
                    foreach (HyperlinkRangeStart? hyperlink in RadRichTextBox.Document.GetContainingAnnotationRanges<HyperlinkRangeStart>(inlineLayoutBoxs.AssociatedInline, false))
                    {
                        hyperlinks.Add(hyperlink);
                    }
                }

                // The removals are grouped so a single undo restores all of them.
                RadRichTextBox.BeginUndoGroup();
                foreach (var hyperlink in hyperlinks)
                {
                    // RemoveHyperlink works at the caret, so the caret is moved onto each link
                    // start first.
                    RadRichTextBox.Document.CaretPosition.MoveToInline(hyperlink);
                    RadRichTextBox.RemoveHyperlink();
                }
                RadRichTextBox.EndUndoGroup("Remove hyperlink.");
            }
        }
        catch (Exception ex)
        {
            Log.Warning("Error in UnLinkButton_OnClick: " + ex.Message);
        }
    }

    private void RemoveFormatting_Click(object sender, RoutedEventArgs e)
    {
        RadDocumentEditor documentEditor = new RadDocumentEditor(RadRichTextBox.Document);
        // The editor selects the whole document. Because ClearFormatting works on the document's
        // selection, it strips formatting from the entire biography, not just the user's
        // selection.
        documentEditor.Document.Selection.SelectAll();
        RadRichTextBox.ClearFormatting();

    }

    private void SelectArtist_Click(object sender, RoutedEventArgs e)
    {
        var selectedArtist = SelectItemWindow.SelectArtist();
        if (selectedArtist == null)
        {
            return;
        }

        var button = sender as Button;
        if (button == null)
        {
            return;
        }

        // The button Tag is a string index, 0 to 7, that picks the target text box. A non-numeric
        // Tag throws FormatException, and other numbers change nothing. Each name is added after a
        // newline, so an empty box ends up starting with a newline.
        int i = int.Parse((string)button.Tag);
        switch (i)
        {
            case 0:
                AkaTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 1:
                GroupMembersTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 2:
                MemberOfTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 3:
                SimilarTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 4:
                InfluencedByTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 5:
                FollowersTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 6:
                SeeAlsoTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
            case 7:
                PerformedTextBox.Text += "\n" + selectedArtist.ArtistName;
                break;
        }
    }




    public void SetFromCacheData(HeliumArtist sourceArtist, OriginalArtistContents contents)
    {
        if (!DataContextSet)
        {
            DataContextSet = true;
            DataContext = ViewModel;
        }

        ViewModel.Artist = sourceArtist;
        ViewModel.SetCacheData(contents);
        // Here the snapshot is taken before UpdateUi, and no exception handling surrounds these
        // steps.
        ViewModel.InitialData = GetContentData(false, string.Empty);
        UpdateUi();
    }

    private void FormedValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
        // A null value becomes 0, and the cast truncates fractions, so 1987.6 becomes 1987.
        ViewModel.Formed = (int)(e.NewValue ?? 0);
    }

    private void DisbandedValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
        ViewModel.Disbanded = (int)(e.NewValue ?? 0);
    }
}
