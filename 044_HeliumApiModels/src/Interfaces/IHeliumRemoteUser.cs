namespace Helium.Api.Models.Interfaces
{
    /// <summary>
    /// The user a remote-control request acts for; the controllers set UserId from the request
    /// before they read ratings and favourites.
    /// </summary>
    public interface IHeliumRemoteUser
    {
        int UserId { get; set; }
    }
}
