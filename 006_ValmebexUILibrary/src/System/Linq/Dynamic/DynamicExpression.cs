using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.CustomTypeProviders;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Markup;

namespace System.Linq.Dynamic
{
    /// <summary>
    /// Parses the body of a LambdaExtension lambda (for example "a+2") into a LambdaExpression,
    /// handing on to System.Linq.Dynamic.Core. Type names the parser does not know are asked of
    /// the XAML type resolver, so a XAML prefix such as "sys:Math" can be named.
    /// </summary>
    public static class DynamicExpression
    {
        public static LambdaExpression ParseLambda(IXamlTypeResolver typeResolver, ParameterExpression[] parameters,
            Type resultType, string expression, params object[] values)
        {
            ParsingConfig p_Config = new ParsingConfig();
            p_Config.CustomTypeProvider = new XamlTypeProvider(p_Config, typeResolver);
            return DynamicExpressionParser.ParseLambda(p_Config, parameters, resultType, expression, values);
        }

        /// <summary>
        /// Knows the parser's own types and what the XAML resolver names; it scans no loaded
        /// assembly, since touching every type of every assembly has side effects (under Mono it
        /// leaves ConfigurationManager unable to read the application's configuration).
        /// </summary>
        private class XamlTypeProvider : IDynamicLinqCustomTypeProvider
        {
            private readonly IXamlTypeResolver m_TypeResolver;

            public XamlTypeProvider(ParsingConfig config, IXamlTypeResolver typeResolver)
            {
                m_TypeResolver = typeResolver;
            }

            public HashSet<Type> GetCustomTypes() { return new HashSet<Type>(); }

            public Dictionary<Type, List<MethodInfo>> GetExtensionMethods() { return new Dictionary<Type, List<MethodInfo>>(); }

            public Type ResolveType(string typeName)
            {
                return Type.GetType(typeName) ?? ResolveXamlType(typeName);
            }

            public Type ResolveTypeBySimpleName(string simpleTypeName)
            {
                return ResolveXamlType(simpleTypeName);
            }

            /// <summary>
            /// The resolver throws for a name it cannot place; that counts as unknown.
            /// </summary>
            private Type ResolveXamlType(string typeName)
            {
                if (m_TypeResolver == null) return null;
                try
                {
                    return m_TypeResolver.Resolve(typeName);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
