/*
 * Gives read-only access to the FilenameToTagSettingsFile setting.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IApplicationFilesProvider
    {
        #region Properties

        string FilenameToTagSettingsFile { get; }


        #endregion
    }
}
