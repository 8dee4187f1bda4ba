using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Quest.Shared.Reflection
{
    /// <summary>
    /// Useful methods for relfection
    /// </summary>
    public static class ReflectionHelper
    {
        public static TAtt GetAttribute<TAtt>(this MemberInfo memberInfo)
            where TAtt : Attribute
        {
            // The inherit flag also searches ancestors. When several matching attributes are
            // found, only the first is returned.
            object[] atts = memberInfo.GetCustomAttributes(typeof(TAtt), true);
            return atts.Length != 0 ? (TAtt)atts[0] : null;
        }

        public static bool HasAttribute<TAtt>(this MemberInfo memberInfo)
            where TAtt : Attribute
        {
            object[] atts = memberInfo.GetCustomAttributes(typeof(TAtt), true);
            return atts.Length != 0;
        }

        /// <summary>
        /// Gets property value by reflection
        /// </summary>
        /// <param name="obj">object</param>
        /// <param name="name">property name</param>
        /// <returns>property value</returns>
        public static object GetProperty(this object obj, string name)
        {
            // Name matching ignores case. An ambiguous match throws AmbiguousMatchException, and a
            // missing property returns null.
            var prop = obj.GetType().GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            if (prop == null)
                return null;
            return prop.GetValue(obj, null);
        }

        /// <summary>
        /// Gets field value by reflection
        /// </summary>
        /// <param name="obj">object</param>
        /// <param name="name">field name</param>
        /// <returns>field value</returns>
        public static object GetField(this object obj, string name)
        {
            // GetProperty is a binding flag for invocation and has no effect on field lookup.
            // Static fields are not found.
            var field = obj.GetType().GetField(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            if (field == null)
                return null;
            return field.GetValue(obj);
        }

        public static string GetTypeFullCodeName(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            StringBuilder builder = new StringBuilder();
            GetTypeFullCodeName(type, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Generic types are written as "Name&lt;Arg1, Arg2&gt;", with nested generic arguments
        /// expanded recursively.
        /// </summary>
        private static void GetTypeFullCodeName(this Type type, StringBuilder builder)
        {
            if (type.IsGenericType)
            {
                // The definition's FullName ends in a backtick and an arity, for example
                // "System.Collections.Generic.List`1", and each such suffix is cut out here. For a
                // nested type the suffix can sit in the middle, and the nested name is kept.
                string name = type.GetGenericTypeDefinition().FullName;
                builder.Append(Regex.Replace(name, @"`\d+", string.Empty));
                builder.Append("<");
                var typeArguments = type.GetGenericArguments();
                foreach (Type typeArgument in typeArguments)
                {
                    GetTypeFullCodeName(typeArgument, builder);
                    builder.Append(", ");
                }
                // This drops the trailing ", " after the last argument. IsGenericType guarantees
                // at least one argument.
                builder.Remove(builder.Length - 2, 2);
                builder.Append(">");
            }
            else
            {
                // Generic parameters and some array or pointer types have a null FullName, and
                // Append(null) writes nothing.
                builder.Append(type.FullName);
            }
        }

        public static string GetTypeCodeName(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            StringBuilder builder = new StringBuilder();
            GetTypeCodeName(type, builder);
            return builder.ToString();
        }

        private static void GetTypeCodeName(this Type type, StringBuilder builder)
        {
            if (type.IsGenericType)
            {
                // The simple name is used, so namespaces are left out here and in the arguments.
                // A nested type of a generic class may declare no parameters and have no suffix.
                string name = type.GetGenericTypeDefinition().Name;
                builder.Append(Regex.Replace(name, @"`\d+", string.Empty));
                builder.Append("<");
                var typeArguments = type.GetGenericArguments();
                foreach (Type typeArgument in typeArguments)
                {
                    GetTypeCodeName(typeArgument, builder);
                    builder.Append(", ");
                }
                builder.Remove(builder.Length - 2, 2);
                builder.Append(">");
            }
            else
            {
                builder.Append(type.Name);
            }
        }
    }
}
