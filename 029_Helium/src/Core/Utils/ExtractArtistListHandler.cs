/*
 * Holds the exclusion list and the command list loaded from the extraction settings, and answers
 * the lookups the artist extraction makes. The constructor calls Populate, which can be called
 * again to reload both lists. Matching differs by method: IsCommand, GetTranslatedCommand and
 * IsPartiallyExcluded ignore case, while IsExcluded, CommandExists and ReplacementForCommand
 * compare exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Models;

namespace Helium.Core.Utils;

public class ExtractArtistListHandler : IExtractArtistListHandler
{
    private List<string> _excludeList;
    private List<ExtractArtistCommand> _commandList;
    private IExtractArtistSettings _settings;

    public ExtractArtistListHandler(IExtractArtistSettings extractArtistSettings)
    {
        _settings = extractArtistSettings;
        Populate();
    }

    public void Populate()
    {
        _excludeList = _settings.LoadExtractArtistsExcludeList();
        // Adds the name to the in-memory exclusion list whenever settings lack it, so its slash is
        // not treated as a separator.
        if (!_excludeList.Contains("AC/DC"))
            _excludeList.Add("AC/DC");
        _commandList = _settings.LoadExtractArtistsCommandList();
    }

    public List<ExtractArtistCommand> CommandList => _commandList;

    public List<string> ExcludeList => _excludeList;

    public bool IsCommand(string data)
    {
        foreach (var command in _commandList)
        {
            if (command.Original.Equals( data, StringComparison.InvariantCultureIgnoreCase ))
                return true;
        }

        return false;
    }

    public string GetTranslatedCommand(string data)
    {
        foreach (var command in _commandList)
        {
            if (command.Original.Equals( data, StringComparison.InvariantCultureIgnoreCase ))
                return command.Replacement;
        }

        // No matching command gives an empty replacement.
        return string.Empty;
    }

    public bool IsPartiallyExcluded(string data, out string match)
    {
        match = string.Empty;
        foreach (var exclusion in _excludeList)
        {
            // The match must begin at position 0, and the first entry in list order wins. If "AC"
            // were listed before "AC/DC", "AC/DC live" would match "AC".
            if (data.IndexOf(exclusion, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                match = exclusion;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Providing this uses the ArtistName OR the full path as the input, detects if it is in the exclusion list.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool IsExcluded(string data)
    {
        // List.IndexOf uses default string equality, so only a whole, case-sensitive match counts;
        // "ac/dc" is not excluded.
        var matchPos = _excludeList.IndexOf(data);
        return matchPos != -1;
    }

    public bool CommandExists(string command)
    {
        return _commandList.FirstOrDefault(x => x.Original.Equals(command)) != null;
    }

    public string ReplacementForCommand(string command)
    {
        var result = _commandList.FirstOrDefault(x => x.Original.Equals(command));
        if( result == null )
            return string.Empty;
        return result.Replacement;
    }
}
