namespace Helium.Api.Utils;

/// <summary>
/// Process-wide values of the running API host: the port it listens on, the product it serves and the
/// remote user the player reported last.
/// </summary>
public static class ApiGlobals {
  #region Properties

  public static int Port { get; set; }

  public static ProductScope ProductScope { get; set; }

  public static ApiProduct ApiProduct { get; set; }

  public static bool EnableExceptionReportingTestEndpoint { get; set; }

  public static int RemoteUserId { get; set; }

  public static string RemoteUserName { get; set; }

  #endregion
}
