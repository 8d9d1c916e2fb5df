using Helium.App.Dialogs;
using Helium.App.Models.Interfaces;

namespace Helium.App.Classes;

/// <summary>
/// The desktop program's error window for the model layer (LoadAudioFileHandler): the message in the program's
/// message box.
/// </summary>
public class ShowErrorWindow : IShowErrorWindow
{
    public void ShowErrorMessage(string message)
    {
        MessageBoxWindow.ShowMessage(message);
    }
}
