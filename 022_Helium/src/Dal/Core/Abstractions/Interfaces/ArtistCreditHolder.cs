/*
 * Carries one artist credit as init-only properties, so values can be set only during object
 * initialization and stay fixed afterwards.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System.Data.Common;

namespace Helium.Dal.Core.Abstractions.Interfaces
{
    #region Helpers

    public class ArtistCreditHolder
    {
        public int DetailId { get; init; }
        public int ArtistId { get; init; }
        /// <summary>
        /// Nullable, unlike ArtistId, so readers must handle a missing name.
        /// </summary>
        public string? Artist { get; init; }
        public HeliumCreditType CreditType { get; init; }
        public string? CreditRole { get; init; }
        public int OrderNumber { get; init; }
    }

    #endregion

}
