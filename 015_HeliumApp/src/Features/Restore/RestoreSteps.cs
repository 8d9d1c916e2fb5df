/*
 * Two steps; SelectRestoreFile is 0 and the default, SettingsStep is 1.
 */
namespace Helium.App.Features.Restore;

public enum RestoreSteps
{
    SelectRestoreFile,
    
    SettingsStep
}
