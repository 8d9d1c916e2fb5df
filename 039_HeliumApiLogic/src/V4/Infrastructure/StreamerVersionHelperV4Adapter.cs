using System.Diagnostics;
using Helium.Api.Common.Controllers.v4;
using Helium.Api.Models.V4.Interfaces;

namespace Helium.Api.Logic.V4.Infrastructure
{
    /// <summary>
    /// The V4 version-helper interface over the current one; every call is forwarded unchanged.
    /// </summary>
    public class StreamerVersionHelperV4Adapter : IStreamerVersionHelper
    {
        private readonly Models.Interfaces.IStreamerVersionHelper _inner;

        public StreamerVersionHelperV4Adapter(Models.Interfaces.IStreamerVersionHelper inner)
        {
            _inner = inner;
        }

        public string VersionString => _inner.VersionString;

        public FileVersionInfo Version => _inner.Version;

        public VersionResponse GetVersion()
        {
            return _inner.GetVersion();
        }
    }
}
