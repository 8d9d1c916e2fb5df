/*
 * Settings for word replacement and capitalization: replacement pairs, word delimiters and a
 * custom capitalization list, with reload and save.
 */
using System.Collections.Generic;

using Helium.Abstractions.Models;

namespace Helium.Abstractions.Interfaces.WordReplacerCapitalizer
{
    public interface IWordReplacerCapitalizerSettings
    {
        List<WordReplacement> WordReplacements { get; set; }

        char[] Delimiters { get; set; }

        List<string> CustomCapitalizationList { get; set; }
        void ReloadData();
        void SaveData();
    }
}
