using System.Collections.Generic;

namespace Helium.App.Models;

public partial class HeliumGlobal
{
    // The Splitter's capitalizer settings (056's copy of HeliumGlobal holds them): the characters that separate
    // words, and the words written as listed.
    public string CapitalizerDelimiters { get; set; } = "-/";

    public List<string> CapitalizerCustomWordList { get; set; } = new();
}
