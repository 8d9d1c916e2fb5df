using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Helium.App.Classes;
using Helium.App.Models.Helpers;
using Helium.Dal.Core.Types;

namespace Helium.App.Helpers;

/// <summary>
/// The fields the search box searches (its menu's field group), kept in the application folder between runs; the
/// track title, artist, album and album artist until the user chooses others.
/// </summary>
public class SimpleSearchService : ISimpleSearchService
{
    private static string SettingsFile => Path.Combine(TalrofenHelpers.AppRootFolder, "simplesearch.json");

    private List<SimpleSearchField> _activeFields;

    public List<SimpleSearchField> ActiveFields => _activeFields ??= Load();

    public void Save(List<SimpleSearchField> activeFields)
    {
        _activeFields = activeFields;
        File.WriteAllText(SettingsFile, JsonSerializer.Serialize(activeFields));
    }

    private static List<SimpleSearchField> Load()
    {
        if (File.Exists(SettingsFile))
        {
            var fields = JsonSerializer.Deserialize<List<SimpleSearchField>>(File.ReadAllText(SettingsFile));
            if (fields is { Count: > 0 })
                return fields;
        }

        return new List<SimpleSearchField> { SimpleSearchField.Title, SimpleSearchField.Artist, SimpleSearchField.Album, SimpleSearchField.AlbumArtist };
    }
}
