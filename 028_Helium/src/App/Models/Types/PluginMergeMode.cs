/*
 * How plugin results combine with existing data: keep, overwrite, or merge.
 */
namespace Helium.App.Models.Types
{
    public enum PluginMergeMode
    {
        KeepExisting = 0,
        Overwrite = 1,
        Merge = 2
    }
}
