namespace Helium.App.Models.Helpers
{
    #region usings

    using System;

    using Helium.App.Models.Classes;

    #endregion

    /// <summary>
    ///     The tree extensions.
    /// </summary>
    public static class TreeExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// The node level.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        public static int NodeLevel<T>(this TreeNode<T> node)
        {
            // Counts edges up to the root, so the root is level 0 and its direct children are
            // level 1.
            var level = 0;
            while (node.Parent != null)
            {
                level++;
                node = node.Parent;
            }

            return level;
        }

        /// <summary>
        /// Gets the path of the selected node.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <returns>
        /// A string containing the node path.
        /// </returns>
        public static string FullPath(this TreeNode<NodeDataHelper> node)
        {
            // Builds the path leaf-first by prepending each parent's text; the root is added after
            // the loop because the loop stops once it reaches it.
            var path = string.Empty;
            while (node.Parent != null)
            {
                path = string.IsNullOrEmpty(path) ? node.Data.Data : node.Data.Data + @"\" + path;
                node = node.Parent;
            }

            // outputs 'Root' dir 
            path = node.Data.Data +@"\"+ path;
            return path;
        }


        /// <summary>
        /// finds the specified string.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// </returns>
        public static TreeNode<NodeDataHelper> FindNode(this TreeNode<NodeDataHelper> node, string name)
        {
            // Only direct children are searched, not deeper levels; the match ignores case and
            // returns the first hit, or null when nothing matches.
            foreach (var nodeItem in node.Children)
            {
                if (nodeItem.Data.Data.Equals(name, StringComparison.InvariantCultureIgnoreCase)) {
                    return nodeItem;
                }
            }

            return null;
        }

        /// <summary>
        ///     The all childs are shared.
        /// </summary>
        /// <param name="node">
        ///     The node.
        /// </param>
        /// <returns>
        ///     The System.Boolean.
        /// </returns>
        public static bool AllChildsAreShared(this TreeNode<NodeDataHelper> node)
        {
            // An empty child list returns true, so a leaf counts as having all children shared.
            foreach (var n in node.Children)
            {
                if (!n.Data.Shared)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     The all siblings has childs.
        /// </summary>
        /// <param name="node">
        ///     The node.
        /// </param>
        /// <returns>
        ///     The System.Boolean.
        /// </returns>
        public static bool AllSiblingsHasChilds<T>(this TreeNode<T> node)
        {
            // Despite the name, this checks the node's own children, not its siblings; it returns
            // true for a node with no children.
            foreach (var tempNode in node.Children)
            {
                if (tempNode.Children == null || tempNode.Children.Count == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     The shared node.
        /// </summary>
        /// <param name="node">
        ///     The node.
        /// </param>
        /// <returns>
        ///     The System.Boolean.
        /// </returns>
        public static bool SharedNode<T>(this TreeNode<T> node)
        {
            // A root node is never shared.
            if (node.Parent == null)
            {
                return false;
            }

            // A node is shared when at least one of its children is a leaf; a node with no
            // children is not shared, because the check returns true for an empty list.
            return !AllSiblingsHasChilds(node);
        }

        /// <summary>
        /// The iterate node.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        public static void IterateNode(this TreeNode<NodeDataHelper> node)
        {
            // Recurses depth-first and sets the Shared flag on every node in the subtree,
            // including leaves.
            var shared = SharedNode(node);
            node.Data.Shared = shared;

            if (node.Children == null || node.Children.Count == 0)
            {
                return;
            }

            foreach (var x in node.Children)
            {
                IterateNode(x);
            }
        }

        #endregion
    }
}
