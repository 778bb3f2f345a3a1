/*
 * Extends the tree node with the file it refers to. Create builds the node through
 * BaseNode.Create, which also links it to its parent, and then attaches the FileInfo.
 */
using System.IO;

namespace DalleRex.CommonData
{
    public class BaseFileNode : BaseNode
    {
        public FileInfo FileLocation { get; set; }

        protected BaseFileNode(NodeType type, string name, BaseNode parent)
            : base(type, name, parent)
        {
        }

        protected static BaseFileNode Create(System.Type reflectionType, string name, BaseNode parent, bool isExpanded, FileInfo relatedfile)
        {
            BaseFileNode node = (BaseFileNode)BaseNode.Create(reflectionType, name, parent, isExpanded);
            node.FileLocation = relatedfile;

            return node;
        }
    }
}
