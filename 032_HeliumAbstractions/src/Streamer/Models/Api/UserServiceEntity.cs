
/*
 * Account record for an external service: its type, username, password, email, an active flag, a
 * Data string and an ExtraData integer.
 */
namespace Streamer.Models.Api;

public class UserServiceEntity
{
    public UserServiceType Type { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    public string Email { get; set; }

    public bool Active { get; set; }

    public string Data { get; set; }

    public int ExtraData { get; set; }
}
