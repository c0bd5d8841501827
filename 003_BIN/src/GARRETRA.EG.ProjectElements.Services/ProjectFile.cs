/*
 * Reads and writes a project as one XML document. Read checks that the file exists, its root name
 * and its Version, then builds each Element by its Kind and adds it, then adds each Link, then
 * hands the Parameters node to the collection. Write does the reverse from the collection's
 * Elements, splitting links from other elements by type. Named values round-trip as attributes,
 * and the Text value as a child element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using GARRETRA.EG.ProjectElements.Definitions;

namespace GARRETRA.EG.ProjectElements.Services
{
    /// <summary>
    /// The project file: one XML document.
    /// <code>
    /// &lt;EGProject Version="6.1"&gt;
    ///   &lt;Elements&gt;&lt;Element Kind="CodeTask" ID="p1" Container="f1" Label="Program" Server="SASApp"&gt;&lt;Text&gt;...&lt;/Text&gt;&lt;/Element&gt;...&lt;/Elements&gt;
    ///   &lt;Links&gt;&lt;Link ID="l1" From="d1" To="p1" Container="f1"/&gt;...&lt;/Links&gt;
    ///   &lt;Parameters&gt;&lt;Parameter Name=".." Type="Integer" Default=".."&gt;&lt;Constraints .../&gt;&lt;/Parameter&gt;...&lt;/Parameters&gt;
    /// &lt;/EGProject&gt;
    /// </code>
    /// Each element attribute (but Kind and ID) is a named value of the element; its Text child is its text.
    /// </summary>
    public static class ProjectFile
    {
        /// <summary>
        /// Written into every saved file, and the lowest version Read accepts.
        /// </summary>
        public const string Version = "6.1";

        internal static void Read(ProjectCollection project, string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The project file \"" + path + "\" does not exist.", path);
            }
            XDocument doc = XDocument.Load(path);
            XElement root = doc.Root;
            if (root.Name.LocalName != "EGProject")
            {
                throw new InvalidDataException("\"" + path + "\" is not a project file.");
            }
            XAttribute version = root.Attribute("Version");
            // Versions compare as invariant-culture numbers, so 6.10 equals 6.1 and 6.2 passes; a
            // file without Version or below 6.1 is reported as not migrated, and a non-numeric
            // Version throws from Parse.
            if (version == null || double.Parse(version.Value, CultureInfo.InvariantCulture) < double.Parse(Version, CultureInfo.InvariantCulture))
            {
                throw new ElementException(ElementExceptionType.NotMigrated,
                    "The project was written by an earlier version (" + (version == null ? "unknown" : version.Value) + ").");
            }

            foreach (XElement e in Children(root, "Elements", "Element"))
            {
                // Kind, and always ID, are skipped so they do not become named values; the ID is
                // passed to Add instead.
                Element element = ElementKinds.Create((string)e.Attribute("Kind"));
                ReadProperties(element, e, "Kind");
                // Id throws on a missing or empty ID after the element is built but before it is
                // added.
                project.Add(element, Id(e));
            }
            // Links are read only after all elements are added.
            foreach (XElement e in Children(root, "Links", "Link"))
            {
                Link link = new Link();
                ReadProperties(link, e, null);
                project.Add(link, Id(e));
            }
            // Without a Parameters node the collection's parameters stay as they were.
            XElement parameters = root.Element("Parameters");
            if (parameters != null)
            {
                project.Parameters.Read(parameters);
            }
        }

        internal static void Write(ProjectCollection project, string path)
        {
            XElement elements = new XElement("Elements");
            XElement links = new XElement("Links");
            foreach (Element element in project.Elements)
            {
                if (element is Link)
                {
                    links.Add(WriteProperties(new XElement("Link", new XAttribute("ID", element.ID)), element));
                }
                else
                {
                    elements.Add(WriteProperties(new XElement("Element", new XAttribute("Kind", element.Kind), new XAttribute("ID", element.ID)), element));
                }
            }
            XElement parameters = new XElement("Parameters");
            project.Parameters.Write(parameters);
            // Read finds each list by name, so the order of Elements, Links and Parameters does
            // not matter to it.
            XDocument doc = new XDocument(new XElement("EGProject", new XAttribute("Version", Version), elements, links, parameters));
            doc.Save(path);
        }

        private static IEnumerable<XElement> Children(XElement root, string list, string item)
        {
            XElement l = root.Element(list);
            // A missing list gives an empty sequence, so the loops over it do nothing.
            return l == null ? new XElement[0] : l.Elements(item);
        }

        private static string Id(XElement e)
        {
            string id = (string)e.Attribute("ID");
            if (string.IsNullOrEmpty(id))
            {
                throw new InvalidDataException("An element of the project file has no ID.");
            }
            return id;
        }

        private static void ReadProperties(Element element, XElement e, string skip)
        {
            foreach (XAttribute a in e.Attributes())
            {
                string name = a.Name.LocalName;
                if (name != "ID" && name != skip)
                {
                    // An attribute named Text is stored first and then overwritten by a Text child
                    // when there is one.
                    element.Properties[name] = a.Value;
                }
            }
            XElement text = e.Element("Text");
            if (text != null)
            {
                element.Properties["Text"] = text.Value;
            }
        }

        private static XElement WriteProperties(XElement e, Element element)
        {
            string text = null;
            foreach (KeyValuePair<string, string> p in element.Properties)
            {
                // Text is held back and written as a child element after the attributes, the form
                // ReadProperties reads.
                if (p.Key == "Text")
                {
                    text = p.Value;
                }
                else
                {
                    e.Add(new XAttribute(p.Key, p.Value));
                }
            }
            if (text != null)
            {
                e.Add(new XElement("Text", text));
            }
            return e;
        }
    }
}
