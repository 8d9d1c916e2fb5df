/*
 * Three read-only restore choices, a Populate call and a CanProceed check.
 */
namespace Helium.App.Features.Restore;

public interface IRestorePage
{
    bool UserSettings { get; }
    
    bool Pictures { get; }
     
    bool Scripts { get; }
    
    void Populate();
    
    bool CanProceed();
}
