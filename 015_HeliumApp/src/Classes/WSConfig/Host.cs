/*
 * Holds the host port plus SSL, debug and logging flags, all defaulting to zero or false.
 */
namespace Helium.App.Classes.WSConfig;

public class Host
{
   public int Port { get; set; }
   public bool UseSsl { get; set; }
   public bool DebugMode { get; set; }
   public bool ExtendedLogging { get; set; }
}
