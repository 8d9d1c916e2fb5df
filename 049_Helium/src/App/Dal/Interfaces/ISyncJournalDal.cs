/*
 * Contract for reading sync journal entries recorded after a given journal ID.
 */
using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.App.Dal.Interfaces;

public interface ISyncJournalDal
{
    Task<List<SyncJournalEntry>> GetChangesSinceAsync(int lastSeenId);
}
