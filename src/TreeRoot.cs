using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZMonitor
{
    /// <summary>
    /// Named root of a forest of TreeNode; its top-level nodes have no Parent.
    /// </summary>
    public class TreeRoot<T>
    {
        private readonly List<TreeNode<T>> _children = new List<TreeNode<T>>();

        public TreeRoot(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public ReadOnlyCollection<TreeNode<T>> Children
        {
            get { return _children.AsReadOnly(); }
        }

        public TreeNode<T> AddChild(T value)
        {
            TreeNode<T> n = new TreeNode<T>(value);
            _children.Add(n);
            return n;
        }

        /// <summary>
        /// Removes a node at any depth.
        /// </summary>
        public bool RemoveChild(TreeNode<T> node)
        {
            if (node.Parent != null)
                return node.Parent.RemoveChild(node);
            return _children.Remove(node);
        }

        public IEnumerable<T> Flatten()
        {
            return _children.SelectMany(x => x.Flatten());
        }

        public IEnumerable<TreeNode<T>> FlattenNodes()
        {
            return _children.SelectMany(x => x.FlattenNodes());
        }

        /// <summary>
        /// Visits every node in pre-order; top-level nodes are reported at lvl + 1.
        /// </summary>
        public void Traverse(TreeNodeAction<T> action, int lvl)
        {
            foreach (TreeNode<T> child in _children)
                child.Traverse(action, lvl + 1);
        }
    }
}
