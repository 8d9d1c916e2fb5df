namespace Helium.ErrorReporting;

/// <summary>
/// Defines the shared limits used when an exception report is serialized.
/// </summary>
public static class ExceptionReportPayloadLimits
{
    /// <summary>
    /// 512 * 1024 = 524,288 bytes.
    /// </summary>
    public const int MaxBodyBytes = 512 * 1024;
    public const int MaxShortFieldLength = 512;
    public const int MaxMessageLength = 4000;
    public const int MaxInnerExceptionSummaryLength = 4000;
    public const int MaxStackTraceLength = 30000;
    public const int MaxLogTailLength = 30000;
    public const int MaxTagCount = 48;
    public const int MaxTagKeyLength = 64;
    public const int MaxTagValueLength = 500;
    /// <summary>
    /// The fingerprint also serves as the table row key.
    /// </summary>
    public const int FingerprintLength = 64;
}
