using System;
using System.Reflection;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace GARRETRA.EC.Utilities.RMP {
/// <summary>Encodes (serializes) .NET classes and CLR objects to XML.</summary>
/// <remarks>
/// <para>The Encoder class implements a simple recursive algorithm that traverses the class or
/// object hierarchy serializing the top node, and then each node's value, until
/// it has constructed the unique XML text.  Custom classes will be encoded in the same way, 
/// though since the class information is not available to the Encoder like
/// standard classes are, we return the XML in a special format.  This format contains
/// information about the class, so that the resulting XML may be read by the decoder.
/// It will then be able to decode nested custom types.</para>
/// 
/// <para>We can mark the returned encoded objects with their class info, so that the
/// decoding is (eventually) able to restore them based on their type and value.
/// To allow clients to call a method with the encoded data, we pass the class type
/// as an attribute and have the receiver call a corresponding decoding method
/// to retrieve the parameters.</para>
/// </remarks>
public static class Encoder {

	/// <summary>Converts a property into an XElement for encoding.</summary>
	/// <param name="pi">The PropertyInfo object to convert.</param>
	/// <param name="target">The object to retrieve the property from.</param>
	/// <returns>An XElement containing the converted property.</returns>
	public static object Convert(PropertyInfo pi, object target) {

		object val = pi.GetValue(target, null);
		if (Common.IsStandard(pi.PropertyType))
			return Convert(pi.PropertyType, val);

		return ConvertCustom(pi.PropertyType , val);
	}

	/// <summary>Converts an object into Xml text for encoding.</summary>
	/// <param name="input">The object to convert.</param>
	/// <param name="fAddTypeInfo">If true, the object's type is added to the resultant XML.</param>
	/// <param name="fAddClassTag">If true, the object is wrapped in a "Object" element.</param>
	/// <returns>The Xml representing the converted object.</returns>
	public static string Convert(object input, 
		bool fAddTypeInfo = true, bool fAddClassTag = true, string tagName = "Object") {

		// A null input yields null rather than an empty element; the array loop writes an empty
		// Object element for null items instead of calling this.
		if (input == null) return null;

		Type type = input.GetType();
		// Every array reports its class as System.Array, so the element type is not recorded here;
		// only the first item of the array carries its own class info.
		string typeName = type.IsArray ? typeof(Array).FullName : type.FullName;

		XElement element = new XElement(tagName);

		// Add the class info if requested
		if (fAddTypeInfo) {

			element.Add(new XAttribute("class", typeName));
            if (Common.IsAddressable(type))
            {
                RemoteObject ro = input as RemoteObject;
                element.Add(new XAttribute("iid", ro.IID));
                ISession session = Util.CurrentSession;
                // The cache key is the class name followed directly by the IID, so class "A.B"
                // with IID 5 gives "A.B5".
                session.AddCachedObject(typeName + ro.IID, input);
            }
		}

        if (Common.IsStandard(type))
        {
        	// If a standard type, add the converted object
        	element.Add(Convert(type, input));
		}
		else {
			// If custom type, add the type assembly info if requested.  It is needed on the client.
			// We encode it with the type, so the client can load it prior to deserialization
			if (fAddTypeInfo) {
				string name = ReflectionHelpers.GetAssembly(type).FullName;
				element.Add(new XAttribute("dll", name.Substring(0, name.IndexOf(','))));
			}

			// Now add the custom object
			element.Add(ConvertCustom(type , input));
		}

		// If the caller wants the .Value only, we should return that.
		// For example, a string would convert to a Value, but our XML wraps it in Object tags.
		// We return the .Value in this case, otherwise return the XML.
		if (fAddClassTag || element.HasElements)
			return element.ToString();

		// With no class tag and no child elements, only the text is returned, and any class or iid
		// attributes added above are lost.
		return element.Value;
	}

	/// <summary>Converts an object into an XObject that can be seen an used by XLinq.</summary>
	/// <param name="type">The object's type.</param>
	/// <param name="input">The object, whose value will be converted.</param>
	/// <returns>A XObject containing the converted object.</returns>
	static object Convert(Type type, object input) {

		// Handle special cases
		if (type.FullName == "System.TimeSpan")
			return ((TimeSpan) input).ToString();

		// TimeSpan is tested above because it is also a value type; returned raw, LINQ to XML
		// would write an ISO duration such as "PT1H" instead of "01:00:00".
		if (ReflectionHelpers.IsValueType(type))
			return input;

		if (ReflectionHelpers.IsEnum(type))
			return input.ToString();

        if (input is string)
			return input;


		return ConvertComplex(type, input);
	}

	/// <summary>Converts a complex .NET type.</summary>
	/// <param name="type">The object's type.</param>
	/// <param name="input">The actual object, which will be converted.</param>
	/// <returns>An XElement containing the converted value.</returns>
	static object ConvertComplex(Type type, object input) {

        if (input == null) return input;

		// Handle arrays, which are seen as System.Array
		if (type.IsArray) {
			Array arrays = input as Array;
			List<XElement> result = new List<XElement>();

			// Add the item type info for the first item only
			bool fFirst = true;

			foreach (object item in arrays) {
				// Without this parse step, we can't add more than one!
				result.Add(
					item == null ? new XElement("Object") :
					XElement.Parse( Convert(item, fFirst) )
					);
				// From the second item on, Convert runs with type info off, so those items get no
				// class, dll or iid attribute, and addressable items among them are not cached in
				// the session.
				fFirst = false;
			}
			return result;
		}
		else
            if (!Common.IsStandard(type))
				return ConvertCustom(type, input);

		// Complex system objects can't be interpreted, since we don't have our Get
		// and Set methods available to us.  Return null here.
		if (ReflectionHelpers.IsSubclassOf(type, Type.GetType("System.SystemException")))
			return null;

		string s = type.FullName;
        switch (s)
        {
        case "System.Collections.Specialized.StringDictionary":
        {
            System.Collections.Specialized.StringDictionary value = input as System.Collections.Specialized.StringDictionary;
			List<XElement> temp = new List<XElement>();
            foreach (string key in value.Keys)
            {
				temp.Add(new XElement("Entry", 
					new XAttribute("key", key),
					new XAttribute("value", value[key])
					));
            }
            return temp;
        }
		default:
			return ConvertStandard(type, input);
		}
	}

	/// <summary>Returns the properties as a standard XElement.</summary>
	/// <param name="type">The objects's type.</param>
	/// <param name="input">The objects, whose value will be converted.</param>
	/// <returns>An XElement containing the converted object.</returns>
	static object ConvertStandard(Type type, object input) {

		// The query is deferred, so the property getters run only when the caller adds the result
		// to an element.
		var props = from pi in ReflectionHelpers.GetProperties(type)
					select new XElement(pi.Name, 
						input == null ? null :
						Convert(pi.PropertyType, pi.GetValue(input, null)));

		return props;
	}

	/// <summary>Returns a custom .NET type.</summary>
	/// <param name="type">The objects's type.</param>
	/// <param name="input">The object containing the value to use.</param>
	/// <returns>An XElement containing the converted object.</returns>
	static object ConvertCustom(Type type, object input) {

		if (input == null)
			return null;

		// Inspect the object for read/write property names and their values
		if (ReflectionHelpers.IsEnum(type))
			return input.ToString();

		// The getters also run later here, when the sequence is enumerated.
		var properties = from pi in ReflectionHelpers.GetProperties(type).Where(pi => Common.IsCallable(pi))
						 select ConvertProperty( pi.Name, pi.PropertyType , pi.GetValue(input, null));
		return properties;
	}

	/// <summary>Converts the specified property.</summary>
	/// <param name="propertyName">The name of the property.</param>
	/// <param name="propertyType">The type of the property.</param>
	/// <param name="value">The encoded value.</param>
	/// <returns>An XElement containing the converted property.</returns>
	/// <remarks>The value may or may in fact be a different type than the type for the property,
	/// so we need to check this and handle it accordingly.
	/// </remarks>
	static XElement ConvertProperty(string propertyName, Type propertyType, object value) {

		// A null value falls back to the declared type and always takes the simple branch.
		Type actualType = value != null ? value.GetType() : propertyType;

		// The runtime type differs from the declared one, for example a subclass or a value held
		// in an object property, so the full type info is written under the property name.
		if (actualType != propertyType ) // handles complex property types
			// Recursion, we have a complex (not simple or primitive) object to serialize
			return XElement.Parse(
				Convert(value, true, true, propertyName)	// Add the class info tag, need the full type for complex types
				);
		else
			// Simple or array object conversion
			return new XElement(propertyName, Convert(propertyType, value));
	}

}
}
