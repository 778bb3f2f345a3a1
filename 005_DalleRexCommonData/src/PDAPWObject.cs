/*
 * Represents one node in a tree of sites and files, holding a parent link, a list of child nodes,
 * file information, an object type and a name. Name and type are fixed at construction, while
 * parent, children and file information can be replaced. Setting Parent does not add this node to
 * the parent's Children, so callers must keep the two links in step.
 */
using System.Collections;

namespace DalleRex.CommonData
{
  public class PDAPWObject
  {
    private PDAPWObject             m_objParentObject   = null;
    private ArrayList               m_objChildObject    = new ArrayList();
    private FileInformation         m_objFileInformation= null;
    private readonly ObjectType     m_objDataObjectType = ObjectType.Site;
    private string                  m_strName           = "";

    public PDAPWObject Parent
    {
      get
      {
        return m_objParentObject;
      }
      set
      {
        m_objParentObject = value;
      }
    }

    public ArrayList Children
    {
      get
      {
        return m_objChildObject;
      }
      set
      {
        m_objChildObject = value;
      }
    }

    public FileInformation FileInfo
    {
      get
      {
        return m_objFileInformation;
      }
      set
      {
        m_objFileInformation = value;
      }
    }

    public string Name
    {
      get
      {
        return m_strName;
      }
    }

    public ObjectType DataObjectType
    {
      get
      {
        return m_objDataObjectType;
      }
    }

    /// <summary>
    /// Takes the name from the file information's FileName. A null a_objFileInformation throws
    /// NullReferenceException before the body runs.
    /// </summary>
    public PDAPWObject(PDAPWObject a_objParentObject, FileInformation a_objFileInformation, ObjectType a_objDataObjectType)
      : this(a_objParentObject, a_objFileInformation, a_objDataObjectType, a_objFileInformation.FileName)
    {
    }

    public PDAPWObject(PDAPWObject a_objParentObject, FileInformation a_objFileInformation, ObjectType a_objDataObjectType, string a_strName)
    {
      m_objParentObject = a_objParentObject;
      m_objFileInformation = a_objFileInformation;
      m_objDataObjectType = a_objDataObjectType;
      m_strName = a_strName;
    }
  } // end PDAPWObject
}
