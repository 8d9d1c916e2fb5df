using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using System.Text.RegularExpressions;

namespace Helium.FilenameToTag;

public class StringToTagHelpers
{
    #region Constants and Fields

    private const string REGEX_STRING_GREEDY = @"(?<{0}>[^\\]+)";
    private const string REGEX_STRING_LAZY = @"(?<{0}>[^\\]+?)";
    private const string REGEX_INT_GREEDY = @"(?<{0}>[\d]+)";
    private const string REGEX_INT_LAZY = @"(?<{0}>[\d]+?)";

    /// <summary>
    /// The regular expression "EOL" (end of line)
    /// </summary>
    public const string REGEX_EOL = "EOL";

    // IMPORTANT: The Name gets used as a Regex capture group.
    public static readonly List<TemplateField> TemplateFields =
    [
        new TemplateField("Artist", "ARTIST", typeof(string)),
        new TemplateField("AlbumArtist", "ALBUMARTIST", typeof(string)),
        new TemplateField("Title", "TITLE", typeof(string)),
        new TemplateField("Subtitle", "SUBTITLE", typeof(string)),
        new TemplateField("Remix", "REMIX", typeof(string)),
        new TemplateField("Comment", "COMMENT", typeof(string)),
        new TemplateField("Album", "ALBUM", typeof(string)),
        new TemplateField("AlbumSubtitle", "ALBUMSUBTITLE", typeof(string)),
        new TemplateField("CurrentTrack", "TRACK", typeof(int)),
        new TemplateField("TotalTracks", "TOTALTRACKS", typeof(int)),
        new TemplateField("CurrentCD", "CD", typeof(int)),
        new TemplateField("TotalCDs", "TOTALCDS", typeof(int)),
        new TemplateField("RecordingYear", "RECORDINGYEAR", typeof(int)),
        new TemplateField("ReleaseYear", "RELEASEYEAR", typeof(int)),
        new TemplateField("BPM", "BPM", typeof(int)),
        new TemplateField("Composer", "COMPOSER", typeof(string)),
        new TemplateField("Lyricist", "LYRICIST", typeof(string)),
        new TemplateField("Genre", "GENRE", typeof(string)),
        new TemplateField("Mood", "MOOD", typeof(string)),
        new TemplateField("Situation", "SITUATION", typeof(string)),
        new TemplateField("Language", "LANGUAGE", typeof(string)),
        new TemplateField("Tempo", "TEMPO", typeof(string)),
        new TemplateField("Preference", "PREFERENCE", typeof(string)),
        new TemplateField("Studio", "STUDIO", typeof(string)),
        new TemplateField("BandOrchestra", "BANDORCHESTRA", typeof(string)),
        new TemplateField("Conductor", "CONDUCTOR", typeof(string)),
        new TemplateField("PartOfSeries", "PARTOFSERIES", typeof(string)),
        new TemplateField("Media", "MEDIA", typeof(string)),
        new TemplateField("CatalogNumber", "CATALOGNUMBER", typeof(string)),
        new TemplateField("ProducedNotice", "PRODUCED", typeof(string)),
        new TemplateField("Label", "LABEL", typeof(string)),
        new TemplateField("Copyright", "COPYRIGHT", typeof(string)),
        new TemplateField("Grouping", "GROUPING", typeof(string)),
        new TemplateField("EncodedBy", "ENCODEDBY", typeof(string)),
        new TemplateField("SoftwareSettings", "SOFTWARESETTINGS", typeof(string)),
        new TemplateField("FileOwner", "OWNER", typeof(string)),
        new TemplateField("OriginalArtist", "ORIGINALARTIST", typeof(string)),
        new TemplateField("OriginalTitle", "ORIGINALTITLE", typeof(string)),
        new TemplateField("OriginalYear", "ORIGINALRELEASEYEAR", typeof(string)),
        new TemplateField("OriginalLyricist", "ORIGINALLYRICIST", typeof(string)),
        new TemplateField("OriginalFilename", "ORIGINALFILENAME", typeof(string)),
        new TemplateField("FeaturedArtist", "FEATUREDARTIST", typeof(string)),
        new TemplateField("Custom1", "CUSTOM1", typeof(string)),
        new TemplateField("Custom2", "CUSTOM2", typeof(string)),
        new TemplateField("Custom3", "CUSTOM3", typeof(string)),
        new TemplateField("Custom4", "CUSTOM4", typeof(string)),
        new TemplateField("Custom5", "CUSTOM5", typeof(string)),
        new TemplateField("Custom6", "CUSTOM6", typeof(string)),
        new TemplateField("Custom7", "CUSTOM7", typeof(string)),
        new TemplateField("Custom8", "CUSTOM8", typeof(string)),
        new TemplateField("Custom9", "CUSTOM9", typeof(string)),
        new TemplateField("Custom10", "CUSTOM10", typeof(string)),
        new TemplateField("ISRC", "ISRC", typeof(string)),
        new TemplateField("DELETE", "DELETE", typeof(string)),
        new TemplateField("ITERATOR", "ITERATOR", typeof(int))
    ];

