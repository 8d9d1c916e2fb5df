/*
 * Positional record for one options entry: name, type, group, sort order and HelpUrl.
 */
namespace Helium.App.Classes;

public record OptionsItem(string Name, OptionTypes Type, OptionsGroups Group, int SortOrder, string HelpUrl);
