/*
 * Carries the user id and name a client publishes to the hub.
 */
namespace Helium.Api.Common.Hubs.Models;

public class HeliumActiveUser
{
    public int UserId { get; set; }
    public string Username { get; set; }
}
