/*
 * Three conflict choices; Overwrite is 0, so an unset value means Overwrite.
 */
namespace Helium.App.Features.Convert;

public enum ConvertConflictMode
{
    Overwrite,
    Skip,
    AppendNumber,
}
