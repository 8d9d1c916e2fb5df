namespace Helium.App.Helpers;

/// <summary>
/// The picture file picker the edit windows' Browse buttons open.
/// </summary>
public static class SelectPictureFileHelper
{
    /// <summary>
    /// Returns the picture chosen, starting in initialDirectory; empty when the user cancels.
    /// </summary>
    public static string SelectFile(string initialDirectory)
    {
        GeneralToolHelpers.OpenFileDialogNew(out var result, initialDirectory, string.Empty,
            "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*");
        return result;
    }
}
