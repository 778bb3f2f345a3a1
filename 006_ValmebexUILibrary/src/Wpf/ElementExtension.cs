using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Markup extension that allows you to declaratively set a Binding to a *named element* Property without 
    /// using the standard operation "ElementName=x, Path=PropertyPath" syntax. This simply avoids having to say <TT>Path=</TT> 
    /// when the property is not nested, eg <c>Element="{Binding TextBoxName.Text}"</c>
    /// </summary>
    public class ElementExtension : MarkupExtension
    {
        Binding Binding;

        /// <summary>
        /// Create an ElementExtension to bind to the named element and property
        /// </summary>
        /// <param name="nameAndSimplePath">the non-quoted element.property referenced by nameAndPath, ie textView.Width, as a single string.
        /// So passing "Foot.TagsText" is equivalent to <pre>{my:ElementExtension Foot, Path=TagsText}"</pre></param>
        public ElementExtension(string nameAndSimplePath)
        {
            Binding = new Binding();
            // pull apart Ctor argument, at the *first* period.  Strictly speaking, valid element names 
            // could include a period, but no one, surely, counts that as valid for Element="{Binding foo.Text}".
            int dot = nameAndSimplePath.IndexOf('.');
            // The argument must contain a dot. Without one, IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException. "a.b.c" gives element "a" and path "b.c".
            Binding.ElementName = nameAndSimplePath.Substring(0, dot);
            Binding.Path = new PropertyPath(nameAndSimplePath.Substring(dot + 1, nameAndSimplePath.Length - dot - 1));
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The result is whatever the built Binding provides for this target, so the extension
            // acts exactly like a hand-written ElementName binding.
            return Binding.ProvideValue(serviceProvider);
        }
    }
}
