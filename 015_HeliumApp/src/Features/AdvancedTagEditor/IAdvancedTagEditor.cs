/*
 * Two update calls: a float BPM and a key string that may be null.
 */
namespace Helium.App.Features.AdvancedTagEditor;

public interface IAdvancedTagEditor
{
    void UpdateBpm(float bpm);

    void UpdateInitialKey(string? key);
}
