/*
 * Says whether a track can be accessed and, if not, which access error applies.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.ViewModels
{
    public class TrackAccessViewModel
    {
        public bool CanAccess { get; set; }
        public AccessErrorType AccessErrorType { get; set; }
    }
}
