/*
 * Top-level groups that the options tabs fall under.
 */
namespace Helium.App.Classes;

public enum OptionsGroups
{
    General,
    Contents,
    Visual,
    Tools,
    Online
}
