/*
 * Gathers data-source, host and path settings and a string-to-string redirect map into one
 * configuration object.
 */
using System.Collections.Generic;

namespace Helium.App.Classes.WSConfig;

public class ConfigurationParams
{
   public DataSource DataSource { get; set; }
   public Host Host { get; set; }
   public ApplicationPaths ApplicationPaths { get; set; }
   public Dictionary<string, string> PathRedirects { get; set; }
}
