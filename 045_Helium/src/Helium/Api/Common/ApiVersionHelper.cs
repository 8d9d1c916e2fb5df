/*
 * Reads the file version of the running program and returns it either as a four-part string or as
 * a VersionResponse with major, minor, build and a product name. The version is taken from the
 * entry assembly, or from the executing assembly when there is no entry assembly.
 */
using System.Diagnostics;
using System.Reflection;
using Helium.Api.Common.Controllers.v4;
using Helium.Api.Models.Interfaces;

namespace Helium.Api.Common
{
	public class ApiVersionHelper : IStreamerVersionHelper
	{
		public string VersionString
		{
			get
			{
				var fileVersionInfo = Version;
				return $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
			}
		}

		public FileVersionInfo Version
		{
			get
			{
				Assembly? assembly = null;

				try
				{
					assembly = Assembly.GetEntryAssembly();
				}
				finally
				{
					// GetEntryAssembly can return null, so the fallback ensures Location is read
					// from a real assembly.
					assembly ??= Assembly.GetExecutingAssembly();
				}

				return FileVersionInfo.GetVersionInfo(assembly.Location);
			}
		}

		public VersionResponse GetVersion()
		{
			var fileVersionInfo = Version;

			var version = new VersionResponse
			{
				Major = fileVersionInfo.FileMajorPart,
				Minor = fileVersionInfo.FileMinorPart,
				Build = fileVersionInfo.FileBuildPart,
				ValueString = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}"
			};

			// Every product other than Remote, including Helium, reports "Streamer".
			version.Product = Utils.ApiGlobals.ApiProduct == Utils.ApiProduct.Remote
				? "Remote"
				: "Streamer";

			var licenseManager = new ImLicenseManager.ImLicenseManager(11);
			if (licenseManager.IsLicensed)
			{
				licenseManager.Certificate = new ImLicenseManager.ImLicenseManager(11).Certificate;
			}

			return version;
		}
	}
}
