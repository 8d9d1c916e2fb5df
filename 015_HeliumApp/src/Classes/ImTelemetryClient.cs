/*
 * Sends application errors to Application Insights and to the exception reporting service, adding
 * the database type and the active view to the properties. TrackError does both only when the
 * general settings leave telemetry enabled, and it does not await the second report.
 */
using Helium.App.Infrastructure.Telemetry;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.ErrorReporting;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Classes
{
    public class ImTelemetryClient(IApplicationInsightsClient applicationInsightsClient, IExceptionReportingService exceptionReportingService, IConnectionData connectionData, IImLicenseManager imLicenseManager, IGeneralSettings generalSettings) : IImTelemetryClient
    {
        private readonly IApplicationInsightsClient m_ApplicationInsightsClient = applicationInsightsClient;
        private readonly IExceptionReportingService m_ExceptionReportingService = exceptionReportingService;
        private readonly IConnectionData m_ConnectionData = connectionData;
        private readonly IImLicenseManager m_ImLicenseManager = imLicenseManager;
        private readonly IGeneralSettings m_GeneralSettings = generalSettings;

        public async void TrackEvent(string key, Dictionary<string, string>? props)
        {
        }

        public void TrackError(Exception exception, Dictionary<string, string>? props)
        {
            // When telemetry is disabled nothing is sent, not even to Application Insights.
            if (!m_GeneralSettings.DisableTrackTelemetry)
            {
                if (props == null)
                    props = new Dictionary<string, string>();

                // These keys overwrite any entries with the same names, and a dictionary passed in
                // by the caller is changed in place.
                props["DatabaseType"] = m_ConnectionData.DatabaseType.ToString();
                props["ActiveView"] = Helpers.GlobalViewStates.ActiveViewType.ToString();

                m_ApplicationInsightsClient.TrackException(exception, props);

                // Build context (Helium-specific)
                var context = HeliumErrorContextBuilder.Build(m_ConnectionData, m_ImLicenseManager, props);

                // Fire-and-forget
                _ = ReportFireAndForgetAsync(exception, context);
            }
        }

        /// <summary>
        /// The caller discards this task, so any failure is swallowed here and cannot reach the
        /// caller.
        /// </summary>
        private async Task ReportFireAndForgetAsync(Exception exception, ExceptionReportContext context)
        {
            try
            {
                await m_ExceptionReportingService.ReportExceptionAsync(exception, context);
            }
            catch
            {
                // Never throw from telemetry path
            }
        }
    }
}
