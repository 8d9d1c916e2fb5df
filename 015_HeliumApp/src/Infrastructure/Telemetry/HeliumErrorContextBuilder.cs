/*
 * Builds the context attached to an exception report. It combines a flat tag dictionary with the
 * application version, user identity and the tail of the current log file. The tags hold current
 * application state, license details, label, incident id and caller tags. State values go through
 * AddState, which prefixes keys with HeliumState. and skips nulls and empty strings; later writes
 * to a key overwrite earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.ErrorReporting;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Infrastructure.Telemetry
{
	public static class HeliumErrorContextBuilder
	{
		private const string ApplicationName = "Helium App";

		/// <summary>
		/// Tag key used to persist the user-visible incident id under <c>ExceptionReportResult.Tags</c>.
		/// </summary>
		public const string IncidentIdTagKey = "IncidentId";

		/// <summary>
		/// Every parameter is optional. With none given, only global state, version and log tail
		/// are filled, and the user fields stay null.
		/// </summary>
		public static ExceptionReportContext Build(
			IConnectionData connectionData = null,
			IImLicenseManager imLicenseManager = null,
			IReadOnlyDictionary<string, string> extraTags = null,
			string label = null,
			IReadOnlyDictionary<string, object> extraState = null,
			string incidentId = null)
		{
			var heliumTags = new Dictionary<string, string>();
			AddState(heliumTags, "CurrentOperationPhase", HeliumGlobal.Instance.CurrentOperationPhase);
			AddState(heliumTags, "CurrentStringArg", HeliumGlobal.Instance.CurrentStringArg);
			AddState(heliumTags, "ActiveAudioFile", HeliumGlobal.Instance.ActiveAudioFile);
			AddState(heliumTags, "CurrentFile", HeliumGlobal.Instance.CurrentFile);
			AddState(heliumTags, "MeNodeType", HeliumGlobal.Instance.MeNodeType);
			AddState(heliumTags, "DatabaseType", connectionData?.DatabaseType);
			AddState(heliumTags, "Database", connectionData?.Database);
			AddState(heliumTags, "ActiveSql", HeliumGlobal.Instance.ActiveSql);
			AddState(heliumTags, "ActiveUrl", HeliumGlobal.Instance.ActiveUrl);
			AddState(heliumTags, "ActiveView", GlobalViewStates.ActiveViewType);
			AddState(heliumTags, "ActiveColumn", GeneralAppHelpers.ActiveColumn);
			AddState(heliumTags, "ActiveAlbumFilter", HeliumGlobal.Instance.ActiveAlbumFilter);
			AddState(heliumTags, "AlbumVolumeFilter", HeliumGlobal.Instance.AlbumVolumeFilter);
			AddState(heliumTags, "ActiveNodeFilter", HeliumGlobal.Instance.ActiveNodeFilter);
			AddState(heliumTags, "ActiveMeFilter", HeliumGlobal.Instance.ActiveMeFilter);

			// Caller-supplied extra state, emitted with the same <c>HeliumState.</c> prefix.
			if (extraState != null)
			{
				foreach (var item in extraState)
				{
					// Extra state keys get the same prefix, so a key named Database would replace
					// the entry taken from connectionData.
					AddState(heliumTags, item.Key, item.Value);
				}
			}

			string userName = null;
			string email = null;
			// License tags and user identity are added only for a premium version whose license
			// manager has a certificate. The certificate's email becomes UserId.
			if (GeneralAppHelpers.IsPremiumVersion)
			{
				if (imLicenseManager?.Certificate != null)
				{
					var cert = imLicenseManager.Certificate;
					userName = cert.UserName;
					email = cert.Email;
					heliumTags["HeliumLicense.LicenseKey"] = cert.License?.ToString() ?? string.Empty;
					heliumTags["HeliumLicense.ProductId"] = cert.ProductId?.ToString() ?? string.Empty;
					heliumTags["HeliumLicense.Version"] = cert.Version?.ToString() ?? string.Empty;
				}
			}

			if (!string.IsNullOrEmpty(label))
			{
				heliumTags["label"] = label;
			}
			if (!string.IsNullOrEmpty(incidentId))
			{
				heliumTags[IncidentIdTagKey] = incidentId;
			}

			// Caller tags are written last and without a prefix, so they can replace any earlier
			// key, including label or IncidentId.
			if (extraTags != null)
			{
				foreach (var item in extraTags)
				{
					heliumTags[item.Key] = item.Value;
				}
			}

			// Environment is always Production. A missing assembly version is reported as
			// "unknown".
			return new ExceptionReportContext
			{
				ApplicationName = ApplicationName,
				ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "unknown",
				Environment = "Production",
				UserId = email,
				UserName = userName,
				Tags = heliumTags,
				LogTail = LogTailReader.ReadTail(Path.Combine(TalrofenHelpers.AppLogsFolder, HeliumGlobal.Instance.LogFilename))
			};
		}

		/// <summary>
		/// Example: key Database with value "lib" yields the tag HeliumState.Database = lib. A null
		/// value, or one whose ToString is empty, adds nothing.
		/// </summary>
		private static void AddState(Dictionary<string, string> tags, string key, object value)
		{
			if (value == null)
			{
				return;
			}

			var stringValue = value.ToString();
			if (string.IsNullOrEmpty(stringValue))
			{
				return;
			}

			tags[$"HeliumState.{key}"] = stringValue;
		}
	}
}
