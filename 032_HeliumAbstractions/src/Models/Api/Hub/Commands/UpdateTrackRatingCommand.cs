/*
 * Carries a track Id and the rating value to store for it.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands
{
    public class UpdateTrackRatingCommand
    {
        public int Id { get; set; }

        public int Rating { get; set; }
    }
}
