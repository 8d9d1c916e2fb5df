/*
 * Host port and SSL flag, replaced whole by StreamerConfiguration.SetHost.
 */
using Streamer.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Configuration.Params
{
    public class Host : IHost
    {
        public int Port { get; set; }
        public bool UseSsl { get; set; }

        public Host() { }
    }
}
