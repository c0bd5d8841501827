/*
 * Reads the product name and file version, once at construction, of the assembly that declares the
 * given type; if either attribute is absent it uses the assembly's simple name or its assembly
 * version instead.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace GARRETRA.Shared
{
    /// <summary>The product name and version an assembly declares.</summary>
    public class AssemblyAttributes
    {
        private readonly string m_Product;
        private readonly string m_Version;

        public AssemblyAttributes(Type type)
        {
            Assembly assembly = type.Assembly;
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            m_Product = product != null ? product.Product : assembly.GetName().Name;
            var fileVersion = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute));
            m_Version = fileVersion != null ? fileVersion.Version : assembly.GetName().Version.ToString();
        }

        public string Product
        {
            get { return m_Product; }
        }

        public string Version
        {
            get { return m_Version; }
        }
    }
}
