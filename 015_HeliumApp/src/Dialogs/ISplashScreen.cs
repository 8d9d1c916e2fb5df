namespace Helium.App.Dialogs;

/// <summary>
/// Two calls: AddMessage takes one string, LoadComplete takes no arguments.
/// </summary>
public interface ISplashScreen
{
    void AddMessage(string message);

    void LoadComplete();
}
