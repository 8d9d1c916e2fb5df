/*
 * Pairs an artist id with its new picture value, held as a string.
 */
namespace Helium.App.Infrastructure.Events
{
    public class EditArtistPictureChangedEvent : BaseEvent
    {
        public int ArtistId { get; set; }
        public string NewPicture { get; set; }
    }
}
