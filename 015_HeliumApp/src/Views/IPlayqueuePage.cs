/*
 * Contract for play-queue views: reorder the selection and play by index.
 */
namespace Helium.App.Views
{
    public interface IPlayqueuePage
    {
        void MoveSelectedUp();
        void MoveSelectedDown();
        void PlayTrackByIndex(int index);
    }
}
