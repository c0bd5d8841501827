/*
 * Rebuilds object graphs from XML elements. GetObject first looks in the session cache under class
 * plus iid and takes the concrete type from the "class" attribute. It then sends strings,
 * primitives and complex types to their own builders. CreateComplex handles StringDictionary,
 * arrays, DateTime and TimeSpan, and passes every other type to CreateCustom. CreateCustom builds
 * marked types through a parameterless constructor and fills their properties recursively from
 * child elements. Addressable results are cached under class plus iid and Durable ones under the
 * full name alone, so later decodes can reuse them.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.RMP {
    /// <summary>
    /// The Decoder deserializes objects from XML.
    /// </summary>
    public static class Decoder {

        /// <summary>
        /// Gets an object from XML.
        /// </summary>
        /// <param name="xml">The XML containing an Object element.</param>
        /// <returns>An object.</returns>
        public static object GetObject(string xml) {

            // Make sure that null is not passed here
            if (String.IsNullOrEmpty(xml))
                throw new ArgumentNullException("xml");

            // Parse errors propagate to the caller. The parsed element goes through the internal
            // overload, which resolves the type from its class attribute.
            return GetObject(XElement.Parse(xml));
        }

        /// <summary>
        /// This is the top-level method for decoding object hierarchies.
        /// </summary>
        /// <paramref name="type">The type of the object to get</paramref>
        /// <paramref name="xml">The XML containing an Object element </paramref>
        /// <returns>An object</returns>
        public static object GetObject(Type type, XElement xml, ISession iS = null, bool fMustExist = false) {

            // Check cache
            if (xml.Attribute("iid") != null) {

                // Example class key: DCE.CU.Pad@AmLV7g==
                string classAndIID = xml.Attribute("class").Value + xml.Attribute("iid").Value;
                // The fallback session is kept in iS, so CreateComplex receives it too; without an
                // iid, iS stays as passed.
                iS = (iS != null) ? iS : Util.CurrentSession;
                // The key matches the one CreateCustom stores for Addressable types (FullName +
                // iid), provided the class attribute equals the type's full name.
                object o = iS.GetCachedObject(classAndIID);
                // fMustExist only matters for elements that carry an iid; a cache miss then throws
                // instead of decoding a fresh object.
                if ((o == null) && (fMustExist == true)) {
                    throw new InvalidOperationException(String.Format("Object not found: {0}", classAndIID));
                }

                if (o != null)
                    return o;
            }

            // Get the actual class type
            if ((xml.Attribute("class") != null) && (xml.Attribute("class").Value != type.FullName)) {
                // A class attribute naming a different type overrides the caller's type, for
                // example a property declared as a base type holding a derived instance.
                type = Common.GetType(xml);
            }

            // Determine if FullName is a .Net primitive, including non-remotable types like System.Object
            if (type.FullName == "System.String")
                return xml.Value;
            else if (type.IsPrimitive)
                return CreatePrimitive(type, xml);
            else
                return CreateComplex(type, xml, iS);
        }

        /// <summary>
        /// This is the legacy method for decoding object hierarchies detached from server context.
        /// </summary>
        /// <param name="xml">The XML containing an Object element.</param>
        /// <param name="type">An optional type if known.</param>
        /// <param name="fMustExist">true if an exception is thrown if the object hierarchy is missing</param>
        /// <returns></returns>
        internal static object GetObject(XElement xml, Type type = null, bool fMustExist = false) {

            if (xml == null)
                throw new ArgumentNullException("xml");

            if (type == null) {
                // Without a caller-supplied type, the element must carry a class attribute, or
                // Common.GetType fails.
                type = Common.GetType(xml);
            }

            // No session is passed, so any cache lookup uses Util.CurrentSession.
            return GetObject(type, xml, null, fMustExist);
        }

        /// <summary>
        /// Numeric parsing uses the invariant culture, so "1.5" reads the same under any thread
        /// culture; other primitives such as IntPtr reach the default case and throw.
        /// </summary>
        private static object CreatePrimitive(Type type, XElement xml) {
            switch (type.FullName) {
                case "System.Boolean":
                    return Boolean.Parse(xml.Value);
                case "System.Byte":
                    return Byte.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.SByte":
                    return SByte.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.Int16":
                    return Int16.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.UInt16":
                    return UInt16.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.Int32":
                    return Int32.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.UInt32":
                    return UInt32.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.Int64":
                    return Int64.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.UInt64":
                    return UInt64.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.Char":
                    return Char.Parse(xml.Value);
                case "System.Double":
                    return Double.Parse(xml.Value, CultureInfo.InvariantCulture);
                case "System.Single":
                    return Single.Parse(xml.Value, CultureInfo.InvariantCulture);
                default:
                    throw new InvalidOperationException(String.Format("Type is not supported in Decoder.CreateSimple: {0}", type.FullName));
            }
        }

        private static object CreateComplex(Type type, XElement xml, ISession iS) {
            // This public parameterless constructor is used only by the early returns and by the
            // StringDictionary case.
            var ci = type.GetConstructor(Type.EmptyTypes);

            Type baseType = type.BaseType;
            // A type without a base type is returned as a fresh instance, with none of its XML
            // applied.
            if (baseType == null)
                return ci.Invoke(null);

            // Do not decode nonremotable embedded base types
            if ((baseType.Name == "SystemException") || (baseType.Name == "IOException"))
                return ci.Invoke(null);

            // Dispatch is by full name; enums and application types fall through to CreateCustom.
            switch (type.FullName) {
                case "System.Collections.Specialized.StringDictionary":
                    return CreateStringDictionary(ci, xml);

                // For an untyped array, each child's own class attribute decides the element type.
                case "System.Array":
                    return CreateArray(xml);

                case "System.String[]":
                    return CreateArray(xml, typeof(String));

                case "System.DateTime":
                    return DateTime.Parse(xml.Value, CultureInfo.InvariantCulture);

                case "System.TimeSpan":
                    return TimeSpan.Parse(xml.Value, CultureInfo.InvariantCulture);

                default:
                    return CreateCustom(type, xml, iS);
            }
        }

        private static object CreateEnum(Type type, XElement arg) {
            // Matching is case-insensitive, so "red" parses to a member named Red.
            return Enum.Parse(type, arg.Value, true);
        }

        private static object CreateStringDictionary(ConstructorInfo ci, XElement arg) {

            StringDictionary sd = ci.Invoke(RMP.ReflectionHelpers.EmptyTypes) as StringDictionary;
            foreach (var element in arg.Elements()) {
                // Each child supplies key and value attributes; StringDictionary keys are
                // case-insensitive, and Add throws on a repeated key.
                sd.Add(element.Attribute("key").Value, element.Attribute("value").Value);
            }

            return sd;
        }

        private static object CreateArray(XElement arg, Type elementType = null) {
            Array a = null;
            int count = 0;

            XAttribute saveClassAttr = null;
            XAttribute saveDllAttr = null;

            foreach (var element in arg.Elements()) {
                // Only the first child needs class and dll attributes. Later children receive
                // copies so the internal GetObject can resolve their type. This changes the
                // caller's XML tree, and adding a null attribute is ignored.
                if (count > 0) {

                    // Propogate attributes down element chain until we reach end
                    element.Add(saveClassAttr);
                    element.Add(saveDllAttr);
                }

                // Unprimed subsequent elements of array
                object o = GetObject(element, elementType);

                if (a == null) {
                    // The array length is the child count, and the element type is the runtime
                    // type of the first decoded value. For example, three children whose first
                    // decodes to Int32 give an int[3], and later values must be assignable to it.
                    // With no children, the result is null.
                    a = Array.CreateInstance(o.GetType(), arg.Elements().Count());
                    saveClassAttr = element.Attribute("class");
                    saveDllAttr = element.Attribute("dll");
                }

                a.SetValue(o, count++);
            }

            return a;
        }

        private static object CreateCustom(Type type, XElement arg, ISession iS) {
            // An element with no children, no attributes and no text decodes to null.
            if ((arg.HasElements == false) && (arg.HasAttributes == false) && String.IsNullOrEmpty(arg.Value))
                return null;

            // The check counts inherited attributes, so Durable, Transferable and Addressable also
            // qualify because they derive from Remotable.
            if (Common.IsRemotable(type) == false) {
                throw new InvalidOperationException(String.Format("Class is not remotable: {0}", type.FullName));
            }

            if (type.IsEnum) {
                return CreateEnum(type, arg);
            }

            iS = (iS != null) ? iS : Util.CurrentSession;
            // This lookup by full name alone finds the Durable instances cached below, so a
            // Durable type decodes to one shared instance per session.
            var o = iS.GetCachedObject(type.FullName);
            if (o != null)
                return o;

            // Get default constructor
            var ci = RMP.ReflectionHelpers.GetDefaultConstructorFromAnyScope(type);
            if (ci == null) {
                throw new InvalidOperationException(String.Format("Class must have zero argument constructor: {0}", type.FullName));
            }

            o = ci.Invoke(RMP.ReflectionHelpers.EmptyTypes);

            // Hydrate
            if (arg.HasElements) {

                // Recursive call for each element.
                foreach (var element in arg.Elements()) {

                    // Assign Property value
                    var pi = RMP.ReflectionHelpers.GetProperty(type, element.Name.LocalName);
                    // Each child element must name a public property of the type.
                    if (pi == null)
                        throw new ArgumentException(String.Format("Class {0} does not contain public property: {1}", type.FullName, element.Name.LocalName), "arg");

                    // Set recursive object
                    object arg2 = GetObject(pi.PropertyType, element, iS);
                    pi.SetValue(o, arg2, null);
                }
            }

            // The do/while(false) lets break skip the Durable branch. Addressable derives from
            // Durable, so an Addressable type would otherwise also be cached under its full name.
            do {
                if (Common.IsAddressable(type)) {

                    // Create invoker here
                    RemoteObject ro = o as RemoteObject;
                    // The session object is cast to RemoteObject to borrow its RemoteCall, so here
                    // it must be a RemoteObject.
                    ro.RemoteCall = ((RemoteObject)(object)iS).RemoteCall;

                    // Addressable elements must carry an iid. The object is cached in
                    // Util.CurrentSession, which may differ from iS.
                    string iid = arg.Attribute("iid").Value;
                    ro.IID = iid;

                    // Add remote object to current session cache
                    Util.CurrentSession.AddCachedObject(type.FullName + iid, o);
                    break;
                }

                // Cache singleton replaces itself with actual singleton instance
                if (Common.IsDurable(type)) {
                    Util.CurrentSession.AddCachedObject(type.FullName, o);
                }
            }
            while (false);

            return o;
        }
    }
}
