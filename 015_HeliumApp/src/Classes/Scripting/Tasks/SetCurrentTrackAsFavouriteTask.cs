/*
 * Sets or clears the favourite flag of the player's current track. On success it publishes a
 * TrackFavouriteChangedEvent; on failure it shows the returned error message.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;

namespace Helium.App.Classes.Scripting.Tasks;

public static class SetCurrentTrackAsFavouriteTask
{
    public static async Task SetCurrentTrackAsFavourite(bool isFavourite)
    {
        var player = ServiceLocator.Instance.BassPlayer;
        // Nothing happens when the player has no current track.
        if (player.CurrentTrack is not null)
        {
            var result =
                await ServiceLocator.Instance.TrackViewBusiness.SetFavouriteAsync(player.CurrentTrackId,
                    isFavourite);
            if (result.updateOk)
            {
                ServiceLocator.Instance.EventAggregator.Publish(new TrackFavouriteChangedEvent
                    { DetailId = player.CurrentTrackId, IsFavourite = isFavourite });
            }
            else
            {
                MessageBoxWindow.ShowMessage("Cannot update favourite: " + result.errorMessage, "");
            }
        }
    }
}
