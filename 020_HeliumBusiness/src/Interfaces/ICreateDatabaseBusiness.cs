/*
 * Declares creating a new default database from connection properties, returning its
 * IConnectionData; the caller passes the log and IFromGenerator to use.
 */
using Helium.App.Models;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business.Interfaces
{
    public interface ICreateDatabaseBusiness
    {
        IConnectionData CreateNewDefaultDatabase(IConnectionProps connectionProps, IImLog log, IFromGenerator fromGenerator, bool forceNewName = false);
    }
}
