/*
 * Identifies option pages, each with a display label. Declaration order differs from the numeric
 * values. The values cover each number from 0 to 27 once, with None at 303.
 */
using System.ComponentModel;

namespace Helium.App.Classes;

public enum OptionTypes
{
	[Description("General")] General = 0,
	[Description("Views")] Views = 14,
	[Description("Visual")] Visual = 12,
	[Description("Capitalizer")] Capitalizer = 2,
	[Description("Custom Capitalization")] CustomCapitalization = 3,
	[Description("Word Replacer")] WordReplacer = 4,
	[Description("Variables")] Variables = 21,
	[Description("Contents")] Contents = 16,
	[Description("Pictures")] Pictures = 5,
	/// <summary>
	/// The label reads "Releases" although the member is MusicExplorer, so anything that shows the
	/// description displays "Releases".
	/// </summary>
	[Description("Releases")] MusicExplorer = 8,
	[Description("Multiple Artists")] MultipleArtists = 9,
	[Description("Player")] Player = 11,
	[Description("Shortcuts")] Shortcuts = 15,
	[Description("Toolbar")] Toolbar = 17,
	[Description("Plugins and Downloading")] PluginsAndDownloading = 13,
	[Description("Helium Remote")] HeliumRemote = 10,
	[Description("External Applications")] ExternalApplications = 18,
	[Description("Releases Ordering")] ReleasesOrdering = 6,
	[Description("Custom Fields and Release Types")] CustomFieldsReleaseTypes = 7,
	[Description("Last.fm")] LastFm = 1,
	[Description("Database")] Database = 19,
	[Description("Tags")] Tags = 20,
	/// <summary>
	/// Labelled "Tools", which is the same text as the Tools label in OptionsGroups.
	/// </summary>
	[Description("Tools")] ToolsGeneral = 22,
	[Description("Countries")] Countries = 23,
	[Description("Filename to tag")] FilenameToTag = 24,
	[Description("Temperature Model")] TemperatureModel = 25,
	[Description("Cast To")] CastTo = 26,
	[Description("MCP Server")] McpServer = 27,
	/// <summary>
	/// 303 sits well outside the contiguous 0–27 run used by the real pages.
	/// </summary>
	[Description("None")] None = 303
}
