/*
 * Process exit codes for service outcomes: zero for success and negative one for an unknown error.
 */
namespace Helium.Api.Utils.Helpers.WindowsService;

public class WindowsServiceErrorCodes {
  public const int EXIT_CODE_SUCCESS = 0;
  public const int EXIT_CODE_ACCESS_DENIED = 10;
  public const int EXIT_CODE_SERVICE_NOT_STARTED = 20;
  public const int EXIT_CODE_UNKNOWN_ERROR = -1;
}
