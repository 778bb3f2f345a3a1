/*
 * Holds a tree of named nodes whose identity is the name joined with the node type. Equals and
 * GetHashCode both use ToString, so two separate objects with the same name and type count as
 * equal, and AddChild refuses such a duplicate. Create builds a subclass instance by reflection
 * and registers it with its parent. ChildExists searches all descendants depth-first.
 */
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    public class BaseNode
    {
        /// <summary>
        /// The values are powers of two so they can be combined into a mask. Unknown is 0.
        /// </summary>
        [System.Flags]
        public enum NodeType
        {
            Unknown = 0,
            Root = 1,
            Group = 2,
            SubGroup = 4,
            Site = 8,
            LoggedData = 16,
            SetupData = 32,
            EventData = 64,
            SignalTest = 128
        }

        public NodeType Type { get; private set; }
        public string Name { get; private set; }
        public BaseNode Parent { get; private set; }
        List<BaseNode> Children { get; set; }
        public bool IsExpanded { get; private set; }

        protected BaseNode(NodeType type, string name, BaseNode parent)
        {
            Type = type;
            Name = name;
            Parent = parent;
            Children = new List<BaseNode>();
            IsExpanded = false;
        }

        protected static BaseNode Create(System.Type reflectionType, string name, BaseNode parent)
        {
            return Create(reflectionType, name, parent, false);
        }

        /// <summary>
        /// reflectionType needs a constructor that takes (name, parent) in that order, since those
        /// are the only arguments passed. The subclass must supply its own NodeType to the base. If
        /// the parent already holds an equal node, the parent keeps the old one, but the new node
        /// is still returned with its Parent set.
        /// </summary>
        protected static BaseNode Create(System.Type reflectionType, string name, BaseNode parent, bool isExpanded)
        {
            BaseNode node = (BaseNode)System.Activator.CreateInstance(reflectionType, new object[] { name, parent });
            node.IsExpanded = isExpanded;
            if (node.Parent != null)
                node.Parent.AddChild(node);


            return node;
        }

        public bool ChildExists(BaseNode child)
        {

            // Checks each direct child first and descends into its subtree only when that child
            // does not match.
            return Children.Exists(delegate(BaseNode node)
                {
                    if (!node.Equals(child))
                        return node.ChildExists(child);
                    else
                        return true;
                });
        }
        public bool AddChild(BaseNode child)
        {
            bool added = false;
            if (added = !Children.Contains(child))
                Children.Add(child);

            return added;
        }
        public bool RemoveChild(BaseNode child)
        {
            bool removed = false;
            if (removed = Children.Contains(child))
                Children.Remove(child);

            return removed;
        }

        public override bool Equals(object obj)
        {
            return ToString().Equals(obj.ToString());
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// A node named "North" of type Site yields "NorthSite", and so equals any other "North"
        /// Site.
        /// </summary>
        public override string ToString()
        {
            return Name + Type.ToString();
        }
    }
}
