/*
 * Plain holder for an on/off flag with a user name and password.
 */
namespace Streamer.Configuration.Params
{
    public class Impersonation
    {
        public bool Enabled { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
