/*
 * Carries an item Id, its QueueItemType and the QueuePosition to queue it at.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands
{
    public class QueueItemCommand
    {
        public int Id { get; set; }

        public QueuePosition Position { get; set; }

        public QueueItemType Type { get; set; }
    }
}
