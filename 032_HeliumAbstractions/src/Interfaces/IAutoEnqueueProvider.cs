using System.Threading.Tasks;
using System.Collections.Generic;

using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    // Provides randomized track ids using search strings or pre-written sql
    public interface IAutoEnqueueProvider
    {
        /// <summary>
        /// Selects which auto enqueue mode this provider answers for, so one provider exists per
        /// mode value.
        /// </summary>
        AutoEnqueueModes Key { get; }
        
        // Fill an enqueue buffer with random track ids
        Task<IEnumerable<int>> AquireTracks
        (
            IAutoEnqueueSettings settings,
            int currentId,
            int userId,
            AdvancedSearchFieldHolder filter,
            HashSet<int> filteredTracks = null
        );   
    }
}
