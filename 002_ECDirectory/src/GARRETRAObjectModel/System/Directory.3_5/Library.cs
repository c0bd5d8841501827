/*
 * Models one named data library that belongs to a server and turns its settings into a Libname
 * statement, an XML record and a lazily built list of datasets. A library is built from user
 * input, from XML metadata, from a bare libref, or as a copy of another library, and eAssignMode
 * then decides whether a Libname statement is produced and which engine and options it carries.
 * LibnameStatement relies on PrepareLibref, which either builds metadata-engine options or appends
 * the path, options and login credentials. PopulateDatasets borrows a workspace from the parent
 * Server, assigns the library in it, queries its DATA and VIEW members over OLE DB, and always
 * hands the workspace back. A static map shared by all instances, keyed "name@workspaceID", tracks
 * assignments, and Unassign removes entries from it.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Collections.Concurrent;
using System.Reflection;
using log4net;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Directory.Metadata;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
		/// <summary>
		/// Provides access to a GARRETRA library.
		/// </summary>
		
        public partial class Library: Connectable
        {
            /// <summary>
            /// Controls how the library is assigned
            /// </summary>

            public enum eAssignMode
            {
                Client            //Assigned by client using server path
                , 
                MLEShowDefined    //MLE show defined tables for this server only
                , 
                MLEShowAll        //MLE show all available tables
                ,
                Server            //Defined using libname statement on server
            }

            /// <summary>
            /// Static map of assigned libraries
            /// </summary>
            private static ConcurrentDictionary<string, ILibref> s_AssignMap = new ConcurrentDictionary<string, ILibref>();

            private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            private string m_Libref;
            private string m_ServerName;
            private string m_Path;
            private string m_Engine;
            private string m_DBServer;
            private string m_DBSchema;
            private bool m_fDBMS;
            private bool m_fWebDAV;
            private bool m_fTemp;
            private eOrigin m_Origin;
            /// <summary>
            /// Volatile so the unlocked null check in Datasets sees a fully built collection that
            /// another thread has published.
            /// </summary>
            private volatile Collection m_Datasets;
            /// <summary>
            /// Lock object used both for building the dataset collection and for Unassign, so those
            /// two cannot run at the same time on one instance.
            /// </summary>
            private object m_Sync = new object();
            /// <summary>
            /// Server is the default mode, and in that mode LibnameStatement returns an empty
            /// string.
            /// </summary>
            private eAssignMode m_AssignMode = eAssignMode.Server;

			#region Ctors

			internal Library() 
            {
                //No-op. For SDSObjItem generic creation only
            }

			// For GARRETRA library entered by user
            internal Library(Base parent, string libref, string path, string options)
				: base(libref, libref, parent, eNodeType.Branch)
			{
				// The user-supplied libref is kept exactly as entered; unlike the XML constructor,
				// this one does not upper-case it.
				m_Libref = libref;
				m_Path = path;
				m_Options = options;
                m_Origin = m_Origin;
                // The parent's name is used as the server name, so parent is expected to be the
                // owning server node.
                m_ServerName = parent.Name;
                // Libraries entered by the user are always assigned by the client with their own
                // path.
                m_AssignMode = eAssignMode.Client;
		    }

			/// <summary>
			/// Creates a library object from XML metadata.
			/// </summary>
			/// <param name="xmlStr">XML metadata string.</param>
            internal Library(string xmlStr, Base parent)
                : base(xmlStr, parent, eNodeType.Branch)
            {
                // Read before parsing because the server name does not come from the XML elements.
                m_ServerName = parent.Name;

                // Holds the name of the element being read so that the catch block can report
                // which element failed.
                string tag = null;
                try
                {
                    // Reads the child elements of the document's last node; elements with unknown
                    // names are skipped by the switch.
                    XmlNodeList xon = m_XML.LastChild.ChildNodes;

                    // parse library properties
                    foreach (XmlNode xn in xon)
                    {
                        tag = xn.Name;
                        switch (tag)
                        {
                            case "IsDBMS":
                                // The boolean elements have no null check, so an empty IsDBMS or
                                // IsWebDAV element throws and is reported as missing metadata; the
                                // text must parse as a boolean, such as the "True" or "False" that
                                // ToXML writes.
                                m_fDBMS = Convert.ToBoolean(xn.FirstChild.Value, CultureInfo.InvariantCulture);
                                break;

                            case "IsWebDAV":
                                m_fWebDAV = Convert.ToBoolean(xn.FirstChild.Value, CultureInfo.InvariantCulture);
                                break;

                            case "AssignMode":
                                // The integer maps to the enum by position: 0 Client, 1
                                // MLEShowDefined, 2 MLEShowAll, 3 Server, so "2" selects
                                // MLEShowAll; ToXML writes the same integer form.
                                m_AssignMode = (eAssignMode)Convert.ToInt32(xn.FirstChild.Value, CultureInfo.InvariantCulture);
                                break;

                            case "DBServer":
                                // An empty element has no child node, so continue leaves the field
                                // at its previous value instead of clearing it.
                                if (xn.FirstChild == null) continue;
                                m_DBServer = xn.FirstChild.Value;
                                break;

                            case "DBSchema":
                                if (xn.FirstChild == null) continue;
                                m_DBSchema = xn.FirstChild.Value;
                                break;

                            case "Engine":
                                if (xn.FirstChild == null) continue;
                                m_Engine = xn.FirstChild.Value;
                                break;

                            case "Libref":
                                if (xn.FirstChild == null) continue;
                                m_Libref = xn.FirstChild.Value;
                                break;

                            case "Path":
                                if (xn.FirstChild == null) continue;
                                m_Path = xn.FirstChild.Value;
                                break;

                            case "Options":
                                if (xn.FirstChild == null) continue;
                                m_Options = xn.FirstChild.Value;
                                break;

                            case "Userid":
                                if (xn.FirstChild == null) continue;
                                m_Login.Userid = xn.FirstChild.Value;
                                break;

                            case "Password":
                                // An empty Password element leaves any password already on the
                                // login unchanged.
                                if (xn.FirstChild != null) m_Login.Password = xn.FirstChild.Value;
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any parse failure, including a null FirstChild or an unconvertible value, is
                    // rethrown as MetadataMissing; for example, an empty IsDBMS element produces
                    // "Required metadata [IsDBMS] missing from Library [name]".
                    string msg = string.Format(CultureInfo.InvariantCulture, "Required metadata [{0}] missing from {1} [{2}]",
                        tag, GetType().Name, m_Name);
                    throw new SDSException(eErrorCode.MetadataMissing, msg, e);
                }

                // The libref is upper-cased with the current culture, so two metadata entries that
                // differ only in case end up with the same libref.
                m_Libref = m_Libref.ToUpper(CultureInfo.CurrentCulture);
                // Adds the Metadata flag to whatever origin flags the base constructor left set,
                // rather than replacing them.
                m_Origin |= eOrigin.Metadata;
                // The parsed XML is released once every field has been copied out of it.
                m_XML = null;
            }

            /// <summary>
            /// Created from a GARRETRA libref
            /// </summary>
            /// <param name="parent">Server</param>
            /// <param name="libref">GARRETRA libref with no path or options (i.e. ${globalref} variables)</param>
            internal Library(Base parent, string libref)
                : base(libref, libref, parent, eNodeType.Branch)
            {
                m_Libref = libref;
                // A bare libref has no path or options, so LibnameStatement sees empty values for
                // them; the Live flag records how the library was created.
                m_Origin |= eOrigin.Live;
            }

            /// <summary>
            /// Internal clone method used when caching.
            /// </summary>
            internal Library(Server server, Library library)
                : base(library.Name, library.DisplayName, server, library.NodeType)
            {
                // Copies the settings field by field; the dataset collection is not copied, so the
                // copy builds its own on first access to Datasets.
                m_Libref = library.m_Libref;
                m_ServerName = library.m_ServerName;
                m_Path = library.m_Path;
                m_Engine = library.m_Engine;
                m_DBServer = library.m_DBServer;
                m_DBSchema = library.m_DBSchema;
                m_Options = library.m_Options;
                m_fDBMS = library.m_fDBMS;
                m_fWebDAV = library.m_fWebDAV;
                m_Origin = library.m_Origin;
                m_AssignMode = library.m_AssignMode;
            }
		
			#endregion

			#region Public Methods

			///<summary>
			/// Builds the libname for this library
			/// </summary>
			/// <returns>A GARRETRA Libname statement for this library</returns>
			/// <remarks>DBMS metadata is not obtained by this properity or method</remarks>
			public string LibnameStatement()
			{
                // Server-mode libraries are assigned on the server itself, so no statement is
                // needed.
                if (m_AssignMode == eAssignMode.Server) return string.Empty;

                StringBuilder pathStr;
                StringBuilder optionStr;
                
                // Returns null rather than an empty string when PrepareLibref reports that a login
                // is still required, so callers can tell the two cases apart.
                if (!PrepareLibref(out pathStr, out optionStr)) return null; // login required
          
                string path = pathStr.ToString();
                
                // A non-empty path is wrapped in single quotes unless it starts with "(", so a
                // parenthesised path list passes through unchanged; for example, C:\data becomes
                // 'C:\data'.
                if(path.Length > 0 & !path.StartsWith("(", StringComparison.OrdinalIgnoreCase)) 
                    path = string.Format(CultureInfo.InvariantCulture, "'{0}'", path); 
                
                // For example, libref SALES, engine V9, path C:\data and options access=readonly
                // give "Libname SALES V9 'C:\data' access=readonly"; in the MLE modes the engine
                // is META and the path is empty.
                string libstmt = string.Format(CultureInfo.InvariantCulture, "Libname {0} {1} {2} {3}",                              
                    m_Libref, AssignEngine, path, optionStr.ToString());
                              
                return libstmt;
            }

            public void ResetLogin()
            {
                // Removes the stored login from the authentication manager and resets the result
                // to None, so the next PreLogin has to obtain credentials again.
                m_Broker.AuthenticationManager.DeleteLogin(m_Login);
                m_Login.Result = Login.eResult.None;
            }
				
			/// <summary>
			/// Serializes this library to XML.
			/// </summary>
			/// <returns>A string of serialized XML</returns>
			public override string ToXML()
			{
				// Writes to a string writer, so the result is the serialized document as a string
				// and no file is involved.
				StringWriter strw = new StringWriter(CultureInfo.InvariantCulture);
				XmlTextWriter xtw = new XmlTextWriter(strw);

				xtw.WriteStartDocument();
				xtw.WriteStartElement("LIBRARY");
				xtw.WriteElementString("Name", m_Name);
				xtw.WriteElementString("ID", m_ID);
				xtw.WriteElementString("Description", m_Description);
				xtw.WriteElementString("Server", m_ServerName);	
				// bool.ToString writes "True" or "False", which Convert.ToBoolean in the XML
				// constructor reads back.
				xtw.WriteElementString("IsDBMS", m_fDBMS.ToString());
                xtw.WriteElementString("DBServer", m_DBServer);
                xtw.WriteElementString("DBSchema", m_DBSchema);
                xtw.WriteElementString("IsWebDAV", m_fWebDAV.ToString());
                // The enums are written as integers so that the XML constructor can cast them
                // straight back.
                xtw.WriteElementString("AssignMode", Convert.ToInt32(m_AssignMode, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                xtw.WriteElementString("LoginMode", Convert.ToInt32(m_LoginMode, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                // DEFAULT is written as an empty element, and the XML constructor skips empty
                // elements, so reading the record back leaves the engine unset rather than set to
                // DEFAULT.
                xtw.WriteElementString("Engine", (m_Engine == "DEFAULT") ? "" : m_Engine);
				xtw.WriteElementString("Libref", m_Libref);
                xtw.WriteElementString("Path", m_Path);
                xtw.WriteElementString("Options", m_Options);
                // User and Password are read from the login object, so the record carries whatever
                // credentials are on it at the time.
                xtw.WriteElementString("Userid", this.User);
                xtw.WriteElementString("Password", this.Password);
                xtw.WriteEndElement();
				xtw.WriteEndDocument();

				return strw.ToString();
			}

			/// <summary>
			/// Writes changes in the object to the repository and cache
			/// </summary>
			public override void Update()
			{
				// The XML is stored with the broker before the base class runs its own update
				// step.
				m_Broker.PutObject(GetType(), ToXML());
                base.Update();
			}

            public bool TryAssign(GARRETRAWorkspace ws)
            {
                try
                {
                    // Any exception from Assign is caught and reported only as false, so the
                    // caller gets no detail about why it failed.
                    Assign(ws);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

			/// <summary>
			/// Unassigns a library in the given workspace
			/// </summary>
			/// <param name="ws">Workspace</param>
            public void Unassign(GARRETRAWorkspace ws)
            {
                // Holds the instance lock so that Unassign cannot overlap with building the
                // dataset collection on this instance.
                lock (m_Sync)
                {
                    try
                    {
                        // If deassignment throws, the map entry is not removed, and the empty
                        // catch discards the exception.
                        ws.DataService.DeassignLibref(m_Libref);
                        // The key combines library name and workspace ID, so the same library can
                        // have a separate entry for each workspace.
                        string asKey = string.Format(CultureInfo.InvariantCulture, "{0}@{1}", m_Name, ws.ID);
                        ILibref lib;
                        s_AssignMap.TryRemove(asKey, out lib);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// Forces a refresh of the datasets in this library
            /// </summary>
            public override void Refresh()
            {
                // Clearing the field first makes the Datasets getter build a new collection
                // instead of returning the cached one.
                m_Datasets = null;
                m_Datasets = Datasets;
            }

			#endregion

			#region Public Properties

			/// <summary>
			/// Gets a value indicating whether a library is a DBMS library.
			/// </summary>
			public bool IsDBMS
			{
				get { return m_fDBMS; }
                set { m_fDBMS = value; }
			}

            /// <summary>
            /// Gets the name of the DBMS server.
            /// </summary>
            public string DBServer
            {
                get { return m_DBServer; }
                set { m_DBServer = value; }
            }

            public string DBSchema
            {
                get { return m_DBSchema; }
                set { m_DBSchema = value; }
            }

			/// <summary>
			/// Gets the assignment options for the library.
			/// </summary>
			public string Options
			{
				get { return m_Options; }
                set { m_Options = value; }
			}

			/// <summary>
			/// Gets a value indicating whether the library is webdav.
			/// </summary>
			public bool IsWebDAV
			{
				get { return m_fWebDAV; }
			}

			/// <summary>
			/// Gets a value indicating whether the library is temporary.
			/// </summary>
			public bool IsTemp
			{
				get { return m_fTemp; }
			}

			/// <summary>
			/// Gets a value indicating whether the library is read-only.
			/// </summary>
			public bool IsReadOnly
			{
				get { return m_fReadOnly; }
			}

			/// <summary>
			/// Gets the libref of the library.
			/// </summary>
			public string Libref
			{
				get { return m_Libref; }
                set { m_Libref = value; }
			}

            /// <summary>
            /// Gets the name of the sever to which the library belongs.
            /// </summary>
            public string ServerName
            {
                get { return m_ServerName; }
                set { m_ServerName = value; }
            }

			/// <summary>
			/// Gets the name of the data path.
			/// </summary>
			public string Path
			{
				get { return m_Path; }
                set { m_Path = value; }
			}

			/// <summary>
			/// Gets the name of the library engine.
			/// </summary>
			public string Engine
			{
				get { return m_Engine; }
                set { m_Engine = value; }
			}

            public string AssignEngine
            {
                get
                {
                    // Both metadata modes assign through the META engine whatever engine is
                    // stored; the other modes use the stored engine.
                    string engine = (m_AssignMode == eAssignMode.MLEShowAll || m_AssignMode == eAssignMode.MLEShowDefined) ? "META" : m_Engine;
                    return engine;
                }
            }

            public string User
            {
                get { return m_Login.Userid; }
                set { m_Login.Userid = value; }
            }

            public string Password
            {
                get { return m_Login.Password; }
                set { m_Login.Password = value; }
            }

			/// <summary>
			/// Gets a value indicating the object type of this library.
			/// </summary>
            public eOrigin Origin
            {
                get { return m_Origin; }
            }

            /// <summary>
            /// Gets or sets the assignment mode for the library
            /// </summary>
            public eAssignMode AssignMode
            {
                get { return m_AssignMode; }
                set { m_AssignMode = value; }
            }

			/// <summary>
			/// Gets a collection of all the datasets in a library.
			/// </summary>
			public Collection Datasets
			{
				get 
                {
                    // Double-checked locking: the first check avoids taking the lock once the
                    // collection exists, and the second check inside the lock stops two threads
                    // from both creating it.
                    if (m_Datasets == null)
                    {
                        lock(m_Sync)
                        {
                            if (m_Datasets == null)
                            {
                                // The collection is created with its datasets type, its name and
                                // this library as owner.
                                m_Datasets = new Collection("Datasets", typeof(Dataset), null, this, eNodeType.Branch, true, false);
                            }
                        }
                    }
                    return m_Datasets;
                }
			}

			#endregion

            #region Internal Properties

            internal eOrigin origin
            {
                get { return m_Origin; }
                set { m_Origin = value; }
            }

            #endregion

			#region Friend Methods

			//<summary>
			// Populates the collection of datasets in this library.
			// </summary>
			// <param name="collection">The collection to contain the datasets.</param>
			// <remarks>Connects to GARRETRA to query the selected library and obtain all available datasets.</remarks>
			internal bool PopulateDatasets(Collection collection)
			{
				// Casts the parent to Server, so this only works when the library hangs under a
				// server node; the workspace has to be returned on every path.
				GARRETRAWorkspace ws = ((Server)m_Parent).GetWorkspace();
                try
                {
                    // If Assign throws, the workspace is returned and the exception rethrown
                    // before any connection is made.
                    Assign(ws);
                }
                catch
                {
                    ((Server)m_Parent).ReturnWorkspace(ws);
                    throw;
                }

				// The connection string identifies the workspace by ID, which ties the query to
				// the workspace in which the library was just assigned.
				OleDbConnection oconn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + ws.ID);

				try
				{
					oconn.Open();
					// Selects only members of type DATA or VIEW for this libname.
					string sql = "select * from sashelp.vmember where libname='{0}' and memtype in ('DATA' 'VIEW')";
					// Single quotes in the libref are doubled so the value stays inside the SQL
					// literal; a null libref becomes an empty string.
					string memsql = string.Format(CultureInfo.InvariantCulture, sql, (m_Libref ?? string.Empty).Replace("'", "''"));
					OleDbCommand comm = new OleDbCommand(memsql, oconn);
					// CloseConnection makes closing the reader close the connection as well; the
					// outer finally also calls Close on it.
					OleDbDataReader dr = comm.ExecuteReader(CommandBehavior.CloseConnection);	
					
                    try
					{
						while (dr.Read())
						{
							Dataset dataset = new Dataset(dr["memname"].ToString(), this);
                            // Only an index value of exactly "yes" marks the dataset as indexed.
                            dataset.IsIndexed = dr["index"].ToString() == "yes" ? true : false;
                            // Any member type other than DATA is treated as a view, which the
                            // query's filter limits to VIEW.
                            dataset.Type = dr["memtype"].ToString() == "DATA" ? Dataset.eType.Data : Dataset.eType.View;
							// Each dataset is keyed in the collection by its member name.
							collection.Add(dr["memname"].ToString(), dataset);
						}
					}
					
                    finally
					{
						// The command and reader are released even if reading a row throws partway
						// through, in which case rows added so far stay in the collection.
						comm.Dispose();
						dr.Close();
					}
				}
				
                catch(Exception e)
				{
                    // Only exceptions that Server.IsConnectionException rejects are wrapped as
                    // IOMProvider errors; connection exceptions are absorbed and the method
                    // carries on to return true.
                    if (!Server.IsConnectionException(e))
                    {
                        throw new SDSException(eErrorCode.IOMProvider, e);
                    }
				}

                finally
                {
                    // Runs on success and on failure, so the connection is closed and the
                    // workspace goes back to the server in every case after Assign succeeds.
                    oconn.Close();
                    ((Server)m_Parent).ReturnWorkspace(ws);
                }

                return true;
			}
             
			#endregion

            #region Private Methods

            private bool PrepareLibref(out StringBuilder pathStr, out StringBuilder optionStr)
            {
                // Both builders start empty, so callers always get non-null builders, even when
                // false is returned.
                pathStr = new StringBuilder();
                optionStr = new StringBuilder();

                // The metadata modes build a LIBURI option instead of using the path, options or
                // login.
                if (m_AssignMode == eAssignMode.MLEShowAll || m_AssignMode == eAssignMode.MLEShowDefined)
                {
                    // Without a metadata provider the META engine cannot be used, so this throws
                    // ConnectionRequired.
                    OMSProvider provider = this.Broker.OMSProvider;
                    if (provider == null)
                        throw new SDSException(eErrorCode.ConnectionRequired, @"Metadata connection required when using META library engine.");

                    // Looks up which repository holds this library's ID.
                    string defaultRepository = provider.GetRepositoryForObject(this.ID);
                    // The URI selects the library by this object's name and by a deployed server
                    // context named after the owning server.
                    string uriPath = string.Format("GARRETRALibrary?*[@Name='{0}'][DeployedComponents/ServerContext[@Name='{1}']]",
                        m_Name, m_ServerName);

                    // REPNAME is added only when a repository was found; otherwise LIBURI alone is
                    // used.
                    if (!string.IsNullOrEmpty(defaultRepository))
                    {
                        optionStr.AppendFormat(@"REPNAME='{0}' LIBURI=""{1}""", defaultRepository, uriPath);
                    }
                    else
                    {
                        optionStr.AppendFormat(@"LIBURI=""{0}""", uriPath); // same repository as library
                    }
                    // Only MLEShowAll adds METAOUT=DATA; MLEShowDefined leaves it out.
                    if (m_AssignMode == eAssignMode.MLEShowAll) optionStr.Append(@" METAOUT=DATA");
                }
                else
                {
                    // The raw path and options are appended first, and any credentials are
                    // appended after the options.
                    pathStr.Append(m_Path);
                    optionStr.Append(m_Options);

                    // A false return from PreLogin stops here and propagates up so that
                    // LibnameStatement returns null.
                    if (!PreLogin(ref m_Login)) return false; // login required

                    // Credentials are added only in the Cache, Prompt or Fixed login modes; other
                    // modes leave the options as they are.
                    if (Util.IsOneOf(m_LoginMode, eLoginMode.Cache, eLoginMode.Prompt, eLoginMode.Fixed))
                    {
                        // Explicit USER and PASSWORD are added for a fixed login or when the login
                        // came from a prompt; otherwise an auth domain, if set, is used instead.
                        if (m_LoginMode == eLoginMode.Fixed || m_Login.Origin == Login.eOrigin.Prompt)
                        {
                            // Single quotes are doubled inside the quoted values; for example, a
                            // user value a'b is written as USER='a''b'.
                            if (User != null) optionStr.Append(" USER='" + User.Replace("'", "''") + "'");
                            if (Password != null) optionStr.AppendFormat(" PASSWORD='{0}'", Password.Replace("'", "''"));
                        }
                        else if (!string.IsNullOrEmpty(m_AuthDomain))
                        {
                            // The auth domain is inserted without doubling its quotes, unlike the
                            // user and password.
                            optionStr.AppendFormat(" AUTHDOMAIN='{0}'", m_AuthDomain);
                        }
                    }
                }

                // Reached in the metadata modes and in the other modes once login preparation has
                // succeeded.
                return true;
            }

            #endregion
        }
    }
}
