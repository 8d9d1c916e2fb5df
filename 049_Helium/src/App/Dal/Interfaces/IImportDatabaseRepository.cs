/*
 * Declares database and review import from an IConnectionData, with the cancellation and progress
 * objects supplied separately through BindInterfaces.
 */
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Dal.Interfaces;

public interface IImportDatabaseRepository
{
    void ImportDatabase(IConnectionData cd, bool isHelium13OrNewer);
    void ImportReviews(IConnectionData cd);
    void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater);
}
