using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Model;

namespace Helium.App.Helpers;

/// <summary>
/// The styling the HTML views (biography, album review, lyrics and their editors) share: what the artist and album
/// details pages did inline for their biography box, with the box's own font and a given font size.
/// </summary>
public static class HtmlDocumentHelper
{
    /// <summary>Gives the imported document's links a fixed blue text and underline colour, with no undo steps.</summary>
    public static void SetupDocument(SetupDocumentEventArgs e)
    {
        var hyperlinkStyle = e.Document.StyleRepository[RadDocumentDefaultStyles.HyperlinkStyleName];
        hyperlinkStyle.SpanProperties.ForeColor = Color.FromRgb(0, 122, 204);
        hyperlinkStyle.SpanProperties.UnderlineColor = Color.FromRgb(0, 122, 204);

        var editor = new RadDocumentEditor(e.Document);
        editor.Document.History.IsEnabled = false;
        foreach (var hyperlinkRange in e.Document.EnumerateChildrenOfType<HyperlinkRangeStart>())
        {
            e.Document.Selection.SelectAnnotationRange(hyperlinkRange);
            editor.ChangeStyleName(RadDocumentDefaultStyles.HyperlinkStyleName);
        }

        e.Document.Selection.Clear();
        editor.Document.History.IsEnabled = true;
    }

    /// <summary>A newly loaded document would use its own default font: the box's font and the size are set again.</summary>
    public static void OnDocumentChanged(RadRichTextBox richTextBox, double fontSize)
    {
        if (richTextBox == null) return;
        richTextBox.Document.Style.SpanProperties.FontFamily = richTextBox.FontFamily;
        richTextBox.Document.Style.SpanProperties.FontSize = fontSize;
    }

    /// <summary>
    /// Applies the box's font, the size and the theme's text colour to the whole document; fonts set on single spans
    /// are cleared so every span falls back to it.
    /// </summary>
    public static void RebindDocument(RadRichTextBox richTextBox, double fontSize)
    {
        OnDocumentChanged(richTextBox, fontSize);
        richTextBox.Document.Style.SpanProperties.ForeColor = VisualStudio2013Palette.Palette.SelectedColor;

        foreach (var span in richTextBox.Document.EnumerateChildrenOfType<Span>())
        {
            span.GetStyleProperty(Span.FontFamilyProperty).ClearValue();
        }

        richTextBox.UpdateEditorLayout();
    }

    /// <summary>The caret in the theme's text colour, so it shows on the dark and the light theme.</summary>
    public static void SetCaretColor(RadRichTextBox richTextBox)
    {
        richTextBox.CaretColor = VisualStudio2013Palette.Palette.MarkerColor;
    }
}
