/*
 * One options entry: name, type, group, sort position and help link.
 */
namespace Helium.App.Models.Types;

public record OptionsItem(string Name, OptionTypes Type, OptionsGroups Group, int SortOrder, string HelpUrl);
