/*
 * Hands database import work straight to the injected import repository without adding logic of
 * its own. All three methods pass their arguments through unchanged, including the cancellation
 * and progress objects given to BindInterfaces. The order in which to call them, and all import
 * behaviour, therefore come from the repository.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business
{
  public class ImportDatabaseBusiness : IImportDatabaseBusiness
  {
    private readonly IImportDatabaseRepository _importDatabaseRepository;

    public ImportDatabaseBusiness(IImportDatabaseRepository importDatabaseRepository)
    {
      _importDatabaseRepository = importDatabaseRepository;
    }

    public void ImportDatabase(IConnectionData cd, bool isNewDatabaseType)
    {
      _importDatabaseRepository.ImportDatabase(cd, isNewDatabaseType);
    }

    public void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater)
    {
      _importDatabaseRepository.BindInterfaces(cancellation, progressUpdater);
    }

    public void ImportReviews(IConnectionData cd)
    {
      _importDatabaseRepository.ImportReviews(cd);
    }
  }
}
