namespace Helium.Api.Utils.Helpers.WindowsService;

/// <summary>
/// A failure to control a Windows service, with the kind of failure the launcher tells the user about.
/// </summary>
public class WindowsServiceException : Exception {
  public WindowsServiceException(string message, WindowsServiceExceptionType exceptionType, Exception innerException = null)
    : base(message, innerException) {
    ExceptionType = exceptionType;
  }

  public WindowsServiceExceptionType ExceptionType { get; }
}
