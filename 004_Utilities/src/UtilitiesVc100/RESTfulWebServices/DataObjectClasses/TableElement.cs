using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	/// <summary>
	///   A table element as returned in the response entity body in a response to the <c>RetrieveTableRequest</c>.
	/// </summary>
	public class TableElement
	{
		#region Instance Variables
		private readonly NonMarshalByRefObjectInstanceLockingTarget
		ca2002RequiresPrivateMemberForInstanceLocking = new NonMarshalByRefObjectInstanceLockingTarget("TableElement");

		private RESTfulWIPSession session;
		private List<ColumnElement> columns = new List<ColumnElement>();
		private bool columnsHaveBeenLoaded = false;
		private DateTime creationDate;
		private string description;
		private string nodeId;
		private Dictionary<string, RESTLinkElement> linkElements = new Dictionary<string, RESTLinkElement>();
		private DateTime modifiedDate;
		private string name;
		private long objectTypeId;
		private string objectTypeName;
		private string path;
		#endregion

		private void EnsureColumnsHaveBeenLoaded(RESTfulWIPSession session)
		{
			if (!columnsHaveBeenLoaded)
			{
				/*
				 * This method updates the <code>columns</code> instance variable indirectly through the method
				 *   <code>SetColumns</code>
				 */
				session.TableWebService.RetrieveColumnsForTableElement(this);
				columnsHaveBeenLoaded = true;
			}
		}

		internal TableElement(XElement libraryElementXmlElement)
		{
			/*
			 * Construct an instance of TableElement by iterating through a sequence of XML sub-elements
			 *   contained in a WIP RESTful web service response.
			 */
			ColumnElement columnElement;
			RESTLinkElement restDataLinkElement;

			foreach (var subElement in libraryElementXmlElement.Descendants().Where(e => !e.Ancestors("column").Any()))
			{
				var subElementName = subElement.Name.LocalName;

				switch (subElementName)
				{
					case "column" :
						columnElement = new ColumnElement(subElement);
						columns.Add(columnElement);

						columnsHaveBeenLoaded = true;
						break;
					case "creationDate" :
						creationDate = DateTime.Parse(subElement.FirstNode.ToString(),
							CultureInfo.InvariantCulture);
						break;
					case "description" :
						if (subElement.FirstNode == null)
							break;

						description = Util.UnescapeXML(subElement.FirstNode.ToString());
						break;
					case "id" :
						nodeId = Util.UnescapeXML(subElement.FirstNode.ToString());
						break;
					case "link" :
						restDataLinkElement = new RESTLinkElement(subElement);
						linkElements.Add(restDataLinkElement.Name, restDataLinkElement);
						break;
					case "modifiedDate" :
						modifiedDate = DateTime.Parse(subElement.FirstNode.ToString(),
							CultureInfo.InvariantCulture);
						break;
					case "name" :
						if (subElement.FirstNode == null)
							break;

						name = Util.UnescapeXML(subElement.FirstNode.ToString());
						break;
					case "objectType" :
						objectTypeId = Int64.Parse(subElement.FirstNode.ToString(),
							CultureInfo.InvariantCulture);
						break;
					case "objectTypeName" :
						objectTypeName = Util.UnescapeXML(subElement.FirstNode.ToString());
						break;
					case "path" :
						path = Util.UnescapeXML(subElement.FirstNode.ToString());
						break;
				}
			}
		}

		/// <summary>
		///   Get the creation date of this <c>TableElement</c>.
		/// </summary>
		public DateTime CreationDate { get { return creationDate; } }

		/// <summary>
		///   Get the value of the description attribute of the object-level metadata of this <c>TableElement</c>.
		/// </summary>
		/// <remarks>
		///   <para>
		///     The description attribute is optional and null is returned if no description has been provided.
		///   </para>
		/// </remarks>
		public string Description { get { return description; } }

		/// <summary>
		///   Get the columns of this <c>TableElement</c>.
		/// </summary>
		/// <remarks>
		///   <para>
		///     This method may cause an underlying RESTful web service to be called before its execution, if the table
		///       element object did not include any column elements.  This method blocks execution until the RESTful web
		///       service returns and the column elements be extracted from the response.  The web service response and
		///       the XML to .NET Framework object mapping will update only the current instance variable of this
		///       <c>TableElement</c> object with the column elements extracted; the instance variable in the <c>TableElement</c>
		///       object that started the web service will be removed and replaced with the new instance returned from the
		///       web service.
		///     </para>
		/// </remarks>
		/// <returns>
		///   A list of <c>ColumnElement</c> objects contained in this <c>TableElement</c>.  If no column element exists,
		///     the list returned will have zero element.
		/// </returns>
		public List<ColumnElement> GetColumns(RESTfulWIPSession session = null)
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				EnsureColumnsHaveBeenLoaded(session != null ? session : this.session);
				return columns;
			}
		}

		/// <summary>
		///   Get the RESTLink object of the specified name in this  <c>TableElement</c>'s link elements.
		/// </summary>
		/// <remarks>
		///   <para>
		///     This method is primarily for internal use by other methods of the utility.
		///   </para>
		/// </remarks>
		/// <param name="name">The name of the RESTLink object in this  <c>TableElement</c>'s link elements.</param>
		/// <returns>
		///   RESTLink object of the specified name in this  <c>TableElement</c>'s link elements;
		///     <c>null</c> if the RESTLink object does not exist.
		/// </returns>
		public RESTLinkElement GetLinkElement(string name)
		{
			return linkElements.ContainsKey(name)
				? linkElements[name]
				: null;
		}

		/// <summary>
		///   Get the total number of column elements in this <c>TableElement</c>.
		/// </summary>
		/// <remarks>
		///   <para>
		///     This method may cause the underlying RESTful web service to be called before its execution, if the
		///       library element object did not include any column elements.  This method blocks execution until the
		///       RESTful web service returns and the column elements be extracted from the response.
		///   </para>
		/// </remarks>
		/// <param name="session">
		///   A RESTful session object representing a session opened through the WIP system.  This parameter is
		///     optional.
		/// </param>
		/// <returns>
		///   The total number of column elements in this <c>TableElement</c>.  The method retruns zero if no column
		///     element exists in this <c>TableElement</c>.
		/// </returns>
		public long GetNumberOfColumns(RESTfulWIPSession session = null)
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				EnsureColumnsHaveBeenLoaded(session != null ? session : this.session);
				return columns.LongCount();
			}
		}

		/// <summary>
		///   Get the <c>LibraryElement</c> object of the library owning this <c>TableElement</c>.
		/// </summary>
		/// <remarks>
		///   <para>
		///     The <c>TableElement</c> should not be directly created because an owning library is required to identify
		///       the path and subsystem of the Web Infrastructure Platform.
		///   </para>
		/// </remarks>
		/// <param name="session">
		///   A RESTful session object representing a session opened through the WIP system.  This parameter is
		///     optional.
		/// </param>
		/// <returns>
		///   The <c>LibraryElement</c> object of the library owning the this <c>TableElement</c>,
		///     <c>null</c> if not such library element exists.
		/// </returns>
		public LibraryElement GetOwningLibrary(RESTfulWIPSession session = null)
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				if (session == null)
					session = this.session;
				return session.TableWebService.RetrieveLibraryOwningTableElement(this);
			}
		}

		/// <summary>
		///   Get the modified date of this <c>TableElement</c>.
		/// </summary>
		public DateTime ModifiedDate { get { return modifiedDate; } }

		/// <summary>
		///   Get the name of this <c>TableElement</c>.
		/// </summary>
		public string Name { get { return name; } }

		/// <summary>
		///   Get the node id of a <c>TableElement</c>.
		/// </summary>
		public string NodeId { get { return nodeId; } }

		/// <summary>
		///   Get the object type id of a <c>TableElement</c>.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Object type id of <c>TableElement</c> has a value of <c>TableElement</c>.
		///   </para>
		/// </remarks>
		public long ObjectTypeId { get { return objectTypeId; } }

		/// <summary>
		///   Get the object type name of a <c>TableElement</c>.
		/// </summary>
		public string ObjectTypeName { get { return objectTypeName; } }

		/// <summary>
		///   Get the path (identical to node ID) of a library element.
		/// </summary>
		/// <remarks>
		///   <para>
		///     The library element path, starting with a leading forward slash character (/), and delimited with forward
		///       slash (/) characters.  See also the <c>NodeId</c> property above, which returns same value as this
		///       property.
		///   </para>
		///   <para>
		///     While the node ID is a RESTful engine designated property, the path is a term choosen by the Web Infrastructure
		///       Platform subsystem to reference library element in a tree structure.
		///   </para>
		/// </remarks>
		public string Path { get { return path; } }

		internal RESTfulWIPSession Session
		{
			get
			{
				lock (ca2002RequiresPrivateMemberForInstanceLocking)
				{
					return session;
				}
			}
			set
			{
				lock (ca2002RequiresPrivateMemberForInstanceLocking)
				{
					session = value;
				}
			}
		}

		/*
		 * This method allows the user to directly update the column elements in this instance of
		 *   TableElement.  The method does NOT update the table element object in the
		 *   WIP server.
		 */
		internal void SetColumns(List<ColumnElement> columns)
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				this.columns = columns;
				columnsHaveBeenLoaded = true;
			}
		} // SetColumns

		/// <summary>
		///   Returns a string that represents the current <c>TableElement</c>.
		/// </summary>
		/// <returns>>A string that represents the current <c>TableElement</c>.</returns>
		public override string ToString()
		{
			var size = columnsHaveBeenLoaded
				? columns.LongCount().ToString()
				: "??";
			var sb = new System.Text.StringBuilder("<TableElement: ");
			sb.AppendFormat("id={0}, name={1}, path={2}, ", nodeId, name, path);
			sb.AppendFormat("objectTypeId={0}, objectTypeName={1}, creationDate={2}, ",
				objectTypeId, objectTypeName, creationDate);
			sb.AppendFormat("modifiedDate={0}, columnCount={1}, description={2}>",
				modifiedDate, size, description);
			return sb.ToString();
		} // ToString
	} // class TableElement
} // namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
