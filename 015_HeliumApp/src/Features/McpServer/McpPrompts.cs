/*
 * Supplies MCP prompt templates: each static method returns a plain instruction string that tells
 * the client model which tools to call and in what order, such as list_genres, search_tracks,
 * get_track_metadata, update_tags and create_playlist. The methods read nothing from the library;
 * they only insert their optional arguments into fixed text. Both tag-editing prompts ask for an
 * update_tags dry run and a shown preview before the writing call, and the genre prompt also asks
 * for confirmation of the proposed groups first.
 */
using System.ComponentModel;
using System.Text;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// MCP prompts: starter templates for common workflows.
/// </summary>
[McpServerPromptType]
public sealed class McpPrompts
{
    /// <summary>
    /// Genre inconsistencies: group genre names that are spelled differently
    /// (Hip-Hop / Hip Hop / HipHop).
    /// </summary>
    [McpServerPrompt(Name = "fix_inconsistent_genres", Title = "Fix inconsistent genres")]
    [Description("Find genre names that are spelled differently but mean the same, and propose a cleanup.")]
    public static string FixInconsistentGenres() =>
        "Call list_genres and group genre names that mean the same thing but are spelled " +
        "differently (for example \"Hip-Hop\", \"Hip Hop\" and \"HipHop\"). Show the groups and the " +
        "name you propose to keep, and wait for my confirmation. Then, for each group, use " +
        "search_tracks with the genre to find the affected tracks, call update_tags with " +
        "dryRun=true to preview, show me the preview, and only then call update_tags with " +
        "dryRun=false.";

    /// <summary>
    /// DJ set: select and order tracks by mood and BPM range.
    /// </summary>
    [McpServerPrompt(Name = "create_dj_set", Title = "Create DJ set")]
    [Description("Build a playlist of tracks that fit a mood and tempo, ordered for smooth mixing.")]
    public static string CreateDjSet(
        [Description("The mood or occasion, e.g. \"80s party\" or \"late-night deep house\".")] string mood,
        [Description("Target length in minutes.")] int durationMinutes = 60,
        [Description("Optional BPM range, e.g. \"118-126\".")] string? bpmRange = null)
    {
        // The prompt is assembled in sentence order, and mood is inserted verbatim; with the
        // default, the second sentence reads "Target length: about 60 minutes."
        var sb = new StringBuilder();
        sb.Append("Create a DJ set from my Helium library for: ").Append(mood).Append(". ");
        sb.Append("Target length: about ").Append(durationMinutes).Append(" minutes. ");
        // The tempo sentence appears only for a non-blank range, and the range text is not parsed,
        // so "118-126" gives "Keep the tempo within 118-126 BPM."
        if (!string.IsNullOrWhiteSpace(bpmRange))
            sb.Append("Keep the tempo within ").Append(bpmRange).Append(" BPM. ");
        // The closing instructions are fixed, and they end with create_playlist so the set is
        // saved only after the list is shown.
        sb.Append("Use search_tracks (genre, year and BPM criteria) to find candidates and ")
            .Append("get_track_metadata for initial key if needed. Order the tracks so BPM ")
            .Append("changes gradually and keys are compatible where possible. Show me the ")
            .Append("track list with total length, then call create_playlist with a fitting name.");
        return sb.ToString();
    }

    /// <summary>
    /// Missing release years: find tracks without a year and propose dates.
    /// </summary>
    [McpServerPrompt(Name = "fill_missing_years", Title = "Fill in missing release years")]
    [Description("Find tracks without a release year and propose the correct year.")]
    public static string FillMissingYears(
        [Description("Optional artist to limit the search to.")] string? artist = null)
    {
        // The artist clause is added only for a non-blank artist; artist X yields
        // "missingField=ReleaseYear and artist="X" to find...", and otherwise the search covers
        // the whole library.
        var last = "Use search_tracks with missingField=ReleaseYear" +
                   (string.IsNullOrWhiteSpace(artist) ? string.Empty : $" and artist=\"{artist}\"") + " to " +
                   "find tracks without a release year. For each track, determine the original " +
                   "release year from your knowledge; skip any track you are not confident " +
                   "about and tell me which ones you skipped. Call update_tags with dryRun=true, " +
                   "show me the preview, and then call it with dryRun=false.";
        return last;
    }
}
