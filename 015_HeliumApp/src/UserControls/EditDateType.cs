/*
 * Which date an edit targets; ReleaseDate is zero and the default.
 */
namespace Helium.App.UserControls;

public enum EditDateType
{
    ReleaseDate,
    RecordingDate,
    OriginalDate
}
