/*
 * Typed readers and writers for project file attribute values. A missing attribute gives the
 * default, 0 or false, and a present one is parsed with the invariant culture, so the file reads
 * the same on any locale. The Of overloads write values in forms the readers accept.
 */
using System.Globalization;
using System.Xml.Linq;

namespace GARRETRA.EG.ProjectElements.Utilities
{
    /// <summary>Reads typed attribute values of the project file (invariant culture).</summary>
    internal static class XmlValues
    {
        internal static string Text(XElement e, string name, string defaultValue)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? defaultValue : a.Value;
        }

        internal static bool Bool(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            // bool.Parse accepts true or false in any case; other text throws FormatException.
            return a != null && bool.Parse(a.Value);
        }

        internal static int Int(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? 0 : int.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static double Double(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? 0 : double.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static string Of(bool value)
        {
            return value ? "true" : "false";
        }

        internal static string Of(double value)
        {
            // The R format round-trips the double, so Double reads back the same value.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string Of(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
