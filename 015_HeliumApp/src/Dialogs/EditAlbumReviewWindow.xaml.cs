/*
 * Lets the user edit an album's review as rich text in a modal dialog. EditAlbumReview builds the
 * window, Populate puts the album name in the header and the stored review HTML into
 * HtmlDataProvider, and after ShowDialog returns the HTML is written back through SaveResult only
 * if DialogResult is true. The toolbar handlers change formatting and hyperlinks in
 * RadRichTextBox, while the Loaded and PreviewClosed handlers restore and save window placement
 * keyed by the class name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Helium.App.Dialogs
{
  /// <summary>
  /// Interaction logic for EditAlbumReviewWindow.xaml
  /// </summary>
  public partial class EditAlbumReviewWindow : ImBaseWindow
  {
    public EditAlbumReviewWindow()
    {
      InitializeComponent();

      Owner = (System.Windows.Controls.ContentControl)System.Windows.Application.Current.MainWindow;

      GeneralAppHelpers.AssignPasteModes(RadRichTextBox);

      HtmlDocumentHelper.SetCaretColor(RadRichTextBox);
    }

    private void Populate(int albumId)
    {
      var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
      
      var album = albumViewBusiness.AlbumFromCache(albumId);
      
      // If the album is not in the cache the header keeps its original text, but the review is
      // still loaded.
      if (album != null)
      {
        // The null-conditional keeps a null Header from throwing, and the name is appended to the
        // existing title, so a header "Review" with album "Blue" becomes "Review: Blue".
        Header = Header?.ToString() + ": " + album.AlbumName;        
      }
      
      HtmlDataProvider.Html = albumViewBusiness.GetAlbumReview(albumId);
    }

    private async Task SaveResult(int albumId)
    {
      await ServiceLocator.Instance.AlbumViewBusiness.UpdateAlbumReview(albumId, HtmlDataProvider.Html);
    }

    /// <summary>
    /// Edits the review of the album with the given id
    /// </summary>
    /// <param name="albumId">The id of the album whose review is edited</param>
    public static async Task<bool> EditAlbumReview(int albumId)
    {
      var dlg = new EditAlbumReviewWindow();
      dlg.Populate(albumId);
      dlg.ShowDialog();
      
      // A null DialogResult, as when the window is closed without the OK button, counts as false,
      // so nothing is saved and false is returned.
      if (dlg.DialogResult.GetValueOrDefault())
      {
        await dlg.SaveResult(albumId);
        return true;
      }

      return false;
    }

    private void OKButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // DialogResult must be set before Close because EditAlbumReview reads it to decide whether
      // to save.
      DialogResult = true;
      Close();
    }

    private void EditAlbumReviewWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
      GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

      RebindDocument();
    }

    private void EditAlbumReviewWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
      GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
    {
      // The same 14d value is passed in RebindDocument, so both paths give the helper one setting.
      HtmlDocumentHelper.OnDocumentChanged(RadRichTextBox, 14d);
    }

    private void BoldButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
      RadRichTextBox.ToggleBold();
      RadRichTextBox.Focus();
    }

    private void ItalicButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
      RadRichTextBox.ToggleItalic();
      RadRichTextBox.Focus();
    }

    private void UnderlineButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
      RadRichTextBox.ToggleUnderline();
      RadRichTextBox.Focus();
    }

    private void LinkButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
      try
      {
        RadWindow.Prompt("Enter url:",
          (_, args) =>
          {
            // A null or false result, meaning the prompt was cancelled, inserts nothing.
            if (args.DialogResult != null)
            {
              if (args.DialogResult.Value)
              {
                // The entered text is only trimmed before it becomes the link target.
                var url = args.PromptResult.Trim();

                RadRichTextBox.InsertHyperlink(new HyperlinkInfo { IsAnchor = false, NavigateUri = url });
              }
            }
          });
      }
      catch (Exception ex)
      {
        // Failures are logged as a warning instead of escaping the click handler.
        ServiceLocator.Instance.Log.Warning("Cannot LinkButton_OnClick: " + ex.Message);
      }
    }

    private void UnLinkButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // Formatting is cleared in both branches, before any hyperlink is removed.
      RadRichTextBox.ClearFormatting();

      if (RadRichTextBox.Document.Selection.IsEmpty)
      {
        // With no selection, only the hyperlink at the caret is removed.
        RadRichTextBox.RemoveHyperlink();
      }
      else
      {
        // A set ensures that a hyperlink spanning several selected boxes is removed only once, not
        // once for each box.
        HashSet<HyperlinkRangeStart> hyperlinkRangeStarts = new HashSet<HyperlinkRangeStart>();

        foreach (InlineLayoutBox inlineLayoutBox in RadRichTextBox.Document.Selection.GetSelectedBoxes())
        {
          foreach (HyperlinkRangeStart hyperlinkRangeStart in RadRichTextBox.Document.GetContainingAnnotationRanges<HyperlinkRangeStart>(inlineLayoutBox.AssociatedInline, false))
          {
            hyperlinkRangeStarts.Add(hyperlinkRangeStart);
          }
        }

        // The group makes all removals a single undo step named "Remove hyperlink."
        RadRichTextBox.BeginUndoGroup();

        foreach (HyperlinkRangeStart hyperlinkRangeStart in hyperlinkRangeStarts)
        {
          // RemoveHyperlink acts at the caret, so the caret is moved to each link's range start
          // before that link is removed.
          RadRichTextBox.Document.CaretPosition.MoveToInline(hyperlinkRangeStart);
          RadRichTextBox.RemoveHyperlink();
        }

        RadRichTextBox.EndUndoGroup("Remove hyperlink.");
      }
    }

    private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
    {
    }

    private void RebindDocument()
    {
      HtmlDocumentHelper.RebindDocument(RadRichTextBox, 14d);
    }
  }
}
