/*
 * Exposes the filename-to-tag settings path kept in TalrofenHelpers through the provider
 * interface.
 */
using Helium.App.Models.Helpers;
namespace Helium.App.Classes
{
    public class ApplicationFilesProvider : Helium.Abstractions.Interfaces.IApplicationFilesProvider
    {
        public string FilenameToTagSettingsFile => TalrofenHelpers.FilenameToTagSettingsFile;
    }
}
