using System;
using System.IO;

namespace Helium.SharedResources.Streamer
{
    public class FileSystemHelper
    {
		/* ***********************************************
		 * GetAppDataFolder
		 * - Uses the ProgramData environment variable as the
		 * - root, then appends the vendor folder and the
		 * - product name to get a product folder.
		 * *********************************************** */

		public static string GetAppDataFolder()
		{
			// ProgramData is read on every call, never cached. If the variable is unset,
			// Path.Combine gets null and throws ArgumentNullException.
			var appDataRootPath = Path.Combine(
				Environment.GetEnvironmentVariable("ProgramData"),
				"Northwind Labs"
			);

			// The folder name follows Application.Name, so renaming the product moves the data
			// folder.
			return Path.Combine(appDataRootPath, KeyMaster.Application.Name);
		}

    }
}
