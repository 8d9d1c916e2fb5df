/*
 * Carries an item Id and its QueueItemType for a play request.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands
{
    public class PlayItemCommand
    {
        public int Id { get; set; }

        public QueueItemType Type { get; set; }
    }
}
