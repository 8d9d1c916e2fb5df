/*
 * Holds the options that drive filename stripping and the clean-up of parsed tags, mapped to
 * snake_case JSON keys through JsonPropertyName, while the two JsonIgnore flags stay out of JSON.
 * The constructor leaves every list empty but not null, and DefaultInit replaces them with a
 * built-in set of strings. StripFilename reads ParseMode and the remove and replace lists, and
 * WashResultSet reads the three post lists.
 */
using System.Text.Json.Serialization;

namespace Helium.FilenameToTag;

public class StringToTagSettings
{
    #region Constants and Fields

    /// <summary>
    /// In StripFilename, Custom keeps the extension, while FullPath keeps the directory joined with
    /// a backslash and skips appending missing closing brackets.
    /// </summary>
    [JsonPropertyName("parse_mode")]
    public ParseMode ParseMode { get; set; }

    [JsonPropertyName("greedy")]
    public bool GreedyMode { get; set; }

    /// <summary>
    /// Every occurrence is removed, ignoring case, and the search repeats after each removal, so
    /// "x-promo-PROMO" becomes "x".
    /// </summary>
    [JsonPropertyName("remove")]
    public List<string> RemoveList { get; set; }

    /// <summary>
    /// Each entry is checked once, in list order, against the already shortened string, ignoring
    /// case, so "A1-B1-x" loses both prefixes because "b1-" comes after "a1-".
    /// </summary>
    [JsonPropertyName("remove_start")]
    public List<string> RemoveStartList { get; set; }

    /// <summary>
    /// Each entry is checked once, in list order, using a current-culture comparison that ignores
    /// case.
    /// </summary>
    [JsonPropertyName("remove_end")]
    public List<string> RemoveEndList { get; set; }

    [JsonPropertyName("templates")]
    public List<string> UserDefinedTemplates { get; set; }

    [JsonPropertyName("replace")]
    public List<ReplacementItem> ReplaceList { get; set; }

#pragma warning disable S1104, S2365, S3011
    public List<string> PreserveList { get; set; }
#pragma warning restore S1104, S2365, S3011

    [JsonPropertyName("post_remove_start")]
    public List<string> PostRemoveStartList { get; set; }

    [JsonPropertyName("post_remove_word")]
    public List<string> PostRemoveWordList { get; set; }

    [JsonPropertyName("post_remove_end")]
    public List<string> PostRemoveEndList { get; set; }

    // Not settable by JSON
    [JsonIgnore]
    public bool UseFullPath { get; set; }

    [JsonIgnore]
    public bool Overwrite { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// StripFilename enumerates these lists without null checks, so a null list would throw there,
    /// and the catch would return the raw filename unchanged.
    /// </summary>
    public StringToTagSettings()
    {
        // Init these lists so they're not null, helpers need them to not be
        RemoveList = [];
        RemoveStartList = [];
        RemoveEndList = [];
        PreserveList = [];
        UserDefinedTemplates = [];
        ReplaceList = [];
        PostRemoveStartList = [];
        PostRemoveWordList = [];
        PostRemoveEndList = [];
    }

    #endregion

    #region Methods

    /// <summary>
    /// For example, "Daft Punk" becomes "Daft+Punk".
    /// </summary>
    public static string GuardTerm(string term)
    {
        return term.Replace(" ", "+");
    }

    /// <summary>
    /// Initializes to defaults.
    /// </summary>
    public void DefaultInit()
    {
        GreedyMode = true;


        // Remove these strings from anywhere in the file
        RemoveList = ["-256kbps", "_vinyl", "-promo", "-bootleg", "-vinyl", "-custodes"];
        RemoveList.Add("-VINYL-FLAC");
        RemoveList.Add("-CD-FLAC");
        RemoveList.Add("(CDM-FLAC)");
        RemoveList.Add("-CDS-FLAC");
        RemoveList.Add("-WEB-FLAC");
        RemoveList.Add("(CD)");
        RemoveList.Add("-LOSSLESS");
        RemoveList.Add("-CDM-FLAC");
        RemoveList.Add("-PsyCZ");
        RemoveList.Add("-ZgbK");


        // Remove these strings from the beginning of the file
        RemoveStartList = ["a1-", "a2-", "b1-", "b2-"];


        // Remove these strings from the end of the file
        RemoveEndList = ["-usf", "-mim", "-pulse", "-uf", "-pow", "-mip", "-xds", "-snd",
            "-nme", "-bwa", "-evs", "-bpm", "-chr", "-sq", "-mos", "-heb", "-gem", "-uned",
            "-crn", "-tmnd", "-PsyPoint", "-ms", "-gti", "-bmi", "-boss", "-ipz", "-delta", "-pulse",
            "-sms", "-hsmp3", "-mod", "-uxf", "-grm", "-cds", "-otl", "-aec", "-woy", "-spa", "-knk",
            "-smo", "-tn", "-ofc", "-idc", "-tnc", "-tune", "-nrg", "-atm", "-tgx", "-tlt", "-apipe", "-ZgbK", "-PsyCZ"];

        // Names that are protected against removal.
        PreserveList = ["4 Clubbers", "4 strings", "2 Unlimited", "3 Doors Down"];


        UserDefinedTemplates = [];
        ReplaceList = [];

        // Replacements run after all removals, so entries containing underscores, such as
        // "_vinyl", still match before underscores turn into spaces.
        ReplaceList.Add(new ReplacementItem("_", " "));

        // WashResultSet applies these three lists only when applyPostProcessors is true.
        PostRemoveStartList = ["@ VA.", "VA -"];
        PostRemoveWordList = ["(CDM)", "(Promo)", "(FLAC)"];
        PostRemoveEndList = ["(2CD + CD Mixed)", "-FLAC"];
    }

    #endregion
}
