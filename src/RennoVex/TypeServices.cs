/*
 * Builds and reads type descriptions for XML. GetXmlTypeInfo writes a TypeInfo element holding the
 * assembly-qualified name and a shorter slim name. The slim name combines the namespace, the type
 * name, the generic arguments in brackets and only the assembly's simple name. GetType later
 * resolves the first SlimName found beneath an element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Xml;

namespace RennoVex
{
    public static class TypeServices
    {
        public const string AssemblyQualifiedNameElement = "AssemblyQualifiedName";
        public const string SlimNameElement = "SlimName";
        public const string TypeInfoElement = "TypeInfo";

        private static readonly List<string> excludedAssemblies = new List<string> { "mscorlib" };

        private static readonly string[] genericSeparator = new string[] { "`" };

        private static readonly string[] typeNameSeparator = new string[] { "." };

        /// <summary>
        /// Gets the name of a generic type while removing the `x suffix.
        /// </summary>
        public static string GetGenericStrippedTypeName(Type type)
        {
            // List<int> has Name "List`1", which yields "List"; a name without a backtick comes
            // back unchanged.
            return (type.Name.Split(genericSeparator, StringSplitOptions.RemoveEmptyEntries)[0]);
        }

        public static string GetSlimName(System.Type type)
        {
            var typeNameBuilder = new StringBuilder(type.Namespace);
            // Parsing through AssemblyName keeps just the simple name, dropping version, culture
            // and public key token.
            var assembly = new AssemblyName(type.Assembly.FullName);

            typeNameBuilder.AppendFormat(".{0}", type.Name);

            if (type.IsGenericType)
            {
                typeNameBuilder.Append("[");

                // Each argument is slimmed recursively, so nested generics nest their brackets, as
                // in "System.Collections.Generic.List`1[[System.Int32, asm]], asm".
                foreach (var parameter in type.GetGenericArguments())
                { typeNameBuilder.AppendFormat("[{0}], ", GetSlimName(parameter)); }

                // Removes the ", " left after the last argument.
                typeNameBuilder.Remove(typeNameBuilder.Length - 2, 2);
                typeNameBuilder.Append("]");
            }

            typeNameBuilder.AppendFormat(", {0}", assembly.Name);

            return typeNameBuilder.ToString();
        }

        /// <summary>
        /// Gets a System.Type object from an XML element.
        /// </summary>
        /// <returns>Null if a type was not stated.</returns>
        public static Type GetType(XmlElement element)
        {
            // The descendant axis finds the first SlimName at any depth, so the element may be a
            // TypeInfo or any ancestor of one.
            var node = element.SelectSingleNode(string.Format("descendant::{0}", SlimNameElement));

            if (node == null)
            {
                return null;
            }
            else
            {
                // Type.GetType also returns null when the name cannot be resolved.
                return Type.GetType(node.InnerXml);
            }
        }

        public static XmlElement GetXmlTypeInfo(XmlDocument context, Type type)
        {
            var typeInfoElement = context.CreateElement(TypeInfoElement);
            XmlElement element = null;

            element = context.CreateElement(AssemblyQualifiedNameElement);
            element.InnerXml = type.AssemblyQualifiedName;
            typeInfoElement.AppendChild(element);

            element = context.CreateElement(SlimNameElement);
            element.InnerXml = GetSlimName(type);
            typeInfoElement.AppendChild(element);

            return typeInfoElement;
        }
    }
}
