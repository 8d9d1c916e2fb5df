/*
 * Declares importing a database given its IConnectionData and an isNewDatabaseType flag, plus
 * BindInterfaces, which hands over cancellation and progress-update objects.
 */
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business.Interfaces
{
    public interface IImportDatabaseBusiness
    {
        void ImportDatabase(IConnectionData cd, bool isNewDatabaseType);
        void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater);
    }
}
