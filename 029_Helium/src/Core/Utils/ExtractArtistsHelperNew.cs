using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Models;

namespace Helium.Core.Utils;

/// <summary>
/// Artist is one trimmed segment. Command is the replacement for the separator before it, and is
/// empty for the first segment.
/// </summary>
public record SplitResultItem( string Artist, string Command );


/// <summary>
/// Replaces ExtractArtistHelper with a more straightforward approach
/// </summary>
public class ExtractArtistsHelperNew : IExtractArtistHelper
{
    public List<string> ArtistList { get; private set; } = new List<string>();

    public ExtractArtistsHelperNew(IExtractArtistListHandler extractArtistListHandler)
    {
        _extractArtistListHandler = extractArtistListHandler;
    }

    /// <summary>
    /// Nothing is caught here. Null or blank input gives no artists, and FullString then returns
    /// the input as is.
    /// </summary>
    public void PerformExtraction(string input)
    {
        _workString = input;
        var extractionResult = InternalPerformSplit( input );
        ArtistList.Clear();
        _commandList.Clear();
        foreach( var item in extractionResult )
        {
            ArtistList.Add( item.Artist );
            CommandList.Add( item.Command );
        }
    }

    public bool HasMultipleArtists => ArtistList.Count > 1;

    /// <summary>
    /// Full string for display (probably in the UpdateTag popup)
    /// </summary>
    public string FullString
    {
        get
        {
            if (!HasMultipleArtists) return _workString;
            var returnString = string.Empty;
            for (var i = 0; i < ArtistList.Count; i++)
            {
                if (i < _commandList.Count)
                    returnString += $" {_commandList[i].Trim()} {ArtistList[i].Trim()}";
                else
                    returnString += $" , {ArtistList[i].Trim()}";
            }

            return returnString.Trim();
        }
    }

    /// <summary>
    /// Full string for saving, commands and artist names are separated by a pipe (|)
    /// </summary>
    public string FullStringForSave
    {
        get
        {
            var returnString = string.Empty;
            for (var i = 0; i < ArtistList.Count; i++)
            {
                if (i < _commandList.Count && i < ArtistList.Count)
                {
                    returnString += $"{_commandList[i].Trim()}|{ArtistList[i]}|";
                }
            }

            return returnString.Trim();
        }
    }

    public List<string> CommandList => _commandList;

    private List<string> _commandList = new List<string>();
    private IExtractArtistListHandler _extractArtistListHandler { get; set; }
    private string _workString;

    private List<SplitResultItem> InternalPerformSplit( string input )
    {
        if( string.IsNullOrWhiteSpace( input ) )
            return new List<SplitResultItem>();

        // Longest commands come first, so the regex alternation prefers a longer command over a
        // shorter one it begins with.
        var allCommands = _extractArtistListHandler.CommandList.OrderByDescending( cmd => cmd.Original.Length ).ToList();
        if( allCommands.Count == 0 )
            return new List<SplitResultItem> { new SplitResultItem( input.Trim(), "" ) };
        var separatorPatterns = allCommands.Select( sr => BuildSeparatorPattern( sr.Original ) );
        var masterPattern = string.Join( "|", separatorPatterns );
        // Use case-insensitive matching
        var regexOptions = RegexOptions.IgnoreCase;
        var exclusions = _extractArtistListHandler.ExcludeList;
        var exclusionRanges = GetExclusionRanges( input, exclusions );
        // Matches are found on the raw input, then those starting inside an excluded name are
        // skipped.
        var matches = Regex.Matches( input, masterPattern, regexOptions );
        var results = new List<SplitResultItem>();
        var lastIndex = 0;
        var currentSeparatorToUse = "";
        foreach ( Match match in matches )
        {
            var matchIndex = match.Index;
            // Only the start position of the match is tested against the ranges.
            if (IsWithinExclusion(matchIndex, exclusionRanges)) continue;
            // Extract the segment, trimming its whitespace
            var segment = input.Substring( lastIndex, matchIndex - lastIndex ).Trim();
            results.Add( new SplitResultItem( segment, currentSeparatorToUse ) );
            var matchedSeparator = match.Value;
            // With feat→"feat." and &→"&", "A feat B & C" gives (A,""), (B,"feat.") and (C,"&").
            currentSeparatorToUse = allCommands.First( sr => string.Equals( sr.Original, matchedSeparator, StringComparison.OrdinalIgnoreCase ) ).Replacement;
            lastIndex = match.Index + match.Length;
        }
                
        // Add the final segment, trimming its whitespace
        if (lastIndex < input.Length)
        {
            var finalSegment = input.Substring(lastIndex).Trim();
            results.Add(new SplitResultItem(finalSegment, currentSeparatorToUse));
        }

        return results;
    }
        
