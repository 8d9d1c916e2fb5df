/*
 * Play queue page operations: move the selection up or down, or play a track by index.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IPlayqueuePage
{
    void MoveSelectedUp();
    void MoveSelectedDown();
    void PlayTrackByIndex(int index);
}
