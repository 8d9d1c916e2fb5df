/*
 * Pairs a data string, set at construction, with a changeable shared flag.
 */
namespace Helium.App.Models.Helpers
{
    public class NodeDataHelper
    {
        public NodeDataHelper(string data)
        {
            Data = data;
        }

        public string Data { get; set; }
        public bool Shared { get; set; }
    }
}
