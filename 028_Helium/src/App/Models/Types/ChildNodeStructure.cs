/*
 * Groups one root NodeType with a list of child NodeType values.
 */
using Helium.Models;
using System.Collections.Generic;

namespace Helium.App.Models.Types
{
    public class ChildNodeStructure
    {
        public NodeType RootNode { get; set; }
        public List<NodeType> ChildeNodes { get; set; }
    }
}
