using System.Collections.Generic;
using System.IO;
using Helium.Abstractions.Helpers;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.App.Models.Helpers;
using Newtonsoft.Json;

namespace Helium.App.Models;

/// <summary>
/// The artist-splitting rules (029 ExtractArtistListHandler), as the older copy of HeliumGlobal kept them: the
/// joining words in extractartistscommands.json and the names kept whole in extractartistsexclude.json. On first use
/// each file is written with the defaults, then read back, so edits to the file count from the next load.
/// </summary>
public partial class HeliumGlobal : IExtractArtistSettings
{
    public List<ExtractArtistCommand> LoadExtractArtistsCommandList() =>
        LoadOrCreateList(TalrofenHelpers.ExtractArtistsCommandsFile, DefaultData.ExtractArtistCommands);

    public List<string> LoadExtractArtistsExcludeList() =>
        LoadOrCreateList(TalrofenHelpers.ExtractArtistsExcludeFile, DefaultData.ExtractArtistExcludes);

    private static List<T> LoadOrCreateList<T>(string file, List<T> defaults)
    {
        if (!File.Exists(file))
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(defaults, Formatting.Indented));
        }

        return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(file));
    }
}
