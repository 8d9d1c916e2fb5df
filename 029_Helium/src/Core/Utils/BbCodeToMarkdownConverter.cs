/*
 * Turns bold, italic and underline tags into Markdown markers through three case-insensitive regex
 * passes run in sequence.
 */
namespace Helium.Core.Utils;

using System.Text.RegularExpressions;

public static class BbCodeToMarkdownConverter
{
    /// <summary>
    /// The lazy match pairs each opening tag with the nearest closing tag, even across line breaks;
    /// unpaired tags stay as text.
    /// </summary>
    private static readonly Regex BoldPattern = new(@"\[b](.*?)\[/b]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex ItalicPattern = new(@"\[i](.*?)\[/i]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex UnderlinePattern = new(@"\[u](.*?)\[/u]", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    public static string Convert(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // Each pass works on the previous output, so "[b][i]x[/i][/b]" ends as "***x***".
        text = BoldPattern.Replace(text, "**$1**");
        text = ItalicPattern.Replace(text, "*$1*");
        text = UnderlinePattern.Replace(text, "__$1__");

        return text;
    }
}
