using System;
using System.Globalization;

using GARRETRA.EC.GARRETRAWebExtensions;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	/// <summary>
	///   An object that can be referenced using a pair of object type id and object id.
	/// </summary>
	/// <remarks>
	///   <para>
	///     An object can have more than one of its attributes used to construct its object id.
	///   </para>
	///   <para>
	///     For example, a data item is identified by its library path and data item name. The equivalent object id
	///       used in <c>ObjectTypeId.DataItem</c> is, for example
	///       "WebInfrastructurePlatform/DataService/DataTransform/SummarizeCityData".
	///   </para>
	///   <para>
	///     Template designer can construct object id using one or more attribute values by concatenating the
	///       attribute values with a name prefix and a delimiter, which can be new line, tab, comma, or other
	///       user specified character. For example, 
	///   </para>
	/// </remarks>
	public class ObjectElement : System.IEquatable<ObjectElement>
	{
		private string objectId;
		private long objectTypeId;

		public ObjectElement(long objectTypeId, string objectId)
		{
			this.objectTypeId = objectTypeId;
			this.objectId = GARRETRA.EC.GARRETRAWebExtensions.Util.EscapeObjectIdForUrl(objectId);
		}

		/// <summary>
		///   Get the value of the object id attribute.
		/// </summary>
		public string ObjectId { get { return objectId; } }

		/// <summary>
		///   Get the value of the object type id attribute.
		/// </summary>
		public long ObjectTypeId { get { return objectTypeId; } }

		/// <summary>
		///   Returns a string that represents the current <c>ObjectElement</c>.
		/// </summary>
		/// <returns>A string that represents the current <c>ObjectElement</c>.</returns>
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture,
				"<ObjectElement: objectTypeId={0}, objectId={1}>", objectTypeId, objectId);
		}

		#region Implements IEquatable<ObjectElement>
		/// <summary>
		///   Indicates whether the current <c>ObjectElement</c> is equal to another <c>ObjectElement</c>.
		/// </summary>
		/// <param name="other">A <c>ObjectElement</c> to compare with this <c>ObjectElement</c>.</param>
		/// <returns>
		///   <c>true</c> if the current <c>ObjectElement</c> is equal to the <paramref name="other"/> parameter;
		///     otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(ObjectElement other)
		{
			return other != null && objectTypeId == other.objectTypeId && objectId == other.objectId;
		}
		#endregion
	}
}
