using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v5.Base
{
    /// <summary>
    /// Base of the v5 controllers (each names its own route; HandshakeController and InitialKeysController
    /// only on the action): answers refusals the same way as the v2 base.
    /// </summary>
    public class ApiV5ControllerBase : ApiV2ControllerBase
    {
        public ApiV5ControllerBase(IImLog log) : base(log)
        {
        }
    }
}
