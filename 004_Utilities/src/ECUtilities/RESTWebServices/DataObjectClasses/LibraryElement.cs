/*
 * Represents a library node read from an XML element, with its associated tables fetched on
 * demand. The constructor copies descendant values and links into fields and leaves
 * tablesHaveBeenLoaded false. The first call to GetAssociatedTables or GetNumberOfAssociatedTables
 * asks the session's LibraryWebService to retrieve the tables. SetTables stores a list and hands
 * the session on to each table. Table, flag and session access in these members all goes under one
 * lock object.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class LibraryElement
	{
		#region Private Data Members

		/// <summary>
		/// Every lock in this class uses this object, so table loading, SetTables and the Session
		/// accessors never overlap for one instance.
		/// </summary>
		private NonMarshalByRefObjectInstanceLockingTarget ca2002RequiresPrivateMemberForInstanceLocking;

		private RESTfulWIPSession session;

		private List<TableElement> tables;

		/// <summary>
		/// Starts false, so the first table request always calls the service. It is set true after
		/// that call returns and by SetTables.
		/// </summary>
		private bool tablesHaveBeenLoaded;

		private DateTime creationDate;
		private string description;
		private string nodeId;
		private Dictionary<string, RESTLinkElement> linkElements;
		private DateTime modifiedDate;
		private string name;
		private long objectTypeId;
		private string objectTypeName;
		private string path;

		#endregion Private Data Members

		#region Constructor

		internal LibraryElement(XElement libraryElementXmlElement)
		{
			ca2002RequiresPrivateMemberForInstanceLocking = new NonMarshalByRefObjectInstanceLockingTarget("LibraryElement");
			// Starts empty; SetTables replaces it with the list it is given.
			tables = new List<TableElement>();
			linkElements = new Dictionary<string, RESTLinkElement>();
			foreach (XElement xmlElement in libraryElementXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "creationDate":
						creationDate = DateTime.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "description":
						if (xmlElement.FirstNode == null)
							continue;
						description = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "id":
						nodeId = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "link":
						RESTLinkElement restLinkElement = new RESTLinkElement(xmlElement);
						linkElements.Add(restLinkElement.Name, restLinkElement);
						break;
					case "modifiedDate":
						modifiedDate = DateTime.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "name":
						if (xmlElement.FirstNode == null)
							continue;
						name = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "objectType":
						objectTypeId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "objectTypeName":
						objectTypeName = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "path":
						path = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
				}
			}
		}

		#endregion Constructor

		#region Public Properties

		public DateTime CreationDate
		{
			get { return creationDate; }
		}

		public string Description
		{
			get { return description; }
		}

		#endregion Public Properties

		/// <summary>
		/// The caller must already hold the lock. The flag is set only after the service call
		/// returns, so if the call throws, the next request tries again. Once the flag is set, the
		/// session argument is ignored.
		/// </summary>
		private void EnsureTablesHaveBeenLoaded(RESTfulWIPSession session)
		{
			if (!tablesHaveBeenLoaded)
			{
				session.LibraryWebService.RetrieveAssociatedTablesForLibraryElement(this);
				tablesHaveBeenLoaded = true;
			}
		}

		/// <summary>
		/// A session passed in takes priority over the stored one. If both are null and the tables
		/// are not yet loaded, the service call on null throws. The lock stays held through the
		/// retrieval, so concurrent callers wait instead of loading twice. The returned list is
		/// this instance's own list, not a copy.
		/// </summary>
		public List<TableElement> GetAssociatedTables(RESTfulWIPSession session = null)
		{
			List<TableElement> tables;

			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				EnsureTablesHaveBeenLoaded((session != null) ? session : this.session);
				tables = this.tables;
			}

			return tables;
		}

		public RESTLinkElement GetLinkElement(string name)
		{
			if (!linkElements.ContainsKey(name))
			{
				return null;
			}
			return linkElements[name];
		}

		/// <summary>
		/// Runs the same one-time load as GetAssociatedTables and then counts; for example, three
		/// loaded tables return 3 as a long.
		/// </summary>
		public long GetNumberOfAssociatedTables(RESTfulWIPSession session = null)
		{
			long numberOfAssociatedTables;

			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				EnsureTablesHaveBeenLoaded((session != null) ? session : this.session);
				numberOfAssociatedTables = tables.LongCount();
			}

			return numberOfAssociatedTables;
		}

		public bool IsAContainerNode
		{
			// True exactly when a link named children was read; it says nothing about whether the
			// tables are loaded.
			get { return linkElements.ContainsKey("children"); }
		}

		public DateTime ModifiedDate
		{
			get { return modifiedDate; }
		}

		public string Name
		{
			get { return name; }
		}

		public string NodeId
		{
			get { return nodeId; }
		}

		public long ObjectTypeId
		{
			get { return objectTypeId; }
		}

		public string ObjectTypeName
		{
			get { return objectTypeName; }
		}

		public string Path
		{
			get { return path; }
		}

		internal RESTfulWIPSession Session
		{
			get
			{
				RESTfulWIPSession session;

				lock (ca2002RequiresPrivateMemberForInstanceLocking)
					session = this.session;

				return session;
			}
			set
			{
				lock (ca2002RequiresPrivateMemberForInstanceLocking)
					this.session = value;
			}
		}

		/// <summary>
		/// Replaces the list, gives each table the same session, then marks the tables as loaded so
		/// later requests skip the service. A null list throws in the foreach before the flag is
		/// set.
		/// </summary>
		internal void SetTables(List<TableElement> tables, RESTfulWIPSession session)
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				this.tables = tables;
				foreach (TableElement table in tables)
				{
					table.Session = session;
				}
				tablesHaveBeenLoaded = true;
			}
		}

		#region Overridden Methods

		public override string ToString()
		{
			// Shows ?? until the tables are loaded, so ToString never triggers a load. The count
			// is formatted with the current culture.
			string tableCount = tablesHaveBeenLoaded ? tables.LongCount().ToString() : "??";
			StringBuilder description = new StringBuilder("<LibraryElement: ");
			description.AppendFormat("id={0}, name={1}, path={2}, ",
									 nodeId, name, path);
			description.AppendFormat("objectTypeId={0}, objectTypeName={1}, creationDate={2}, ",
									 objectTypeId, objectTypeName, creationDate);
			description.AppendFormat("modifiedDate={0}, tableCount={1}, description={2}>",
									 modifiedDate, tableCount, this.description);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
