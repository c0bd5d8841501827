using System;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Windows.Forms;

namespace GARRETRA.EC.Utilities
{
	//
	// Summary:
	//     Represents an entry (file) in a FileCache
	//	   Has the logic of creating the file, etc.
	//     
	public class FileCacheEntry
	{
		private string m_Folder;				// full path to folder containing file
		private string m_URI;					// Uri of the data being stored in cache
		private string m_Filename;				// Cache file name
		private string m_Path;					// full path to file
		private string m_Info;					// Opaque informational string
		private DateTime m_Expiration;			// Time when this cache entry expires based on last access time
		private DateTime m_Updated;				// Time when this cache entry was last updated
		private TimeSpan m_Retention;			// Time span to next expiration
		private double m_Cost;					// Cost (in seconds) of the latest update
		private int m_Threshold;				// Threshold (max cost) in seconds for persistence (from object model)
		private bool m_fModified;				// Set if "this" is modified and should be updated in database
		private Func<FileCacheEntry, bool> m_VerifyMethod;		// Method to verify the cached item
		private Action<FileCacheEntry> m_UpdateMethod;			// Method of updating the data

		public FileCacheEntry(string folder, int threshold, string uri, TimeSpan retention, Func<FileCacheEntry, bool> checkMethod, Action<FileCacheEntry> updateMethod)
		{
			m_Folder = folder;
			m_Threshold = threshold;
			m_URI = uri;
			m_Retention = retention;
			m_Expiration = retention == TimeSpan.MaxValue
				? DateTime.MaxValue
				: DateTime.UtcNow + retention;
			m_Filename = Path.ChangeExtension(Util.GetUniqueKey(8, true), Path.GetExtension(uri));
			m_Path = Path.Combine(m_Folder, m_Filename);
			m_VerifyMethod = checkMethod;
			m_UpdateMethod = updateMethod;
		}

		internal FileCacheEntry(string folder, XElement element)
		{
			m_Folder = folder;

			// Instantiate from XML element
			m_URI = element.Element("URI").Value;
			m_Expiration = DateTime.FromBinary(long.Parse(element.Element("Expiration").Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			m_Updated = DateTime.FromBinary(long.Parse(element.Element("LastUpdated").Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			m_Filename = element.Element("Filename").Value;
			m_Path = Path.Combine(m_Folder, m_Filename);
			m_Retention = TimeSpan.FromTicks((long?)element.Element("Retention") ?? 0);
		}

		internal string GetFile()
		{
			if (!File.Exists(m_Path))
				DoUpdate();
			else if (m_VerifyMethod != null && !m_VerifyMethod(this))
			{
				if (!string.IsNullOrEmpty(m_Path))
					File.Delete(m_Path);
				DoUpdate();
			}
			// Renew if required
			if (m_Retention != TimeSpan.MaxValue)
				m_Expiration = DateTime.UtcNow + m_Retention;

			return m_Path;
		}

		internal XElement ToXML()
		{
			XElement root = new XElement("FileCacheEntry",
				new XElement("URI", m_URI),
				new XElement("Filename", m_Filename),
				new XElement("Expiration", m_Expiration.ToBinary()),
				new XElement("LastUpdated", m_Updated.ToBinary()),
				new XElement("Cost", m_Cost),
				new XElement("Retention", m_Retention.Ticks)
			);
			return root;
		}


		//
		// Public properties
		//
		public string URI
		{
			get { return m_URI; }
		}

		public string FilePath
		{
			get { return m_Path; }
		}

		public string Info
		{
			get { return m_Info; }
			set { m_Info = value; }
		}

		public DateTime Expiration
		{
			get { return m_Expiration; }
		}

		public DateTime LastUpdated
		{
			get { return m_Updated; }
		}

		internal bool IsExpired
		{
			get { return DateTime.UtcNow > m_Expiration; }
		}

		internal bool Modified
		{
			get
			{
				bool modified = m_fModified;
				m_fModified = false;
				return modified;
			}
		}

		internal Func<FileCacheEntry, bool> VerifyMethod
		{
			set { m_VerifyMethod = value; }
		}

		internal Action<FileCacheEntry> UpdateMethod
		{
			set { m_UpdateMethod = value; }
		}

		//
		// Private methods
		//
		private void DoUpdate()
		{
			DateTime dt = DateTime.UtcNow;
			m_UpdateMethod(this);
			m_Updated = DateTime.UtcNow;
			m_Cost = (m_Updated - dt).TotalSeconds;
			if (m_Cost < m_Threshold)
				m_Expiration = DateTime.UtcNow; // Expire immediately to avoid cross-session caching
			m_fModified = true;
		}
	}
}
