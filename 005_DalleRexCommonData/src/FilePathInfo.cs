/*
 * Supplies four kinds of file-browser node. Each one fixes its NodeType in a protected constructor
 * and exposes a static Create that hides the base factory, passes its own type to it and casts the
 * result back. EventNode and LoggedDataNode are built through BaseFileNode.Create with a FileInfo;
 * GroupNode and SubGroupNode are built through BaseNode.Create without one.
 */
using System.IO;

namespace DalleRex.CommonData
{
	#region Base file browser node

	public class EventNode : BaseFileNode
	{
		/// <summary>
		/// Protected, so outside code gets nodes through Create rather than new.
		/// </summary>
		protected EventNode(string name, BaseNode parent) : base(NodeType.EventData, name, parent) {}

		new public static EventNode Create(string name, BaseNode parent, bool isExpanded, FileInfo relatedfile)
		{
			EventNode node=(EventNode)BaseFileNode.Create(typeof(EventNode), name, parent, isExpanded, relatedfile);

			return node;
		}
	}

	public class GroupNode : BaseNode
	{
		protected GroupNode(string name, BaseNode parent) : base(NodeType.Group, name, parent){}
		
		new public static GroupNode Create(string name, BaseNode parent, bool isExpanded)
		{
			GroupNode node=(GroupNode)BaseNode.Create(typeof(GroupNode), name, parent, isExpanded);
		
			return node;
		}
	}

	
	public class SubGroupNode : BaseNode
	{
		protected  SubGroupNode(string name, BaseNode parent):base(NodeType.SubGroup, name, parent){}
		
		new public static SubGroupNode Create(string name, BaseNode parent, bool isExpanded)
		{
			SubGroupNode node=(SubGroupNode)BaseNode.Create(typeof(SubGroupNode), name, parent, isExpanded);
		
			return node;
		}
	}

	public class LoggedDataNode : BaseFileNode
	{
		protected LoggedDataNode(string name, BaseNode parent) : base(NodeType.LoggedData, name, parent) {}

		new public static LoggedDataNode Create(string name, BaseNode parent, bool isExpanded, FileInfo relatedfile)
		{
			LoggedDataNode node=(LoggedDataNode)BaseFileNode.Create(typeof(LoggedDataNode), name, parent, isExpanded, relatedfile);

			return node;
		}
	}

	#endregion

}
