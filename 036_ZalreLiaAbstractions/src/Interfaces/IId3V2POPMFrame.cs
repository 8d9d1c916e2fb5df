/*
 * Pairs a rating with the e-mail address that gave it; as a byte, Rating spans 0 to 255.
 */
namespace ZalreLia.Abstractions.Interfaces
{
    public interface IId3V2POPMFrame
    {
        /// <value>
        ///     Rating
        /// </value>
        byte Rating { get; set; }

        /// <value>
        ///     A email the user used to rate the track
        /// </value>
        string EMail { get; set; }
    }
}
