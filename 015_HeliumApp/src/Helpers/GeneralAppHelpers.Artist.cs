using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrateRix.Abstractions.Entities;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

/// <summary>
/// What the artist pages and the artist editor share: pasting an artist picture, merging downloaded or cached
/// artist data into an artist, and reading a downloaded biography (Discogs links, born date, group or person).
/// </summary>
public static partial class GeneralAppHelpers
{
    /// <summary>
    /// Makes the clipboard's picture the artist's picture (copied to the artist picture folder and stored);
    /// returns its path, empty when the clipboard holds no picture or the artist is unknown.
    /// </summary>
    public static string PerformPasteArtistImage(int artistId)
    {
        var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artistId);
        if (artist == null)
            return string.Empty;
        var file = ClipboardHelper.ClipboardImageToFile();
        if (string.IsNullOrEmpty(file))
            return string.Empty;

        var path = SelectPictureFileHelper.UpdateArtistPicture(artist, file);
        ServiceLocator.Instance.EventAggregator.Publish(new ArtistUpdatedEvent { ArtistId = artistId });
        ServiceLocator.Instance.EventAggregator.Publish(new ArtistImagePastedEvent { ArtistId = artistId });
        return path;
    }

    /// <summary>A stored (upsized) rating as stars: "3.5 stars"; empty for no rating.</summary>
    public static string RatingToString(byte rating)
    {
        var stars = TalrofenHelpers.DownsizeRating(rating) / 2.0;
        if (stars == 0)
            return string.Empty;
        return stars == 1 ? $"{stars} star" : $"{stars.ToString(CultureInfo.CurrentCulture)} stars";
    }

    /// <summary>The picture a picker opens at: the artist's picture, else the picture folder.</summary>
    public static string GetImagePath(string picturePath, string pictureFolder) =>
        !string.IsNullOrEmpty(picturePath) ? picturePath : pictureFolder ?? string.Empty;

    /// <summary>The folder of a file path (a folder path is kept as it is).</summary>
    public static string GetPath(string path)
    {
        if (string.IsNullOrEmpty(path) || Directory.Exists(path))
            return path ?? string.Empty;
        return Path.GetDirectoryName(path) ?? string.Empty;
    }

    /// <summary>
    /// Takes the downloaded values into the artist: each field the plug-in found replaces the artist's, the
    /// others keep theirs.
    /// </summary>
    public static void MergeArtistWithPluginArtist(HeliumArtist artist, PluginArtist res)
    {
        if (artist == null || res == null)
            return;
        if (!string.IsNullOrEmpty(res.BornName)) artist.BornName = res.BornName;
        if (!string.IsNullOrEmpty(res.Country)) artist.Country = res.Country;
        if (!string.IsNullOrEmpty(res.ArtistUrl)) artist.ArtistUrl = res.ArtistUrl;
        if (!string.IsNullOrEmpty(res.Biography)) artist.Biography = res.Biography;
        if (!string.IsNullOrEmpty(res.DiscogsArtistId)) artist.DiscogsArtistId = res.DiscogsArtistId;
        if (res.Formed > 0) artist.Formed = res.Formed;
        if (res.Disbanded > 0) artist.Disbanded = res.Disbanded;
        if (res.FormedMonth > 0) artist.FormedDate = $"{res.FormedMonth:D2}{res.FormedDay:D2}";
    }

    /// <summary>Puts the artist's fields back to the cached contents (the editor's stored state).</summary>
    public static void MergeArtistWithContentData(HeliumArtist artist, OriginalArtistContents contents)
    {
        if (artist == null || contents == null)
            return;
        if (!string.IsNullOrEmpty(contents.SortOrder)) artist.ArtistSortOrder = contents.SortOrder;
        artist.BornName = contents.BornName;
        artist.Country = contents.Country;
        artist.ArtistUrl = contents.ArtistUrl;
        artist.IsArtist = !contents.IsGroup;
        artist.Formed = contents.Formed;
        artist.FormedDate = contents.FormedDate;
        artist.Disbanded = contents.Disbanded;
        artist.DisbandedDate = contents.DisbandedDate;
        artist.Biography = contents.Biography;
        artist.DiscogsArtistId = contents.DiscogsArtistId;
    }

    /// <summary>
    /// Turns the Discogs mark-up of a biography into text: [a=Name], [l=Name] give the name, [url=..]text[/url]
    /// the text, and numbered references ([a123], [r123], [m123], [l123]) their Discogs page address.
    /// </summary>
    public static Task<string> ResolveDiscogsUrlsFromBio(string bio)
    {
        if (string.IsNullOrEmpty(bio))
            return Task.FromResult(bio);

        var text = Regex.Replace(bio, @"\[url=([^\]]+)\](.*?)\[/url\]", m => $"{m.Groups[2].Value} ({m.Groups[1].Value})", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"\[([alrm])=([^\]]+)\]", m => m.Groups[2].Value, RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"\[([alrm])(\d+)\]", m =>
        {
            var kind = char.ToLowerInvariant(m.Groups[1].Value[0]) switch
            {
                'a' => "artist",
                'l' => "label",
                'r' => "release",
                _ => "master"
            };
            return $"https://www.discogs.com/{kind}/{m.Groups[2].Value}";
        }, RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"\[/?[biu]\]", string.Empty, RegexOptions.IgnoreCase);
        return Task.FromResult(text);
    }

    /// <summary>A born name naming several people ("A, B &amp; C", "A and B") is a group's.</summary>
    public static bool ParseIsGroupFromBornName(string bornName)
    {
        if (string.IsNullOrWhiteSpace(bornName))
            return false;
        return Regex.IsMatch(bornName, @"(,|&|/|\s+and\s+|\s+und\s+)", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// The first full date after "born" or "formed" in a biography ("born 3 May 1950", "formed on May 3, 1950");
    /// null when there is none.
    /// </summary>
    public static DateTime? ParseBornDateFromBio(string bio)
    {
        if (string.IsNullOrEmpty(bio))
            return null;

        const string months = "January|February|March|April|May|June|July|August|September|October|November|December";
        var match = Regex.Match(bio, $@"\b(born|formed)\b[^.\d]{{0,20}}?(?:(?<d>\d{{1,2}})\s+(?<m>{months})|(?<m>{months})\s+(?<d>\d{{1,2}}),?)\s+(?<y>\d{{4}})",
            RegexOptions.IgnoreCase);
        if (!match.Success)
            return null;

        var text = $"{match.Groups["d"].Value} {match.Groups["m"].Value} {match.Groups["y"].Value}";
        return DateTime.TryParseExact(text, "d MMMM yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            ? date
            : null;
    }

    /// <summary>With rich-text formatting switched off, a biography's HTML becomes plain text.</summary>
    public static string RemoveHtmlFormattingIfNeeded(string biography)
    {
        if (string.IsNullOrEmpty(biography) || !HeliumGlobal.Instance.DisableRichTextFormatting)
            return biography;
        var text = Regex.Replace(biography, @"<br\s*/?>|</p>", Environment.NewLine, RegexOptions.IgnoreCase);
        text = Regex.Replace(text, "<[^>]+>", string.Empty);
        return WebUtility.HtmlDecode(text).Trim();
    }

    /// <summary>
    /// Pasting into a biography or review box: with rich-text formatting switched off, the clipboard's text is
    /// taken without its formatting (added to the document as plain text); otherwise the box pastes as it does.
    /// </summary>
    public static void AssignPasteModes(RadRichTextBox richTextBox)
    {
        richTextBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (_, e) =>
        {
            if (!HeliumGlobal.Instance.DisableRichTextFormatting || !Clipboard.ContainsText())
                return;
            var text = WebUtility.HtmlEncode(Clipboard.GetText()).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
            richTextBox.Document.Html = (richTextBox.Document.Html ?? string.Empty) + text;
            e.Handled = true;
        }, (_, e) => e.CanExecute = !richTextBox.IsReadOnly));
    }
}
