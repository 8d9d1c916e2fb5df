/*
 * Lists the options window tabs, each with a hand-set number.
 */
namespace Helium.App.Classes;

/*
* Contains the various options types.
*/
public enum OptionTypes
{
    /// <summary>
    /// Values don't follow declaration order: every number from 0 to 26 is used exactly once and
    /// None sits apart at 303, so code must rely on the number and never on the position.
    /// </summary>
    General = 0,
    Views = 14,
    Visual = 12, // -> Appearance
    Capitalizer = 2,
    CustomCapitalization = 3,
    WordReplacer = 4,
    Variables = 21,
    Contents = 16,
    Pictures = 5,
    MusicExplorer = 8,
    MultipleArtists = 9,
    Player = 11,
    Shortcuts = 15,
    Toolbar = 17, // -> Applet
    PluginsAndDownloading = 13,
    HeliumRemote = 10,
    ExternalApplications = 18,
    ReleasesOrdering = 6,
    CustomFieldsReleaseTypes = 7,
    LastFm = 1,
    Database = 19,
    Tags = 20,
    ToolsGeneral = 22,
    Countries = 23,
    FilenameToTag = 24,
    TemperatureModel = 25,
    CastTo = 26,

    None = 303 // No particular tab, when opening options window
}
