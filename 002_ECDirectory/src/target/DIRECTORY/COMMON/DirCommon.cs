/*
 * Models a tree of metadata objects, each holding a class name, string attributes, named
 * associations, properties and extensions, and turns it to and from XML. Parsing starts in the
 * XmlNode constructor, which copies attributes and hands child nodes to ExtractAssociations; that
 * method unwraps "Objects" nodes, routes "Properties" and "Extensions" nodes to their own
 * extractors, and turns any other child into an OMSAssociation. The four collections are created
 * only on first add, and until then the accessors return shared static empty dictionaries. All
 * keys are matched case-insensitively under the culture that is current when a dictionary is
 * created, through ComparerProvider. A static table, switched on by StartAttributeKeyValueCaching
 * and off by ClearAttributeKeyValueCaching, makes AddAttribute reuse one string instance for equal
 * keys and values.
 */
using System;
using System.Collections;
using System.Xml;
using System.Web.Security;
using System.Web.Services.Protocols;
using System.Web;
using System.Xml.Serialization;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;
using GARRETRA;
using System.Globalization;
using System.Collections.Generic;
using log4net;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Summary description for OMSObject.
    /// </summary>	
    public class OMSObject
    {

        /// <summary>
        /// Written as the XML element name by both ToXML overloads and set from the element name
        /// when parsing.
        /// </summary>
        internal string m_ClassName;

        /// <summary>
        /// Stays null until the first matching Add call, so an object with no attributes or
        /// children allocates no dictionaries.
        /// </summary>
        private OMSDictionary<string, string> m_Attributes;
        private OMSDictionary<string, OMSAssociation> m_Associations;
        private OMSDictionary<string, OMSProperty> m_Properties;
        private OMSDictionary<string, OMSExtension> m_Extensions;

        /// <summary>
        /// The id is stored under the "Id" attribute, which is where the ID accessor reads it back.
        /// </summary>
        public OMSObject(string className, string id)
        {
            m_ClassName = className;
            AddAttribute("Id", id);
        }

        public OMSObject(string className)
        {
            m_ClassName = className;
        }

        /// <summary>
        /// Used by the OMSExtension class.
        /// </summary>
        /// <param name="node"></param>
        internal OMSObject(XmlNode node)
        {
            // Every XML attribute is copied by name and value, so the parsed object keeps whatever
            // attribute names the document used.
            XmlAttributeCollection attributes = node.Attributes;

            m_ClassName = node.Name;

            foreach (XmlAttribute attribute in attributes)
            {
                AddAttribute(attribute.Name, attribute.Value);
            }

            // A node with children is the only case that can produce associations, properties or
            // extensions.
            if (node.HasChildNodes)
            {
                ExtractAssociations(node.ChildNodes);
            }

        }

        /// <summary>
        /// Output order is attributes, then each association, then a "Properties" wrapper and an
        /// "Extensions" wrapper. Both wrappers are built from the current values on every call,
        /// even when those collections are empty.
        /// </summary>
        public string ToXML()
        {
            // An invariant culture writer keeps the text formatting independent of the thread's
            // culture.
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);

            XmlTextWriter xml = new XmlTextWriter(sw);

            xml.Formatting = Formatting.Indented;

            xml.WriteStartElement(m_ClassName);

            foreach (KeyValuePair<string, string> pair in Attributes)
            {
                xml.WriteAttributeString(pair.Key, pair.Value);
            }

            foreach (OMSAssociation associationObject in Associations.Values)
            {
                associationObject.ToXML(xml);
            }

            OMSAssociation propertiesObject = new OMSAssociation("Properties");
            foreach (OMSProperty property in Properties.Values)
            {
                propertiesObject.Objects.Add(property);
            }

            propertiesObject.ToXML(xml);

            OMSAssociation extensionsObject = new OMSAssociation("Extensions");
            foreach (OMSExtension extension in Extensions.Values)
            {
                extensionsObject.Objects.Add(extension);
            }

            extensionsObject.ToXML(xml);

            xml.WriteEndElement();

            return sw.ToString();

        }

        /// <summary>
        /// Used for objects nested inside another object's output. Because keys ignore case, an
        /// object built as new OMSObject("User", "42") matches "id" here and writes &lt;User
        /// Objref="42"&gt; instead of its full attribute list. Associations, properties and
        /// extensions are written either way.
        /// </summary>
        internal void ToXML(XmlTextWriter xml)
        {
            xml.WriteStartElement(m_ClassName);

            if (Attributes.ContainsKey("id"))
            {
                xml.WriteAttributeString("Objref", Attributes["id"]);
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in Attributes)
                {
                    xml.WriteAttributeString(pair.Key, pair.Value);
                }
            }

            foreach (OMSAssociation associationObject in Associations.Values)
            {
                associationObject.ToXML(xml);
            }

            OMSAssociation propertiesObject = new OMSAssociation("Properties");
            foreach (OMSProperty property in Properties.Values)
            {
                propertiesObject.Objects.Add(property);
            }

            propertiesObject.ToXML(xml);

            OMSAssociation extensionsObject = new OMSAssociation("Extensions");
            foreach (OMSExtension extension in Extensions.Values)
            {
                extensionsObject.Objects.Add(extension);
            }

            extensionsObject.ToXML(xml);

            xml.WriteEndElement();
        }

        // Returns null if the path points to a node that doesn't exist.
        public string GetAttributeFromPath(string path)
        {
            // Null and empty paths are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // We can delimit with backslashes (like a file path) or with forward slashes (like a URL)
            string[] parts = path.Split(new char[] { '\\', '/' });

            // thing is the object being walked and association the collection chosen by the
            // previous even-indexed part; an odd-indexed part always selects an object from that
            // association.
            OMSObject thing = this;
            OMSAssociation association = null;

            int count = 0;
            foreach (String part in parts)
            {
                // If this is the last element in the parts array,
                // we're evaluating the last part now.
                if (count == parts.Length - 1)
                {
                    return thing.Attributes.ContainsKey(part)
                               ? thing.Attributes[part]
                               : null;
                }

                // The count can point us at a property or a extension
                // or a thing. We don't care which

                if (count % 2 == 0)
                {
                    switch (part)
                    {
                        // The part after "Properties" names the property, and its ToString is
                        // returned at once, so any parts after it are ignored. For example,
                        // "Properties/Color" returns Properties["Color"].ToString(). This case is
                        // reached only when another part follows, because a last part is always
                        // treated as an attribute name.
                        case "Properties":
                            if (thing.Properties.Count == 0)
                            {
                                return null;
                            }
                            if (!thing.Properties.ContainsKey(parts[count + 1]))
                            {
                                return null;
                            }
                            return thing.Properties[parts[count + 1]].ToString();

                        // Same as Properties, but returns the extension's Value attribute.
                        case "Extensions":
                            if (thing.Extensions.Count == 0)
                            {
                                return null;
                            }
                            if (!thing.Extensions.ContainsKey(parts[count + 1]))
                            {
                                return null;
                            }
                            return thing.Extensions[parts[count + 1]].Value;

                        default:
                            if (!thing.Associations.ContainsKey(part))
                            {
                                return null;
                            }
                            association = thing.Associations[part];
                            break;
                    }
                }
                else
                {
                    // Splitting on '=' gives one element for a plain selector and two for a
                    // key=value selector. A part holding more than one '=' falls to the default
                    // case and yields null.
                    string[] elements = part.Split(new[] { '=' });

                    switch (elements.Length)
                    {
                        case 1:
                            // The wildcard is accepted only when the association holds exactly one
                            // object; with zero or several it yields null.
                            if (part == "*")
                            {
                                if (association.Objects.Count != 1)
                                {
                                    return null;
                                }
                                thing = association.Objects[0];
                            }
                            else
                            {
                                bool found = false;
                                for (int i = 0; i < association.Objects.Count; i++)
                                {
                                    // The name match ignores case. For a non-empty part, an object
                                    // with no name fails the first test, and the && stops before
                                    // ToUpperInvariant is called on it. The first matching object
                                    // wins.
                                    if (string.IsNullOrEmpty(association.Objects[i].Name) == string.IsNullOrEmpty(part)
                                        && association.Objects[i].Name.ToUpperInvariant() == part.ToUpperInvariant())
                                    {
                                        found = true;
                                        thing = association.Objects[i];
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    return null;
                                }
                            }

                            break;

                        case 2:
                            switch (elements[0].ToUpperInvariant())
                            {
                                // "Class=X" also requires exactly one object, and its class name
                                // must equal X ignoring case. Any other key before '=' yields
                                // null.
                                case "CLASS":
                                    if (association.Objects.Count != 1)
                                    {
                                        return null;
                                    }
                                    thing = association.Objects[0];
                                    if (thing.ClassName.ToUpperInvariant() !=
                                        elements[1].ToUpperInvariant())
                                    {
                                        return null;
                                    }

                                    break;

                                default:
                                    return null;
                            }
                            break;
                        default:
                            return null;
                    }
                }
                count++;
            }

            return null;
        }

        #region Accessors

        public string Name
        {
            get
            {
                // Returns null rather than throwing when no Name attribute was ever set.
                return Attributes.ContainsKey("Name")
                                ? Attributes["Name"]
                                : null;
            }
            set
            {
                // Setting goes through AddAttribute, so it replaces an existing Name and takes
                // part in string caching.
                AddAttribute("Name", value);
            }
        }

        public string ClassName
        {
            get
            {
                return m_ClassName;
            }
        }

        public string ID
        {
            get
            {
                // Read-only here; it can be set through the constructor or through
                // AddAttribute("Id", ...).
                return Attributes.ContainsKey("Id")
                                ? Attributes["Id"]
                                : null;
            }
        }

        /// <summary>
        /// One static instance is shared by every object whose own attribute dictionary is still
        /// null.
        /// </summary>
        private static EmptyOMSDictionary<string, string> s_EmptyAttributes = new EmptyOMSDictionary<string, string>();
        public OMSDictionary<string, string> Attributes
        {
            get
            {
                return m_Attributes ?? s_EmptyAttributes;
            }
        }

        /// <summary>
        /// Null while caching is off. When on, each distinct string is stored as both key and
        /// value, so keys and values share one table, and an equal string seen later is swapped for
        /// the first stored instance.
        /// </summary>
        private static Dictionary<string, string> s_cachedAttributeKeysAndValues;

        /// <summary>
        /// Adding an existing key replaces its value but keeps the stored key. After
        /// AddAttribute("Name", "a") and then AddAttribute("name", "b"), the dictionary holds one
        /// entry, "Name" = "b".
        /// </summary>
        public void AddAttribute(string key, string attribute)
        {
            if (m_Attributes == null)
            {
                m_Attributes = new OMSDictionary<string, string>();
            }

            // Only cache the attribute keys and values for OMSObjects.
            // Exclude the OMSObject subclasses that would have all unique
            // values like Path and Name. So really only cache attributes
            // mutable by the user, like class name, id, when converted
            // to an Embedded Cast string
            if (s_cachedAttributeKeysAndValues != null)
            {
                if (!s_cachedAttributeKeysAndValues.ContainsKey(key))
                {
                    s_cachedAttributeKeysAndValues[key] = key;
                }
                else
                {
                    key = s_cachedAttributeKeysAndValues[key];
                }

                if (!s_cachedAttributeKeysAndValues.ContainsKey(attribute))
                {
                    s_cachedAttributeKeysAndValues[attribute] = attribute;
                }
                else
                {
                    attribute = s_cachedAttributeKeysAndValues[attribute];
                }
            }

            // AddInternal assigns through the indexer, so duplicate keys overwrite instead of
            // throwing.
            m_Attributes.AddInternal(key, attribute);
        }

        /// <summary>
        /// SORE-10008: Start caching the attribute key/value strings to conserve memory.
        /// Trades memory usage for a bit slower performance.
        /// </summary>
        public static void StartAttributeKeyValueCaching()
        {
            // Clearing first discards any earlier table, so each start begins with an empty cache.
            ClearAttributeKeyValueCaching();
            s_cachedAttributeKeysAndValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Clears the attribute keys and values cached by StartAttributeKeyValueCaching.
        /// </summary>
        public static void ClearAttributeKeyValueCaching()
        {
            // After this, AddAttribute stops swapping strings; strings already stored in objects
            // stay as they are.
            if (s_cachedAttributeKeysAndValues != null)
            {
                s_cachedAttributeKeysAndValues.Clear();
                s_cachedAttributeKeysAndValues = null;
            }
        }

        private static EmptyOMSDictionary<string, OMSAssociation> s_EmptyAssociations = new EmptyOMSDictionary<string, OMSAssociation>();
        public OMSDictionary<string, OMSAssociation> Associations
        {
            get
            {
                return m_Associations ?? s_EmptyAssociations;
            }
        }

        /// <summary>
        /// The dictionary is created lazily, and a repeated key replaces the earlier association.
        /// </summary>
        public void AddAssociation(string key, OMSAssociation association)
        {
            if (m_Associations == null)
            {
                m_Associations = new OMSDictionary<string, OMSAssociation>();
            }

            m_Associations.AddInternal(key, association);
        }

        private static EmptyOMSDictionary<string, OMSProperty> s_EmptyProperties = new EmptyOMSDictionary<string, OMSProperty>();
        public OMSDictionary<string, OMSProperty> Properties
        {
            get
            {
                return m_Properties ?? s_EmptyProperties;
            }
        }

        /// <summary>
        /// The dictionary is created lazily, and a repeated key replaces the earlier property.
        /// </summary>
        public void AddProperty(string key, OMSProperty property)
        {
            if (m_Properties == null)
            {
                m_Properties = new OMSDictionary<string, OMSProperty>();
            }

            m_Properties.AddInternal(key, property);
        }

        private static EmptyOMSDictionary<string, OMSExtension> s_EmptyExtensions = new EmptyOMSDictionary<string, OMSExtension>();
        public OMSDictionary<string, OMSExtension> Extensions
        {
            get
            {
                return m_Extensions ?? s_EmptyExtensions;
            }
        }


        /// <summary>
        /// The dictionary is created lazily, and a repeated key replaces the earlier extension.
        /// </summary>
        public void AddExtension(string key, OMSExtension extension)
        {
            if (m_Extensions == null)
            {
                m_Extensions = new OMSDictionary<string, OMSExtension>();
            }

            m_Extensions.AddInternal(key, extension);
        }

        #endregion Accessors

        #region Parsing

        private void ExtractAssociations(XmlNodeList childNodes)
        {
            foreach (XmlNode node in childNodes)
            {
                switch (node.Name)
                {
                    // An "Objects" node is only a wrapper; its children are parsed as if they were
                    // direct children of this object.
                    case "Objects":
                        if (!node.HasChildNodes) continue;
                        ExtractAssociations(node.ChildNodes);
                        continue;
                    case "Properties":
                        if (!node.HasChildNodes) continue;
                        ExtractProperties(node.ChildNodes);
                        continue;
                    case "Extensions":
                        if (!node.HasChildNodes) continue;
                        ExtractExtensions(node.ChildNodes);
                        continue;
                }

                // Any other child becomes an association, kept under its Name only if it holds at
                // least one object. If two associations share a name, the later one replaces the
                // earlier.
                OMSAssociation association = new OMSAssociation(node);
                if (association.Objects.Count > 0)
                {
                    AddAssociation(association.Name, association);
                }
            }
        }

        private void ExtractProperties(XmlNodeList childNodes)
        {
            foreach (XmlNode node in childNodes)
            {
                // Each child is keyed by its PropertyName, so a repeated name keeps only the last
                // property.
                OMSProperty property = new OMSProperty(node);
                AddProperty(property.PropertyName, property);
            }
        }

        private void ExtractExtensions(XmlNodeList childNodes)
        {
            foreach (XmlNode node in childNodes)
            {
                // Each child is keyed by its Name attribute, so a repeated name keeps only the
                // last extension.
                OMSExtension extension = new OMSExtension(node);
                AddExtension(extension.Name, extension);
            }
        }
        #endregion Parsing

    }

    /// <summary>
    /// Summary description for OMSExtension.
    /// </summary>   
    public class OMSExtension : OMSObject
    {

        /// <summary>
        /// Built by hand, an extension always has the class name "Extension" and exactly the Name
        /// and Value attributes.
        /// </summary>
        public OMSExtension(string name, string value)
        : base("Extension")
        {
            AddAttribute("Name", name);
            AddAttribute("Value", value);
        }

        /// <summary>
        /// When parsed, the class name comes from the element name instead of being fixed to
        /// "Extension".
        /// </summary>
        internal OMSExtension(XmlNode node)
            : base(node)
        {
        }

        /// <summary>
        /// Returns the Value attribute, which is null when that attribute is absent.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        #region Accessors

        public string Value
        {
            get
            {
                return Attributes.ContainsKey("Value")
                                ? Attributes["Value"]
                                : null;
            }
        }

        #endregion Accessors

    }

    /// <summary>
    /// Summary description for OMSDictionary.
    /// Doesn't support Removes.
    /// </summary>
    public class OMSDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// A static field in a generic class, so each closed dictionary type gets its own logger
        /// field.
        /// </summary>
        protected static readonly ILog s_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The comparer is taken once, at construction, so a dictionary keeps the culture that was
        /// current then. The cast through object only succeeds when TKey is string, because the
        /// comparer is a StringComparer.
        /// </summary>
        public OMSDictionary()
            : base((IEqualityComparer<TKey>)(object)ComparerProvider.KeyComparer)
        {

        }

        /// <summary>
        /// Uses the indexer setter, so it adds a new key or silently replaces an existing value.
        /// </summary>
        public void AddInternal(TKey key, TValue value)
        {
            base[key] = value;
        }

        /// <remarks>
        /// This is pretty pointless since this indexer only hides the base one with "new".
        /// If a user has a reference to this class, std dictionary functionality is used.
        /// </remarks>
        public new TValue this[TKey key]
        {
            // Get-only, so code holding an OMSDictionary reference cannot assign through the
            // indexer and uses AddInternal instead. A missing key throws KeyNotFoundException,
            // which is why callers test ContainsKey first.
            get
            {
                return base[key];
            }
        }
    }

    /// <summary>
    /// Summary description for EmptyOMSDictionary.
    /// Doesn't support Removes.
    /// </summary>
    public class EmptyOMSDictionary<TKey, TValue> : OMSDictionary<TKey, TValue>
    {
        /// <summary>
        /// Hides the base Add: the pair is logged with its key and dropped without throwing.
        /// </summary>
        public new void Add(TKey key, TValue value)
        {
            string message = "Can't add to an EmptyOMSDictionary. Key = " + key;
            s_Logger.Error(message);
        }
    }

    /// <summary>
    /// Handles setting and making sure we use the correct key comparer for the current thread culture.
    /// 
    /// </summary>
    internal static class ComparerProvider
    {
        /// <summary>
        /// Shared by all threads, so every access to it is made under a lock on the dictionary
        /// itself.
        /// </summary>
        private static Dictionary<CultureInfo, StringComparer> s_keyComparers = new Dictionary<CultureInfo, StringComparer>();

        /// <summary>
        /// We need a comparer for the "current" culture that is NOT an invariant culture comparer. 
        /// This block ensures that we use cached comparers, one per culture.
        /// </summary>
        internal static StringComparer KeyComparer
        {
            get
            {
                StringComparer retVal = null;
                // Read once before the lock so that the lookup and the stored entry use the same
                // culture.
                var currentCultureInfo = CultureInfo.CurrentCulture;
                lock (s_keyComparers)
                {
                    // The first request for a culture creates and stores its comparer. Later
                    // requests under that culture get the same instance, which compares strings by
                    // that culture's case rules.
                    if (!s_keyComparers.TryGetValue(currentCultureInfo, out retVal))
                    {
                        // cache comparer and return for this culture.
                        retVal = StringComparer.CurrentCultureIgnoreCase;
                        s_keyComparers[currentCultureInfo] = retVal;
                    }
                }

                return retVal;
            }
        }
    }

}
