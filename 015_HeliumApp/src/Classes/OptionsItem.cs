/*
 * Describes one option: its name, type, group, sort position and help link.
 */
using System;

namespace Helium.App.Classes;

public record OptionsItem(string Name, OptionTypes Type, OptionsGroups Group, int SortOrder, string HelpUrl);
