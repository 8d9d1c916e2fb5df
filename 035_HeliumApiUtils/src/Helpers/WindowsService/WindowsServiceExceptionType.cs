/*
 * Failure kinds for service operations; Unknown is first, so it is the default.
 */
namespace Helium.Api.Utils.Helpers.WindowsService;

public enum WindowsServiceExceptionType {
  Unknown,
  AccessDenied,
  ServiceNotFound,
  ServiceNotStarted
}
