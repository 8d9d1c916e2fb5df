/*
 * A parameterless Load call plus a read-only IsAvailable flag.
 */
namespace Helium.App.Features;

public interface IMusicKeyEngine
{
    void Load();
    
    bool IsAvailable { get; }
}
