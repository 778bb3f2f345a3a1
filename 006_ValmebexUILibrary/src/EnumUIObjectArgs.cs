using System;
using System.Resources;
using System.Windows.Markup;

namespace Valmebex.UILibrary
{
    /// <summary>
    /// Holds a resource manager and key prefix for building localised enum wrappers.
    /// </summary>
    public class EnumUIObjectArgs
    {
        string m_Prefix = "";
        /// <summary>
        /// The default manager looks up resources named after EnumUIObject.
        /// </summary>
        ResourceManager m_Manager = new ResourceManager(typeof(EnumUIObject));

        public EnumUIObjectArgs() //Must exist, so the EnumUIObject can be SET as a StaticResource.
        {
        }

        public EnumUIObjectArgs(ResourceManager a_ResourceManager, string a_ResourcePrefix)
        {
            m_Prefix = a_ResourcePrefix;
            m_Manager = a_ResourceManager;
        }

        public string Prefix
        {
            get { return m_Prefix; }
            set { m_Prefix = value; }
        }
        public ResourceManager ResourceManager
        {
            get { return m_Manager; }
            set { m_Manager = value; }
        }
    }

    /// <summary>
    /// Markup extension that produces the arguments in XAML; each ProvideValue call returns a new
    /// EnumUIObjectArgs built from the current prefix and manager.
    /// </summary>
    [MarkupExtensionReturnType(typeof(EnumUIObject))] //This is here to set the return type of this custom markup extension.
    public class EnumUIObjectArgsExtension : MarkupExtension
    {
        string m_Prefix = "";
        ResourceManager m_Manager = new ResourceManager(typeof(EnumUIObject));

        public EnumUIObjectArgsExtension() //Must exist, so the EnumUIObject can be SET as a StaticResource.
        {
        }

        public EnumUIObjectArgsExtension(ResourceManager a_ResourceManager, string a_ResourcePrefix)
        {
            m_Prefix = a_ResourcePrefix;
            m_Manager = a_ResourceManager;
        }

        public string Prefix
        {
            get { return m_Prefix; }
            set { m_Prefix = value; }
        }
        public ResourceManager ResourceManager
        {
            get { return m_Manager; }
            set { m_Manager = value; }
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {

            // Although the attribute names EnumUIObject, the object returned is an
            // EnumUIObjectArgs.
            return new EnumUIObjectArgs(m_Manager, m_Prefix);
        }
    }
}
