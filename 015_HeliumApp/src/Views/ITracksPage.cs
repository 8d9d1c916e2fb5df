/*
 * Contract for track views: reorder the selection, toggle the busy state, and rebind.
 */
using Helium.App.Types;
using Neon.Api.Pcl.Models;

namespace Helium.App.Views
{
    public interface ITracksPage
    {
        void MoveSelectedUp();
        void MoveSelectedDown();
        void ChangeBusy(bool state);
        void Rebind();
    }
}