    #endregion

    #region Methods

    #region Public

    /// <summary>
    /// Gets the fields in template.
    /// </summary>
    /// <param name="template">The template.</param>
    /// <returns>The names of the fields, in template order.</returns>
    public static List<string> GetFieldsInTemplate(string template)
    {
        // Fields are found by plain substring match on the upper-cased template. For example,
        // "ALBUMARTIST" also counts as "ARTIST" and "ALBUM".
        string? strippedDataString = template.ToUpperInvariant();
        List<string> returnCache = [];
        List<SortItem> sortedCache;

        // Find all of the fields that match what's in the template + filename
        foreach (TemplateField templateField in TemplateFields)
        {
            // Each field is added at most once, however often it appears in the template.
            if (strippedDataString.Contains(templateField.Value))
                returnCache.Add(templateField.Value);
        }

        // Sort strings in cache from first to last, as they appear in the input template
        sortedCache = [];
        foreach (string str in returnCache)
        {
            SortItem sortItem = new()
            {
                Index = strippedDataString.IndexOf(str, StringComparison.InvariantCultureIgnoreCase),
                Name = str
            };
            sortedCache.Add(sortItem);
        }

        // OrderBy is stable, so fields with the same index keep their TemplateFields order.
        sortedCache = sortedCache.OrderBy(x => x.Index).ToList();


        returnCache.Clear();
        // Get the Display names of the fields that matched
        foreach (SortItem sortItem in sortedCache)
        {
            TemplateField? tf = TemplateFields.FirstOrDefault(x => x.Value.Equals(sortItem.Name));
            if (tf != null) returnCache.Add(tf.Name);
        }

        return returnCache;
    }

    public static int MatchCount(ResultSet result)
    {
        int returnVal = 0;
        // This counts every public instance property not marked ReflectionIgnore whose ToString is
        // non-empty. A null becomes "<null>" and counts as filled, so only empty strings are not
        // counted.
        foreach (System.Reflection.PropertyInfo p in typeof(ResultSet)
            .GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(p =>
                !p.GetCustomAttributes(typeof(ReflectionIgnoreAttribute), false).Any()))
            if (!string.IsNullOrEmpty((p.GetValue(result) ?? "<null>").ToString()))
                returnVal++;

        return returnVal;
    }

    #endregion

    #region Private

    private static string GetLazyTerm(string term)
    {
        string termMin = term.Replace("{{", "").Replace("}}", "");
        // "{{TRACK}}" or "TRACK" both become "{{TRACK\(L\)}}". The brackets are escaped because
        // this is matched against a template that EscapeString has already run on.
        return @"{{" + termMin + @"\(L\)}}";
    }

