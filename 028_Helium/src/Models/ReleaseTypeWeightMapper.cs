/*
 * Pairs a release type with an integer weight.
 */
using ZalreLia.Abstractions.Types;

namespace Helium.Models
{
    public class ReleaseTypeWeightMapper
    {
        public ReleaseTypes ReleaseType { get; set; }
        public int Weight { get; set; }
    }
}
