/*
 * Wizard contract that toggles the Next control, records the restore file and database type, holds
 * a settable BackupHolder that may be null, and exposes two read-only paths.
 */
using Helium.App.Types;
using Helium.Abstractions.Types;

namespace Helium.App.Features.Restore;

public interface IRestoreWizard
{
    void EnableNext(bool isEnabled);
    
    void SetRestoreFile(string file);
    
    void SetDatabaseType(DatabaseTypes databaseTypes);
    
    BackupHolder? BackupHolder { get; set; }
    
    public string RootPath { get; }
    
    public string RestoreFileFolder { get; }
}
