/*
 * Pairs a data string, set at construction, with a Shared flag.
 */
namespace Helium.Models.Helpers
{
    public class NodeDataHelper
    {
        public string Data { get; set; }
        public bool Shared { get; set; }

        public NodeDataHelper(string data)
        {
            Data = data;
        }
    }
}
