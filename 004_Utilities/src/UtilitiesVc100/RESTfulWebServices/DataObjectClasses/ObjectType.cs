using System;
using System.Globalization;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	/// <summary>
	///   An object type ID <c>enumeration</c> to object type name <c>string</c> mapping that represents
	///     the standard object (content) types defined for Web Infrastructure Platform subsystems.
	/// </summary>
	/// <remarks>
	///   <para>
	///     Specific <c>ObjectTypeId</c> enumeration values correspond to specific REST services for the
	///       retrieval of, or operations on, related data objects.  See Web Infrastructure Platform documentation for
	///       a list of the standard REST services related to the various object type values defined in an <c>ObjectTypeId</c>
	///       enumeration.
	///   </para>
	/// </remarks>
	public class ObjectType
	{
		private long objectTypeId;
		private string name;

		internal ObjectType(XElement commonTypeXmlElement)
		{
			foreach (var subElement in commonTypeXmlElement.Descendants())
			{
				var subElementName = subElement.Name.LocalName;

				switch (subElementName)
				{
					case "id" :
						objectTypeId = Int64.Parse(subElement.FirstNode.ToString(),
							CultureInfo.InvariantCulture);
						break;
					case "name" :
						name = Util.UnescapeXML(subElement.FirstNode.ToString());
						break;
				}
			}
		}

		/// <summary>
		///   Get the ID of this <c>ObjectType</c>.
		/// </summary>
		public long ID { get { return objectTypeId; } }

		/// <summary>
		///   Get the name of this <c>ObjectType</c>.
		/// </summary>
		public string Name { get { return name; } }

		/// <summary>
		///   Returns a string that represents the current <c>ObjectType</c>.
		/// </summary>
		/// <returns>>A string that represents the current <c>ObjectType</c>.</returns>
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture,
				"<ObjectType: id={0}, name={1}>", objectTypeId, name);
		}
	}
}
