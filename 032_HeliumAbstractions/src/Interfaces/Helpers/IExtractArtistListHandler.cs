/*
 * Declares the rules behind artist extraction. Populate fills the command and exclude lists. The
 * query methods test input against them, either as commands with replacements or as full or
 * partial exclusions.
 */
using System.Collections.Generic;
using Helium.Abstractions.Models;

namespace Helium.Abstractions.Interfaces.Helpers; 

public interface IExtractArtistListHandler {
    List<ExtractArtistCommand> CommandList { get; }
    List<string> ExcludeList { get; }
    bool IsCommand(string data);
    string GetTranslatedCommand(string data);
    /// <summary>
    /// The out parameter gives the matched part when a partial exclusion is found.
    /// </summary>
    bool IsPartiallyExcluded(string data, out string match);
    bool IsExcluded(string data);
    void Populate();
    bool CommandExists(string command);
    string ReplacementForCommand(string command);
}
