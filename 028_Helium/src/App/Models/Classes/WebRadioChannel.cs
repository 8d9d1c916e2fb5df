/*
 * A web radio station: its stream address, display title and numeric id.
 */
namespace Helium.App.Models.Classes
{
    public class WebRadioChannel
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public int Id { get; set; }
    }
}
