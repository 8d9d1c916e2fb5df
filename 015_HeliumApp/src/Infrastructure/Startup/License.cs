/*
 * Decides whether the premium version is active by asking a new license manager about the active
 * program version. When licensed, it copies that license's certificate into the injected manager,
 * where error reports later read it. Any error turns premium off and shows the message to the
 * user.
 */
using System;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using ImLicenseManager;

namespace Helium.App.Infrastructure.Startup
{
	public class License : ILicense
	{
		private readonly IImLicenseManager _licenseManager;
		private readonly IImLog _logger;

		public License(IImLicenseManager licenseManager, IImLog logger)
		{
			_licenseManager = licenseManager;
			_logger = logger;
		}
		public void Init()
		{
			_logger.Debug("Initializing License.");
			try
			{
				GeneralAppHelpers.IsPremiumVersion = new ImLicenseManager.ImLicenseManager(GeneralAppHelpers.ActiveProgramVersion).IsLicensed;
				if (GeneralAppHelpers.IsPremiumVersion)
				{
					// A second manager instance for the same program version supplies the
					// certificate.
					_licenseManager.Certificate = new ImLicenseManager.ImLicenseManager(GeneralAppHelpers.ActiveProgramVersion).Certificate; 
				}
			}
			catch (Exception exception)
			{
				GeneralAppHelpers.IsPremiumVersion = false;
				MessageBox.Show($"Error reading license: {exception.Message}");
			}
		}
	}
}
