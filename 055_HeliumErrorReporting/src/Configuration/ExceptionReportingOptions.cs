namespace Helium.ErrorReporting.Configuration;

/// <summary>
/// Selects the reporting provider and holds its settings.
/// </summary>
public sealed class ExceptionReportingOptions
{
    public ExceptionReportingProvider Provider { get; init; }

    /// <summary>Required when <see cref="Provider"/> is <see cref="ExceptionReportingProvider.AzureTable"/>.</summary>
    public AzureTableReportingOptions? AzureTable { get; init; }
}
