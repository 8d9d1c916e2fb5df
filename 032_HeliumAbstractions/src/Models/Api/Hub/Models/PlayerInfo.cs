/*
 * Player status: position, volume, an integer state code and the active subtrack index.
 */
namespace Helium.Abstractions.Models.Api.Hub.Models
{
    public class PlayerInfo
    {
        public double Position { get; set; }

        public int Volume { get; set; }
        
        public int State { get; set; }

        public int ActiveSubtrack { get; set; }
    }
}
