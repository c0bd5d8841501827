using System;
using System.Reflection;
using System.Xml.Linq;
using System.Linq;

namespace GARRETRA.EC.Utilities.RMP {

/// <summary>Invokes class methods as parsed from an XML string.</summary>
public static class Invoker {

	/// <summary>Calls the method specified in the command string.</summary>
	/// <param name="xml">The complete XML command document to process.</param>
	/// <returns>The serialized result of the method call.</returns>
	public static string CallMethod(string xml) {

		XElement call = XElement.Parse(xml);
		Type classType = TypeLoader.GetType(call.Attribute("class").Value);
        if (!Common.IsRemotable(classType))
            throw new InvalidOperationException(String.Format("Class is not remotable: {0}", classType.FullName));

		return CallMethod(classType, call);
	}

	/// <summary>Calls the method specified in the command string.</summary>
	/// <param name="targetType">The class type instance.</param>
	/// <param name="call">The call element for the class method.</param>
	/// <returns>The serialized result of the method call.</returns>
	public static string CallMethod(Type targetType, XElement call) {

		// Get call interface to the method
		MethodInfo mpfi = ReflectionHelpers.GetMethodPFI(targetType, call.Attribute("method").Value);
        if (!Common.IsCallable(mpfi))
            throw new InvalidOperationException(String.Format("Method is not remotable: {0}", mpfi.Name));

		// Copy the element so we can decode the target object.  Remove child nodes, keep tag attributes.
		XElement element = new XElement (call);
		element.RemoveNodes();	// Remove the method call params so we decode the object, not those!
		object input = Decoder.GetObject(element, null, true);

		// Get information about parameters requested by the method
		ParameterInfo[] parameters = mpfi.GetParameters();
		
		object[] values = (object[]) Array.CreateInstance(typeof(object), parameters.Length);
		int iposition = 0;

		foreach (ParameterInfo pi in parameters) {

			XElement part = call.Element(pi.Name);

			if (!pi.IsOptional && part == null)
				throw new ArgumentException(String.Format("Required argument is missing: {0}", pi.Name), "call");

			if (part != null) {	// it will be null if the method parameter has no input
				part.Add(new XAttribute("class", pi.ParameterType.FullName));  // type info for the container type, also needed in the encoding
				object argument = Decoder.GetObject(pi.ParameterType, part, null, false);			
				values.SetValue(argument, iposition++);
            }
			else
				values.SetValue(pi.DefaultValue, iposition++);

		}

		// Call the method
		object result = mpfi.Invoke(input, values);

		// Return the result as an XML string
		return Encoder.Convert(result, true);

	}

	/// <summary>Gets the method name from an Xml method call string.</summary>
	/// <param name="xml">The input XML passed from the client to the server.</param>
	/// <returns>The name of the method.</returns>
	public static string GetMethodName(string xml) {

		XElement callInput = XElement.Parse(xml);
		return callInput.Attribute("method").Value;
	}
}
}
