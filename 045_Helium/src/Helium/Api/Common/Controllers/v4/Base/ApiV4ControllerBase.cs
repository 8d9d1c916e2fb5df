using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Controllers.v4.Base
{
    /// <summary>
    /// Base of the v4 controllers: as the v5 base, plus the extended-logging switch of the
    /// configuration.
    /// </summary>
    public class ApiV4ControllerBase : v5.Base.ApiV5ControllerBase
    {
        private readonly IApiConfiguration _config;

        protected string Category { get; set; }

        public ApiV4ControllerBase(IApiConfiguration config, IImLog log) : base(log)
        {
            _config = config;
        }

        protected void AddToLog(string message)
        {
            if (_config.ExtendedLogging)
            {
                Log.Info($"[S5][{Category}]:{message}");
            }
        }
    }
}
