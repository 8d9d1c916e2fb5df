/*
 * Splits one artist tag into separate artist names, each paired with the connecting command that
 * comes before it, and rebuilds them as display and save strings. PerformExtraction stores the
 * input and runs ExtractData. ExtractData asks the list handler whether the whole text is
 * excluded, breaks the text into words with ExtractWordList, and cuts at each command word with
 * BuildStringFromWordList. A second pass then splits each segment on a single-character separator.
 * ArtistList and the command list stay index-aligned: command i is the text placed before artist
 * i, and the first command is empty after a completed extraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces.Helpers;

namespace Helium.Core.Utils;

public class ExtractArtistHelper : IExtractArtistHelper
{
    /// <summary>
    /// Exposes the same list object as _commandList, but ExtractData assigns a new list at its end,
    /// so a reference taken before an extraction keeps the old entries; the same holds for
    /// ArtistList.
    /// </summary>
    public List<string> CommandList => _commandList;

    public List<string> ArtistList { get; private set; } = new List<string>();

    private List<string> _commandList = new List<string>();
    private readonly IExtractArtistListHandler _extractArtistListHandler;
    /// <summary>
    /// Input as given, with null turned into an empty string; FullString returns it unchanged when
    /// there is at most one artist.
    /// </summary>
    private string _workString;

    public ExtractArtistHelper(IExtractArtistListHandler extractArtistListHandler)
    {
        _extractArtistListHandler = extractArtistListHandler;
    }

    public void PerformExtraction(string data)
    {
        _workString = !string.IsNullOrEmpty(data) ? data : string.Empty;
        // If ExtractData throws, the raw text is appended as an artist with an empty command to
        // whatever the lists already hold.
        try
        {
            ExtractData();
        }
        catch
        {
            ArtistList.Add(_workString);
            CommandList.Add(string.Empty);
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
            // With zero or one artist, the original input is returned as typed, not rebuilt from
            // the lists.
            if (!HasMultipleArtists) return _workString;
            var returnString = string.Empty;
            for (var i = 0; i < ArtistList.Count; i++)
            {
                // Example: artists [Alpha, Beta, Gamma] with commands ["", T, ","] give "Alpha T
                // Beta , Gamma"; the empty first command only adds spaces, which the final Trim
                // removes.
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
                    // Each pair becomes "command|artist|", so the example above saves as
                    // "|Alpha|T|Beta|,|Gamma|"; artist names are not trimmed here, and the
                    // trailing pipe survives Trim.
                    returnString += $"{_commandList[i].Trim()}|{ArtistList[i]}|";
                }
            }

            return returnString.Trim();
        }
    }

    private void ExtractData()
    {
        ArtistList.Clear();
        _commandList.Clear();
        // IsExcluded needs an exact, case-sensitive match of the whole text; a match becomes one
        // artist with an empty command and skips all splitting.
        if (_extractArtistListHandler.IsExcluded(_workString))
        {
            ArtistList.Add(_workString);
            CommandList.Add(string.Empty);
            return;
        }

        var workList = ExtractWordList(_workString.Trim());
        var preparedString = BuildStringFromWordList(workList);
        // The text after the last command becomes the final artist. If the input ends with a
        // command, nothing is added here, and that command has no artist to pair with, so the
        // second pass drops it.
        if (!string.IsNullOrEmpty(preparedString))
            ArtistList.Add(preparedString.Trim());

        // Shifts the commands one slot so each one lines up with the artist that follows it.
        // Example: "Alpha feat Beta, Gamma" gives artists [Alpha, "Beta, Gamma"] and commands [T],
        // which become ["", T].
        CommandList.Insert(0, string.Empty);

        // If you were to add additional commands, this is where you'd add them.
        // Replace all single character commands with their translations
        var returnList = new List<string>();
        var returnCommands = new List<string>();

        // Each separator maps to its configured replacement when CommandExists finds it under an
        // exact, case-sensitive match; otherwise the character itself is used.
        var singleCommandLookup = new Dictionary<char, string>
        {
            { ',', _extractArtistListHandler.CommandExists(",") ? _extractArtistListHandler.ReplacementForCommand(",") : "," },
            { '/', _extractArtistListHandler.CommandExists("/") ? _extractArtistListHandler.ReplacementForCommand("/") : "/" },
            { ';', _extractArtistListHandler.CommandExists(";") ? _extractArtistListHandler.ReplacementForCommand(";") : ";" },
            { ':', _extractArtistListHandler.CommandExists(":") ? _extractArtistListHandler.ReplacementForCommand(":") : ":" }
        };

        var i = 0;
        foreach (var artistX in ArtistList)
        {
            var currentString = artistX;
            if (!_extractArtistListHandler.IsExcluded(currentString))
            {
                var checkString = currentString;
                var foundSeparator = false;
                // Only the first separator found, in the dictionary's enumeration order, splits a
                // segment. Any other separator characters stay inside the pieces.
                foreach (var separator in singleCommandLookup.Keys)
                {
                    if (checkString.IndexOf(separator) != -1)
                    {
                        var splitList = checkString.Split(separator).Select(s => s.Trim())
                            .ToList();
                        var newCommand = singleCommandLookup[separator];
                        for (var j = 0; j < splitList.Count; j++)
                        {
                            currentString = splitList[j];
                            // The first piece of the whole output always gets an empty command.
                            // The first piece of each later segment keeps that segment's command,
                            // and the remaining pieces get the separator's replacement. Example:
                            // "Beta, Gamma" after Alpha yields commands T and ",".
                            if (returnCommands.Count == 0)
                                returnCommands.Add(string.Empty);
                            else if (j == 0)
                                returnCommands.Add(_commandList[i]);
                            else
                                returnCommands.Add(newCommand);

                            returnList.Add(currentString);
                        }

                        foundSeparator = true;
                        break;
                    }
                }

                // A segment with no separator passes through with its command and is trimmed.
                if (!foundSeparator)
                {
                    returnCommands.Add(_commandList[i]);
                    returnList.Add(checkString.Trim());
                }
            }
            else
            {
                returnCommands.Add(_commandList[i]);
                returnList.Add(artistX.Trim());
            }

            i++;
        }

        // New lists replace the old ones, so entries appended to the old lists during the loop are
        // never mixed in.
        ArtistList = new List<string>(returnList);
        _commandList = new List<string>(returnCommands);
    }

    private void ExtractDataOld()
    {
        ArtistList.Clear();
        _commandList.Clear();
        if (_extractArtistListHandler.IsExcluded(_workString))
        {
            ArtistList.Add(_workString);
            CommandList.Add(string.Empty);
            return;
        }

        var workList = ExtractWordList(_workString.Trim());
        var preparedString = BuildStringFromWordList(workList);
        if (!string.IsNullOrEmpty(preparedString))
            ArtistList.Add(preparedString.Trim());

        CommandList.Insert(0, string.Empty);

        // If you were to add additional commands, this is where you'd add them.
        // Replace all single character commands with their translations
        var returnList = new List<string>();
        var returnCommands = new List<string>();
        var i = 0;
        foreach (var artistX in ArtistList)
        {
            var currentString = artistX;
            if (!_extractArtistListHandler.IsExcluded(currentString))
            {
                var checkString = currentString;
                var commaPos = checkString.IndexOf(',');
                var slashPos = checkString.IndexOf('/');
                var semicolonPos = checkString.IndexOf(';');
                if (commaPos != -1)
                {
                    var splitList = checkString.Split(',').ToList();
                    for (var j = 0; j < splitList.Count; j++)
                    {
                        currentString = splitList[j].Trim();
                        if (returnCommands.Count == 0)
                            returnCommands.Add(string.Empty);
                        else if (j == 0)
                            returnCommands.Add(_commandList[i]);
                        else
                            returnCommands.Add(",");
                        returnList.Add(currentString.Trim());
                    }
                }
                else if (slashPos != -1)
                {
                    var splitList = checkString.Split('/').ToList();
                    var commandBetween = "/";
                    if (_extractArtistListHandler.CommandExists("/"))
                        commandBetween = _extractArtistListHandler.ReplacementForCommand("/");
                    for (var j = 0; j < splitList.Count; j++)
                    {
                        currentString = splitList[j].Trim();
                        if (returnCommands.Count == 0)
                            returnCommands.Add(string.Empty);
                        else if (j == 0)
                            returnCommands.Add(_commandList[i]);
                        else
                            returnCommands.Add(commandBetween);
                        returnList.Add(currentString.Trim());
                    }
                }
                else if (semicolonPos != -1)
                {
                    var splitList = checkString.Split(';').ToList();
                    for (var j = 0; j < splitList.Count; j++)
                    {
                        currentString = splitList[j].Trim();
                        if (returnCommands.Count == 0)
                            returnCommands.Add(string.Empty);
                        else if (j == 0)
                            returnCommands.Add(_commandList[i]);
                        else
                            returnCommands.Add(",");
                        returnList.Add(currentString.Trim());
                    }
                }
                else
                {
                    returnCommands.Add(_commandList[i]);
                    returnList.Add(ArtistList[i].Trim());
                }
            }
            else
            {
                returnCommands.Add(_commandList[i]);
                returnList.Add(ArtistList[i].Trim());
            }

            i++;
        }

        ArtistList = new List<string>(returnList);
        _commandList = new List<string>(returnCommands);
    }

    /// <summary>
    /// Creates a list of words from input.
    /// handles words enclosed in quotes as a single entry
    /// also handles bits or words at the beginning or end of the string that need to be excluded
    /// example: This String should return the following (as in ["This"],["String"],["should"],["return"],["the"],["following"]) 
    /// </summary>
    /// <param name="workString"></param>
    /// <returns></returns>
    private List<string> ExtractWordList(string workString)
    {
        // Example: "AC/DC feat Alpha", with "AC/DC" excluded, yields ["AC/DC", "feat", "Alpha"].
        // Other text splits at each space.
        var result = new List<string>();
        var input = workString.Trim();
        while (input.IndexOf(' ') != -1)
        {
            // The exclusion check runs only against the start of the remaining text each round, so
            // an exclusion containing spaces is kept as one word. The word added is the list's own
            // spelling, not the input's casing.
            if (_extractArtistListHandler.IsPartiallyExcluded(input, out var exclusionMatch))
            {
                result.Add(exclusionMatch);
                input = input.Substring(exclusionMatch.Length).Trim();
            }

            // Consuming an exclusion can leave no space, so the rest is added after the loop as
            // the last word.
            if (input.IndexOf(' ') == -1)
                break;
            var potentialCommand = input.Substring(0, input.IndexOf(' '));
            result.Add(potentialCommand);
            input = input.Substring(input.IndexOf(' ') + 1).Trim();
        }

        // The remainder is always added, so the list is never empty; empty input yields a single
        // empty word.
        result.Add(input.Trim());
        return result;
    }

    /// <summary>
    /// Adds an artist and its command for every command word found, and returns the text after the last command
    /// </summary>
    /// <param name="wordList"></param>
    /// <returns></returns>
    private string BuildStringFromWordList(List<string> wordList)
    {
        var result = string.Empty;

        var i = 0;
        foreach (var word in wordList)
        {
            // At each command word, the text gathered so far becomes an artist and the translated
            // command is stored. Example: [Alpha, feat, Beta, Gamma] adds artist "Alpha" with
            // command T and returns " Beta Gamma".
            if (_extractArtistListHandler.IsCommand(word))
            {
                ArtistList.Add(result.Trim());
                _commandList.Add(_extractArtistListHandler.GetTranslatedCommand(word));

                result = string.Empty;
            }
            else if (string.IsNullOrEmpty(word))
            {
                // An empty word adds a space only in first position. For empty input this makes
                // the result non-empty, so ExtractData still adds one empty artist.
                if (i == 0)
                    result += $" {word}";
            }
            else
                result += $" {word}";

            i++;
        }

        return result;
    }
}
