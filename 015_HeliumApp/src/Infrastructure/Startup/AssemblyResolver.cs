/*
 * Extends assembly probing. After Init hooks the AppDomain's AssemblyResolve event, each failed
 * load is answered from assemblies already loaded, then from a DLL with the same simple name in
 * the plugins folder, then from the application base folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Infrastructure.Startup
{
	//https://stackoverflow.com/questions/1167522/how-to-get-assembly-probing-to-also-look-in-subdirectories
	public class AssemblyResolver : IAssemblyResolver
	{
		private readonly IImLog _logger;
		private readonly IPluginEngineSettings _pluginEngineSettings;

		public AssemblyResolver(IImLog logger, IPluginEngineSettings pluginEngineSettings)
		{
			_logger = logger;
            _pluginEngineSettings = pluginEngineSettings;
			
        }
		public void Init()
		{
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;

		}

		private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Requests for satellite resource assemblies are declined by returning null.
			if (args.Name.Contains(".resources"))
			{
				return null;
			}

			var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == args.Name);
			if (assembly != null)
			{
				return assembly;
			}

			var assemblyName = $"{args.Name.Split(',')[0]}.dll";

			var path = Path.Combine(_pluginEngineSettings.PluginsPath, assemblyName);
			if (!File.Exists(path))
			{
                // The base folder is used whenever the plugins folder has no such file, even if
                // the base folder lacks it too.
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName);
            }
			
			try
			{
				return Assembly.LoadFrom(path);
			}
			catch (Exception)
			{
				// Load failures return null. A warning is logged for all but one named assembly.
				if (!path.Contains("Microsoft.EntityFrameworkCore.DynamicLinq.dll", StringComparison.CurrentCultureIgnoreCase))
				{
					_logger.Warning($"Could not load dependent assembly: {path} ({args.Name})");
				}
				return null;
			}
		}
	}
}
