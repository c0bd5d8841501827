/*
 * Decides how far this framework may work with a directory object by comparing the object's
 * version string against a per-class table of the newest version it supports. The four-argument
 * constructor splits the string into major and minor numbers once. AccessAllowed then looks up the
 * class and grades the result as no access, read-only or full write, logging a warning when the
 * object's major version is too new. UsageVersion renders a table entry back into the same string
 * layout the constructor parses.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using log4net;
using System.Reflection;



namespace GARRETRA.EC.Directory.Metadata
{
	public class VersionChecker
	{
		/// <summary>
		/// Ordered from least to most access: None for unlisted classes or too-new majors, Read for
		/// a newer minor within a supported major, Write otherwise.
		/// </summary>
		public enum eAccess
		{
			None = 0,
			Read = 1,
			Write = 2
		}


		// note:
		// The SupportedVersionTable is an indication of the latest object version that this 
		// framework can handle.
		// This is what the framework verifies for input.
		//
		// This can be adjusted as the framework supports additional releases.

		static Dictionary<string, VersionChecker.Version> s_SupportedVersionTable = new Dictionary<string, VersionChecker.Version>(StringComparer.CurrentCultureIgnoreCase)
		{
			{"Action", new Version(1, 0)},
			{"AMOExcelDocument", new Version(1, 0)},
			{"AMOWordDocument", new Version(1, 0)},
			{"AMOPPDocument", new Version(1, 0)},
			{"AuthDomain", new Version(1, 0)},
			{"Channel", new Version(1, 0)},
			{"Document", new Version(1, 0)},
			{"Group", new Version(1, 0)},
			{"InformationMap", new Version(1, 0)},
			{"Library", new Version(1, 0)},
			{"OlapServer", new Version(1, 0)},
			{"OMCube", new Version(5, 0)},
			{"OMDataset", new Version(1, 0)},
			{"OMFolder", new Version(1, 0)},
			{"OMLibrary", new Version(1, 0)},
			{"EGProject", new Version(1, 0)},
			{"SGAWorkspace", new Version(1, 0)},
			{"Prompt", new Version(1, 0)},
			{"PromptGroup", new Version(1, 0)},
			{"Report", new Version(1, 0)},
			{"BIReport", new Version(1, 0)},
			{"StMReport", new Version(1, 0)},
			{"Server", new Version(1, 0)},
			{"StoredProcess", new Version(2, 0)},
			{"User", new Version(1, 0)},
			{"Dashboard", new Version(2, 0)},			
			{"Indicator", new Version(2, 0)}
		};

		/// <summary>
		/// Holds one table entry; being a struct, a value fetched from the table is a copy, so
		/// changing it leaves the table unchanged.
		/// </summary>
		internal struct Version
		{
			internal Version(int major, int minor)
			{
				Major = major;
				Minor = minor;
			}
			internal int Major;
			internal int Minor;
		}

		private const string c_VersionCheckFailed = "Version check failed for object:";

		// capture object info
		private string m_Name;
		private string m_ClassName;
		private string m_ID;
		private string m_Version;

		// parsed version info
		private int m_MajorVersion;
		private int m_MinorVersion;

		// ------------------------------------------------------------
		// constructor
		// ------------------------------------------------------------
		public VersionChecker(string className)
		{
			// With only a class name both parsed numbers stay 0, so AccessAllowed gives Write for
			// any listed class (every table major is at least 1) and None for unlisted ones.
			m_ClassName = className;
		}

		// ------------------------------------------------------------
		// overloaded constructor - build information for this class
		// ------------------------------------------------------------
		public VersionChecker(string name, string className, string id, string version)
		{
			m_Name = name;
			m_ClassName = className;
			m_ID = id;
			m_Version = version;

			// split out major/minor
			int majMinSeparator = version.IndexOf('.');
			if (majMinSeparator != -1)
				version = version.Substring(0, majMinSeparator);

			// Only 7 to 9 characters are parsed, laid out as major digits, two minor digits and
			// four trailing digits; other lengths leave both numbers at 0.
			if (version.Length < 7 || version.Length > 9)
				return;

			// Example: "12030000" becomes "1203", giving minor "03" = 3 and major "12" = 12;
			// "1000000" becomes "100", giving minor 0 and major 1. Non-digit text makes
			// Convert.ToInt32 throw a FormatException.
			version = version.Remove(version.Length - 4);

			m_MinorVersion = Convert.ToInt32(version.Substring(version.Length - 2, 2), CultureInfo.InvariantCulture);
			m_MajorVersion = Convert.ToInt32(version.Substring(0, version.Length - 2), CultureInfo.InvariantCulture);
		}

        // ------------------------------------------------------------
        // get the major version
        // ------------------------------------------------------------
        public int MajorVersion
        {
            get { return m_MajorVersion; }
        }

        // ------------------------------------------------------------
        // get the minor version
        // ------------------------------------------------------------
        public int MinorVersion
        {
            get { return m_MinorVersion; }
        }

        // ------------------------------------------------------------
        // return the access allowed on this object
        // ------------------------------------------------------------
        public eAccess AccessAllowed
		{
			get
			{
				if (s_SupportedVersionTable.ContainsKey(m_ClassName))
				{
					VersionChecker.Version SupportedVersion = (VersionChecker.Version) s_SupportedVersionTable[m_ClassName];

					// Only a newer major blocks access outright; an older major falls through to
					// Write whatever its minor.
					if (m_MajorVersion > SupportedVersion.Major)
					{
						s_Logger.Warn(c_VersionCheckFailed);
						s_Logger.Warn(string.Format(CultureInfo.InvariantCulture, "  Name = {0}, Class = {1}, ID = {2}", m_Name, m_ClassName, m_ID));
						s_Logger.Warn(string.Format(CultureInfo.InvariantCulture, "  Object version = {0}, Supported version = {1}", m_Version, this.UsageVersion));
						return eAccess.None;
					}
					else
						if (m_MajorVersion == SupportedVersion.Major && m_MinorVersion > SupportedVersion.Minor)
						return eAccess.Read;
					else
						return eAccess.Write;
				}
				else
					return eAccess.None;
			}

		}

		public string UsageVersion
		{
			get
			{
				// "0" stands for a class with no table entry.
				if (!s_SupportedVersionTable.ContainsKey(m_ClassName))
					return "0";

				VersionChecker.Version SupportedVersion = (VersionChecker.Version) s_SupportedVersionTable[m_ClassName];
				// Major 5, minor 0 gives "5000000"; the single 0 and the four zeros reproduce the
				// layout the constructor expects, for minors below 10.
				return String.Format(CultureInfo.InvariantCulture, "{0}0{1}0000", SupportedVersion.Major , SupportedVersion.Minor );

			}
		}
		
		private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	}
}
