/*
 * Says whether a track can be accessed, together with an AccessErrorType value.
 */
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.ViewModels
{
    public class TrackAccessViewModel
    {
        public bool CanAccess { get; set; }

        public AccessErrorType AccessErrorType { get; set; }
    }
}
