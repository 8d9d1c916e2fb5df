/*
 * Settings page contract whose only call saves its settings.
 */
namespace Helium.App.Types;

public interface IEncoderSettingsPage
{
    void SaveSettings();
}