    /// <summary>
    /// Builds regex pattern for separator with proper word boundaries
    /// </summary>
    private string BuildSeparatorPattern(string separator)
    {
        // For word-based separators, add \b boundaries
        if (Regex.IsMatch(separator, @"^\w+$"))
        {
            // Word boundaries keep "and" from matching inside "Brandon".
            return @"\b" + Regex.Escape(separator) + @"\b";
        }

        // For symbol-based separators, no word boundaries needed
        return Regex.Escape(separator);
    }

    /// <summary>
    /// Determines exclusions (Possibly do this in another class? such as the exclusion list handler or helper for extract artist
    /// </summary>
    /// <param name="input"></param>
    /// <param name="exclusions"></param>
    /// <returns></returns>
    private List<(int Start, int End)> GetExclusionRanges( string input, List<string> exclusions )
    {
        var ranges = new List<(int Start, int End)>();
        try
        {
            foreach( var exclusion in exclusions )
            {
                if (string.IsNullOrEmpty(exclusion)) continue;
                var startIndex = 0;
                while (startIndex < input.Length)
                {
                    // Find case-insensitive match
                    var exclusionStart = CultureInfo.InvariantCulture.CompareInfo.IndexOf(input, exclusion, startIndex, CompareOptions.IgnoreCase);
                    if (exclusionStart < 0)
                        break;
                    // End is inclusive, so "AC/DC" found at index 4 gives (4, 8).
                    var end = exclusionStart + exclusion.Length - 1;
                    if (end > 0)
                    {
                        ranges.Add((Start: exclusionStart, End: exclusionStart + exclusion.Length - 1));
                    }

                    // Move past this match for next search
                    startIndex = exclusionStart + exclusion.Length;
                }
            }

            // Sort ranges by start position, then merge overlapping ranges
            if (ranges.Count > 0)
            {
                ranges = ranges.OrderBy(r => r.Start).ToList();
                var merged = new List<(int Start, int End)>();
                var current = ranges[0];

                for (var i = 1; i < ranges.Count; i++)
                {
                    var next = ranges[i];
                    // Ranges are inclusive, so (0,4) and (4,7) merge, but (0,4) and (5,8) stay
                    // separate.
                    if (next.Start <= current.End)
                    {
                        // Overlapping ranges - merge them
                        current = (current.Start, Math.Max(current.End, next.End));
                    }
                    else
                    {
                        // No overlap - add current and move to next
                        merged.Add(current);
                        current = next;
                    }
                }

                merged.Add(current);
                ranges = merged;
            }

            return ranges;
        }
        catch (Exception e)
        {
            return ranges;
        }
    }

    /// <summary>
    /// Checks if a position is within any of the exclusion ranges
    /// </summary>
    private bool IsWithinExclusion(int index, List<(int Start, int End)> exclusionRanges)
    {
        foreach (var range in exclusionRanges)
        {
            // Both ends are inclusive.
            if (index >= range.Start && index <= range.End)
                return true;
        }
        return false;
    }
}
