/*
 * Turns a library's metadata object into the path and options text of a library assignment. The
 * Engine attribute selects how the UsingPackages objects become the path: XML file names, the PATH
 * of an Excel connection, or a directory list that may carry WebDAV host prefixes. Options then
 * gather, each with a trailing space, from the WebDAV flag, the schema name, the library's own
 * properties and the properties of its first connection. Path stays null when no value is found;
 * options is always assigned, possibly empty.
 */
using System;
using System.Globalization;
using System.Collections.Specialized;
using log4net;
using System.Reflection;
using System.Text;
using System.Diagnostics;

namespace GARRETRA.EC.Directory.Metadata
{
	static class Util
	{
		/// <summary>
		/// Expects an Engine attribute, since StartsWith is called on it directly.
		/// </summary>
		internal static void ExtractLibrefInfo(OMSObject lib, out string path, out string options)
		{
            path = null;
            options = null;
            bool webDav = false;

			const string c_SpaceStr = " ";
			const string c_QuoteStr = "\"";

			StringBuilder pathSB = new StringBuilder();
			StringBuilder optionsSB = new StringBuilder();

			string engine = lib.Attributes["Engine"];

			bool fExcel = (engine == "EXCEL");
			bool fTS = (engine == "SASTS");
			bool fXML = engine.StartsWith("XML", StringComparison.Ordinal);
			bool fIOLA = (engine == "SASIOLA");
			bool fHadoop = (engine == "HADOOP");

			if (lib.Associations.ContainsKey("UsingPackages"))
			{
				OMSAssociation usingPackages = lib.Associations["UsingPackages"];
				// A file with role XMLLibraryFile is appended to the path in single quotes, for
				// example "'lib.xml' ", and a map file becomes an xmlmap option.
				if (fXML)
				{
					foreach (OMSObject file in usingPackages.Objects)
					{
						if (file.ClassName == "File")
						{
							if (file.Attributes["TextRole"] == "XMLLibraryFile")
								pathSB.AppendFormat("'{0}' ", file.Attributes["FileName"]);
							else if (file.Attributes["TextRole"] == "XMLLibraryMap")
								optionsSB.AppendFormat("xmlmap='{0}' ", file.Attributes["FileName"]);
						}
					}
				}
				else if (fExcel)
				{
					// Excel takes its path directly from the connection's PATH property. Since
					// pathSB stays empty here, the check near the end does not overwrite it, and
					// PATH is skipped later among the options.
					OMSObject connection = null;
					if(lib.Associations.ContainsKey("LibraryConnection")
						&& lib.Associations["LibraryConnection"].Objects.Count > 0)
					{
						connection = lib.Associations["LibraryConnection"].Objects[0];
						path = connection.Properties["PATH"].DefaultValue;
					}
				}
				else
				{
					// Only the first package decides WebDAV, and only the value "1" enables it.
					// This needs at least one package object.
					if (usingPackages.Objects[0].Properties.ContainsKey("SupportsWebDav"))
						webDav = "1" == usingPackages.Objects[0].Properties["SupportsWebDav"].DefaultValue;
					else
						webDav = false;
				
					StringCollection paths = new StringCollection();

					foreach (OMSObject dir in usingPackages.Objects)
					{
						if (dir.ClassName == "Directory" && dir.Attributes.ContainsKey("DirectoryName"))
						{
							string dirName = dir.Attributes["DirectoryName"];

							// if WebDAV, append host information to directory
							if (webDav)
							{
								string applicationProtocol = dir.GetAttributeFromPath("DeployedComponents\\class=ServerComponent\\SourceConnections\\*\\ApplicationProtocol");
								string hostName = dir.GetAttributeFromPath("DeployedComponents\\class=ServerComponent\\SourceConnections\\*\\HostName");
								string port = dir.GetAttributeFromPath("DeployedComponents\\class=ServerComponent\\SourceConnections\\*\\Port");
								string authority = string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}", applicationProtocol, hostName, port);
								paths.Add(String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", authority, (!dirName.StartsWith("/", StringComparison.OrdinalIgnoreCase)) ? ("/") : (""), dirName));
 							}
							else
								paths.Add(dirName);
						}
					}

					// Only logs the problem; the multi-path assignment is still built.
					if (webDav && paths.Count > 1)
					{
						s_Logger.Debug("Found a WebDAV library, " + lib.Name + ", that contains more than one path object, which 9.3 and earlier do not support. Assignment will fail.");
					}

					// Two paths a and b become ("a" "b"). The first quoted path sees a length of 1
					// (just the parenthesis) and gets no space, while later ones do. A single path
					// is written bare, with no parentheses or quotes.
					if (paths.Count > 1)
						pathSB.Append("("); // enclose in parentheses if more than one path

					foreach (string spath in paths)
					{
						if (pathSB.Length > 1)
							pathSB.Append(c_SpaceStr);

						// if there's more than one path, quote the path.
						if (paths.Count > 1) 
							pathSB.AppendFormat(c_QuoteStr + "{0}" + c_QuoteStr, spath);
						else
							pathSB.AppendFormat("{0}", spath);
					}

					if (paths.Count > 1)
						pathSB.Append(")");
				}

				if (pathSB.Length > 0)
					path = pathSB.ToString();
			}

			// Added after any XML map option, so it follows xmlmap in the options.
			if (webDav == true)
				optionsSB.Append("WEBDAV ");

			string modifiedString = lib.GetAttributeFromPath("UsingPackages\\class=DatabaseSchema\\SchemaName");
			if (modifiedString != null && modifiedString.Length > 0)
				optionsSB.AppendFormat("schema='{0}' ", modifiedString);

			foreach (OMSProperty prop in lib.Properties.Values)
			{
				// For the SASTS engine, DSN is written with single quotes; every other property
				// uses its plain property string.
				if (fTS == true && prop.Name == "DSN")
					optionsSB.AppendFormat("{0} ", prop.GetQuotedPropertyString("'"));
				else
					optionsSB.AppendFormat("{0} ", prop.PropertyString);
			}

			if (lib.Associations.ContainsKey("LibraryConnection")
				&& lib.Associations["LibraryConnection"].Objects.Count > 0)
			{
				OMSAssociation association = lib.Associations["LibraryConnection"];
				if (association.Objects[0].Properties != null)
				{
					foreach (OMSProperty prop in association.Objects[0].Properties.Values)
					{
						// skip PATH if we're excel and INSTALL if we're hadoop
						if (fExcel == true && prop.PropertyName == "PATH")
							continue;

						if (fHadoop == true && prop.PropertyName == "INSTALL")
							continue;

						optionsSB.AppendFormat("{0} ", prop.PropertyString);
					}

					OMSObject connection = association.Objects[0];

					// A TKTS connection adds its server, port and a bridge protocol setting.
					if (connection.Attributes["ApplicationProtocol"] == "TKTS")
					{
						optionsSB.AppendFormat("SERVER = '{0}' ", connection.Attributes["RemoteAddress"]);
						optionsSB.AppendFormat("PORT = {0} ", connection.Attributes["Port"]);
						optionsSB.Append("PROTOCOL = BRIDGE ");
					}
					// If the engine is SASIOLA, get the Port from the GARRETRAClientConnection object and add it to the libref info.
					if (fIOLA == true)
					{
						string propString = lib.GetAttributeFromPath("LibraryConnection\\class=GARRETRAClientConnection\\Port");
						if (!string.IsNullOrEmpty(propString))
						{
							// Appended without a trailing space, so it ends the options when
							// present.
							optionsSB.AppendFormat("PORT={0}", propString);
						}
						else
						{
							s_Logger.Debug("Did not find PORT attribute for SASIOLA library " + lib.Name);
						}
					}
				}
			}

            options = optionsSB.ToString();
		}

		/// <summary>
		/// Logs debug notes under this class's type name.
		/// </summary>
		private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
