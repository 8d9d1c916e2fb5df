/*
 * Declares one asynchronous check that returns a SyncJournalChanges result.
 */
using System.Threading.Tasks;
using Helium.App.Models.Types;

namespace Helium.Business.Interfaces
{
    public interface ISyncJournalBusiness
    {
        Task<SyncJournalChanges> CheckForChangesAsync();
    }
}