    private static bool ContainsLazyTerm(string template, string term)
    {
        string lazyTerm = GetLazyTerm(term);
        return template.Contains(lazyTerm, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Templates to reg exp.
    /// </summary>
    /// <param name="fn2TTemplate">The template.</param>
    /// <param name="greedyMode">if set to <c>true</c> [greedy capture mode].</param>
    /// <returns>System.String.</returns>
    public static string TemplateToRegExp(string fn2TTemplate, bool greedyMode)
    {
        if (string.IsNullOrEmpty(fn2TTemplate)) return string.Empty;

        // Upper-casing lets the field keys match whatever case the user typed. It also
        // upper-cases literal text in the pattern, so the pattern is matched ignoring case.
        string returnStr = fn2TTemplate.ToUpperInvariant();

        // Escaping must run before the field substitution, otherwise the regex brackets inserted
        // below would be escaped too.
        returnStr = EscapeString(returnStr);

        foreach (TemplateField templateField in TemplateFields)
        {
            bool currGreedy = greedyMode;
            string valStr = templateField.Value;

            if (templateField.DataType == typeof(int))
            {
                // A field marked with "(L)" becomes lazy even when greedy mode is on. Only that
                // one field changes; others follow greedyMode.
                if (ContainsLazyTerm(returnStr, templateField.Value))
                {
                    currGreedy = false;
                    valStr = GetLazyTerm(templateField.Value);
                }

                // Replace is a plain substring replace, in TemplateFields order. ARTIST is
                // replaced before ALBUMARTIST, so an "ALBUMARTIST" in a template becomes "ALBUM"
                // followed by an Artist group, and ALBUM then takes that.
                returnStr = returnStr.Replace(valStr, string.Format(currGreedy ? REGEX_INT_GREEDY : REGEX_INT_LAZY, templateField.Name));
            }

            if (templateField.DataType == typeof(string))
            {
                if (ContainsLazyTerm(returnStr, templateField.Value))
                {
                    currGreedy = false;
                    valStr = GetLazyTerm(templateField.Value);
                }

                // Text captures stop at a backslash, so in full path mode one field never spans
                // two folders.
                returnStr = returnStr.Replace(valStr, string.Format(currGreedy ? REGEX_STRING_GREEDY : REGEX_STRING_LAZY, templateField.Name));
            }
        }

        return returnStr;
    }

    private static string EscapeString(string str)
    {
        // The backslash is escaped first; escaping it later would double the backslashes added for
        // the other characters.
        str = str.Replace(@"\", @"\\");
        str = str.Replace(".", @"\.");
        str = str.Replace("[", @"\[");
        str = str.Replace("]", @"\]");
        str = str.Replace("(", @"\(");
        str = str.Replace(")", @"\)");
        str = str.Replace("/", @"\/");
        str = str.Replace("?", @"\?");
        return str;
    }

    public static bool TestRegex(string regexpStr, string str)
    {
        try
        {
            // The literal "EOL" is added to both pattern and input as an end marker, so a match
            // has to reach the end of the string; it alone is matched case-sensitively. A pattern
            // that will not compile yields false instead of throwing.
            Regex match = new(regexpStr + "(?-i:" + REGEX_EOL + ")", RegexOptions.IgnoreCase);
            return match.IsMatch(str + REGEX_EOL);
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Return the most information-dense template
    public static TemplateCandidate PickBetterTemplate(TemplateCandidate a, TemplateCandidate b)
    {
        // Pick the template that has the most fields
        if (a.FieldCount != b.FieldCount)
            return a.FieldCount > b.FieldCount ? a : b;

        // Pick based on template score (calculated in as we build)
        if (a.Score != b.Score)
            return a.Score > b.Score ? a : b;

        //
        // -- Past this point, it's a bit of a guess
        // 

        // Both have remixes, one is '-' and one is not, we're going to assume it's one of those weird remix things and pick the hyphen
        if (a.HasRemix && b.HasRemix)
        {
            // With equal fields and score, the one with a hyphen wins; if neither differs, a wins.
            if (a.HasHyphen != b.HasHyphen)
                return !a.HasHyphen ? b : a;

            // Otherwise, o tell me how the eff you got here
            return a;
        }


        // Only one has a remix, pick that one
        if (a.HasRemix != b.HasRemix)
            return !a.HasRemix ? b : a;


        // See if they both start with a track (number) [maybe], and pick the hyphen
        if (a.StartsWithTrack && b.StartsWithTrack)
            if (a.HasHyphen != b.HasHyphen)
                return !a.HasHyphen ? b : a;

        // Only b starts with a track
        if (!a.StartsWithTrack && b.StartsWithTrack)
            return b;


        // Check if they have hyphens, and the number of hypens s.t. "2 - 3"
        if (a.HasHyphen != b.HasHyphen)
            return !a.HasHyphen ? b : a;

        // More hyphens wins; for example "2 - 3" with one hyphen beats one with none only after
        // the checks above tie.
        if (a.NumHyphens != b.NumHyphens)
            return a.NumHyphens > b.NumHyphens ? a : b;

        // On a full tie a is returned, so the argument order decides the result.
        return a;
    }

    public static void WashResultSet(ResultSet res, StringToTagSettings settings, IWordReplacerCapitalizer? capitalizer, bool applyPostProcessors)
    {



        // Is the Remix section a typical remix? if true it will strip everything after is and
        // correct the missing closing parentheses

        // This incorrectly strips out *anything* after a closing parentheses, like "Remix" or "2018"
        if (!string.IsNullOrEmpty(res.Remix) && res.Remix.Contains(')'))
            res.Remix = res.Remix.Substring(0, res.Remix.IndexOf(')', StringComparison.Ordinal)).Trim();

        // Remove extranious parentheses
        if (!string.IsNullOrEmpty(res.Title) && res.Title.EndsWith(')') && !res.Title.Contains('('))
            res.Title = res.Title.Trim(')').Trim();

        // If there is a 3 character current track and no disc, the first character becomes the
        // disc number and the other two the track, for example 101 would become Disc 1 Track 01
        if (!string.IsNullOrEmpty(res.CurrentTrack) & applyPostProcessors && res.CurrentTrack.Length == 3 && string.IsNullOrEmpty(res.CurrentCD))
        {
            // This runs only with post-processors on and no CD, and only for exactly three
            // characters. "101" gives CD "1" and track "01".
            res.CurrentCD = res.CurrentTrack.Substring(0, 1);
            res.CurrentTrack = res.CurrentTrack.Substring(1, 2).Trim();
        }


        // Attempt to force a remix out, if our remix isn't happy :)))))
        if (!string.IsNullOrEmpty(res.Title) && string.IsNullOrEmpty(res.Remix) && res.Title.Contains('(') && res.Title.EndsWith(')'))
        {
            // Everything from the first "(" goes to Remix with all ")" removed. "Song (Club Mix)"
            // gives Remix "Club Mix" and Title "Song".
            res.Remix = res.Title.Substring(res.Title.IndexOf('(') + 1).Replace(")", string.Empty).Trim();
            res.Title = res.Title.Substring(0, res.Title.IndexOf('(')).Trim();
        }

        // Sometimes when using a woeful template for a file that has the remix in it with the title with a dash this will fix it.
        // Leaving dashes everywhere is really, really, really, *really* not great
        if (!string.IsNullOrEmpty(res.Title) && res.Title.EndsWith("-"))
            res.Title = res.Title.TrimEnd('-').Trim();

        // Same, but for artists
        if (!string.IsNullOrEmpty(res.Artist) && res.Artist.EndsWith("-"))
            res.Artist = res.Artist.TrimEnd('-').Trim();


        // The post lists run before TrimAll and capitalizing, so the removals see untrimmed text
        // and the capitalizer sees the final words.
        if (applyPostProcessors)
        {
            res.RemoveWordsFromStrings(settings.PostRemoveWordList);
            res.RemovePrefixesFromStrings(settings.PostRemoveStartList);
            res.RemoveSuffixesFromStrings(settings.PostRemoveEndList);
        }

        res.TrimAll();

        if (capitalizer != null)
            res.CapitalizeData(capitalizer);
    }
    #endregion

    #endregion
}
