/*
 * Carries two link strings, last and next, read from a response.
 */
namespace DiscogsPlugin.Types
{
    public class Urls
    {
        public string last { get; set; }
        public string next { get; set; }
    }
}
