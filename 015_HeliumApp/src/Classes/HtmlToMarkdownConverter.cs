using System.Text.RegularExpressions;

namespace Helium.App.Classes;

/// <summary>
/// Biographies and reviews arrive as HTML (older downloads, tags) or as Markdown; the Markdown views convert the
/// HTML ones (ReverseMarkdown does the conversion).
/// </summary>
public static class HtmlToMarkdownConverter
{
    private static readonly Regex HtmlTag = new Regex(@"</?[a-zA-Z][a-zA-Z0-9]*(\s[^<>]*)?/?>", RegexOptions.Compiled);

    /// <summary>True when the text holds an HTML tag.</summary>
    public static bool IsHtml(string text)
    {
        return !string.IsNullOrEmpty(text) && HtmlTag.IsMatch(text);
    }

    public static string Convert(string html)
    {
        if (string.IsNullOrEmpty(html)) return html;
        return new ReverseMarkdown.Converter().Convert(html);
    }
}
