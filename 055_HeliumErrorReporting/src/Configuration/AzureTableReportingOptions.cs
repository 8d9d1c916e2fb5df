namespace Helium.ErrorReporting.Configuration;

/// <summary>
/// Configures exception reporting to Azure Table Storage. Either a table URL with a SAS token or a
/// connection string must be set; the SAS URL wins when both are.
/// </summary>
public sealed class AzureTableReportingOptions
{
    /// <summary>Gets the table URL including its SAS token.</summary>
    public string? TableEndpointWithSas { get; init; }

    /// <summary>Gets the storage account connection string.</summary>
    public string? ConnectionString { get; init; }

    /// <summary>Gets the table name used with <see cref="ConnectionString"/>. Defaults to "ExceptionReports".</summary>
    public string TableName { get; init; } = "ExceptionReports";

    /// <summary>Gets the throttling cool-down. Defaults to 15 minutes.</summary>
    public TimeSpan ThrottleCoolDown { get; init; } = TimeSpan.FromMinutes(15);

    /// <summary>Gets the maximum number of stack frames kept. Defaults to 5.</summary>
    public int MaxStackFrames { get; init; } = 5;

    /// <summary>Gets the maximum inner-exception nesting captured. Defaults to 3.</summary>
    public int MaxInnerExceptionDepth { get; init; } = 3;
}
