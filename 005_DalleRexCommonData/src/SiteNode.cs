/*
 * Defines a site entry in a file-backed node tree that carries logger family, phone number, serial
 * number and site ID as strings; the constructor sets each to empty, so none starts null. The
 * constructor is protected, so other code creates instances through Create. Create passes
 * typeof(SiteNode), the parent and the related file to BaseFileNode.Create and casts the result.
 */
using System;
using System.IO;

namespace DalleRex.CommonData
{
    public class SiteNode : BaseFileNode
    {


        public String LoggerFamily
        {
            get;
            set;
        }

        public String PhoneNumber
        {
            get;
            set;
        }

        public String SerialNumber
        {
            get;
            set;
        }
        public String SiteID
        {
            get;
            set;
        }


      protected SiteNode(string name, BaseNode parent)
            : base(BaseNode.NodeType.Site, name, parent)
        {
            LoggerFamily = "";
            PhoneNumber = "";
            SerialNumber = "";
            SiteID = "";

        }


        public static SiteNode Create(string name, BaseNode parent,bool isExpanded, FileInfo relatedfile)
        {
            SiteNode node = (SiteNode) BaseFileNode.Create(typeof(SiteNode), name, parent, isExpanded,relatedfile);
            return node;
        }
    }
}
