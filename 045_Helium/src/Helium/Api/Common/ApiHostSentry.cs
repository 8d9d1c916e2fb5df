/*
 * Mutable settings holder with two false-by-default flags and a Dsn string left null unless set.
 */
namespace Helium.Api.Common
{
    public class ApiHostSentry
    {
        public bool Enabled { get; set; } = false;
        public bool Debug { get; set; } = false;
        public string Dsn { get; set; }
    }
}
