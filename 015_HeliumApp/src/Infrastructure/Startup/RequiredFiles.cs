/*
 * Checks, before the rest of startup, that two required assemblies exist in the base folder. Each
 * missing path is logged and sent to telemetry; the user is then told to reinstall, and a
 * StartupException ends startup. Next it tries to load the downloading assembly to detect a policy
 * block. When the second argument is VERIFYFONTS, it also checks the system fonts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Exceptions;

namespace Helium.App.Infrastructure.Startup
{
	public class RequiredFiles : IRequiredFiles
	{
		private readonly IImTelemetryClient _telemetryClient;
		private readonly IImLog _logger;

		public RequiredFiles(IImTelemetryClient telemetryClient, IImLog logger)
		{
			_telemetryClient = telemetryClient;
			_logger = logger;
		}
		public void Verify(string[] arguments)
		{
			_logger.Debug("Verifying required files.");
			// The UI suite and the audio engine are their stand-ins (stubs/): one Telerik.Windows.Controls.dll for the
			// suite's assemblies, and a Bass.Net.dll that loads no native bass libraries.
			var filepaths = new List<string>
							{
								"Telerik.Windows.Controls.dll",
								"Bass.net.dll"
			};

			var basePath = AppDomain.CurrentDomain.BaseDirectory;
			var problemFound = new List<string>();

			// All missing files are collected before failing, so one dialog lists them all, one
			// per line.
			foreach (var filepath in filepaths)
			{
				var path = Path.Combine(basePath, filepath);
				if (File.Exists(path))
				{
					continue;
				}
				
				var props = new Dictionary<string, string>
							{
								{ "General_MissingFile", path }
							};
				_logger.Error($"File: {path} was missing.");
				_telemetryClient.TrackEvent("General_MissingFile", props);
				problemFound.Add(path);
			}

			if (problemFound.Count > 0)
			{
				var missing = string.Join(Environment.NewLine, problemFound);
				MessageBox.Show($"The following files are missing. Please reinstall the application.{Environment.NewLine}{missing}");
				// Thrown after the dialog, so the caller only logs and shuts down.
				throw new StartupException(StartupExceptionReason.MissingFiles, $"Missing files: {string.Join(", ", problemFound)}");
			}

			var downloadingAssemblyPath = Path.Combine(basePath, "Helium.Downloading.dll");
			// A load failure here is not fatal; startup continues after logging.
			VerifyNotBlockedByPolicy(downloadingAssemblyPath);

			// Needs at least two arguments; for example, {"x", "VERIFYFONTS"} runs the font check,
			// while a single argument never does.
			if (arguments != null && arguments.Length >= 2 && arguments[1] == "VERIFYFONTS")
			{
				VerifyFonts();
			}
		}

		private void VerifyNotBlockedByPolicy(string path)
		{
			try
			{
				_ = System.Reflection.Assembly.LoadFrom(path);
			}
			catch (FileLoadException ex)
			{
				_logger.Warning($"File: {path} could not be loaded: {ex.Message}");
				// Only this one HResult shows a dialog. Other FileLoadExceptions are only logged,
				// and other exception types are not caught here.
				if (ex.HResult == -2147020345)
				{
					MessageBox.Show($"Windows blocked {path} (Smart App Control or an application control policy). Please unblock the file or reinstall the application.");
				}
			}
		}

		/// <summary>
		/// Builds a normal-style typeface for each installed font family. It stops at the first
		/// family that has no glyph typeface or throws, returning false with a message naming it.
		/// (true, empty) means every family passed. Each family name is logged at error level as it
		/// is checked.
		/// </summary>
		private (bool, string) VerifyFonts()
		{
			try
			{
				foreach (var fontFamily in Fonts.SystemFontFamilies)
				{
					var typeface = new Typeface(fontFamily,
						FontStyles.Normal,
						FontWeights.Normal,
						FontStretches.Normal);
					_logger.Error(typeface.FontFamily.ToString());
					try
					{
						if (typeface.TryGetGlyphTypeface(out _))
						{
							foreach (var pair in typeface.FaceNames)
							{
								_logger.Debug($"{typeface.FontFamily} - {pair.Key} - {pair.Value}");
							}
						}
						else
						{
							_logger.Error($"*******  PROBLEM WITH  {typeface.FontFamily} ");
							return (false, $"Problem with {typeface.FontFamily}");
						}
					}
					catch (Exception exception)
					{
						_logger.Error($"ERROR1: {exception.Message} st: {exception.StackTrace}");
						return (false, $"FontError1: {typeface.FontFamily}\n{exception.Message}");
					}
				}
			}
			catch (Exception exception)
			{
				_logger.Error($"ERROR2: {exception.Message} st: {exception.StackTrace}");
				return (false, $"FontError2: {exception.Message}");
			}

			return (true, string.Empty);
		}
	}
}
