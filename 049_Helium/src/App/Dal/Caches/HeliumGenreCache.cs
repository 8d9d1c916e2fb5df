/*
 * Generic id-keyed cache of HeliumGenre items with no members of its own.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Caches;

public class HeliumGenreCache : HeliumGenericCache<HeliumGenre>, IHeliumGenreCache
{
    
}
