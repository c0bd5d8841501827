namespace GARRETRA.EC.Directory.Model
{
	using System;
	using System.Xml;
	using System.Text;
	using System.Globalization;
	using System.Diagnostics;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Reflection;
	using System.Collections.Concurrent;
	using System.Data;
	using OleDb = System.Data.OleDb;

	using GARRETRA.EC.Directory.Metadata;
	using GARRETRA.EC.Utilities;
	using GARRETRA.EC.Directory;

	using log4net;

	public partial class Server : Connectable, IDisposable
	{
		/// <summary>
		/// Specifies representation mode for binary file transfers.
		/// </summary>
		public enum eMachineType
		{
			/// <summary>
			/// Intel-based CPU.
			/// </summary>
			PC = 0,
			/// <summary>
			/// RISC-based CPU.
			/// </summary>
			UNIX,
			/// <summary>
			/// A mainframe, such as an IBM System/390.
			/// </summary>
			MAINFRAME,
			/// <summary>
			/// An Open VMS CPU.
			/// </summary>
			VMS,
			/// <summary>
			/// An Unknown CPU.
			/// </summary>
			OTHER = 9
		}

		/// <summary>
		/// Connection protocols.
		/// </summary>
		public enum eProtocol
		{
			/// <summary>
			/// Microsoft Component Object Model protocol.
			/// </summary>
			COM = 0,
			/// <summary>
			/// GARRETRA Integrated Object Model, binary protocol.
			/// </summary>
			IOM = 1
		}
		
		/// <summary>
		/// Levels of encryption to use between the metadata server and the object spawner.
		/// </summary>
		public enum eEncryptLevel
		{
			/// <summary>
			/// No encryption.
			/// </summary>
			None = 0,
			/// <summary>
			/// Only credentials are encrypted.
			/// </summary>
			Credentials = 1,
			/// <summary>
			/// All traffic is encrypted.
			/// </summary>
			Everything = 2
		}


		/// <summary>
		/// Known server file systems.
		/// </summary>
		public enum eFileSystem
		{
			/// <summary>
			/// The filesystem has not yet been determined.
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// MVS (at least OS/390 v1.3) vsam file system.
			/// </summary>
			MVS = 1,
			/// <summary>
			/// Unix file system. 
			/// </summary>
			Unix = 2,
			/// <summary>
			/// Windows file system. 
			/// </summary>
			Windows = 3
		}


		/// <summary>
		/// The pre-login grid policy.
		/// </summary>
		public enum eGridPolicy
		{
			/// <summary>
			/// No policy.
			/// </summary>
			None,
			/// <summary>
			/// Always force a grid connection when appropriate.
			/// </summary>
			Force,
			/// <summary>
			/// Always ignore grid options when appropriate.
			/// </summary>
			Ignore
		}


		/// <summary>
		/// Fires when the Server.TransferMode property changes.
		/// </summary>
		public static EventHandler TransferModeChanged;


		/// <summary>
		/// Server initialization parameters.
		/// </summary>
		private string              m_HostName;
		private string              m_EncryptAlgorithm;
		private string              m_FolderRoot              = "."; //this value should be set to "." as the default has changed.
		private string              m_BoundFolderRoots;
		private string              m_LogicalName;
		private string              m_ServerComponentName;
		private string              m_Port;
		private string              m_FailedLoginStr;
		private bool                m_fDoNotDispose;
		private bool                m_fDisposed;
		private Server.eProtocol    m_Protocol;
		private Server.eEncryptLevel m_EncryptLevel;
		private bool m_GridDetected;
		private eGridPolicy         m_EGGridPolicy;
		private eGridPolicy         m_AMOGridPolicy;
		private string              m_GridInitializationProgram  = "";


		/// <summary>
		/// Server connection parameters.
		/// </summary>
		private ServerState         m_ServerState;

		/// <summary>
		/// Workspace state.
		/// </summary>
		private GARRETRAWorkspace        m_WS;
		private Folder              m_UserFolder;
		private Library             m_UserLibrary;
		private volatile Dictionary<string, ClientLibnameInfo> m_AssignedClientLibraries;

		/// <summary>
		/// Data Structure cache.
		/// </summary>
		private object              m_Sync = new object();
		/// <summary>
		/// Guards the check-and-create of the temporary workspace. m_Sync guards connection setup
		/// and the attached workspace.
		/// </summary>
		private object              m_Sync2 = new object();
		private volatile Collection m_Libraries;


		internal struct ConnectionInfo
		{
			public GARRETRAObjectManager.ServerDef serverDef;
			public GARRETRAObjectManager.LoginDef GARRETRALogin;
			public GARRETRAObjectManager.LoginDef OMRLogin;
			public SASOMI.IOMI iOMI;
		}
		internal struct ClientLibnameInfo
		{
			public Library.eAssignMode AssignMode;
			public string AssignOptions;
		}


		internal Server(string name, Broker broker) : base(name, Strings.LocalName, (Base)broker.Root, Base.eNodeType.Tree)
		{
			m_Description        = Strings.LocalDesc;
			m_HostName           = "localhost";
			m_Protocol           = eProtocol.COM;
			m_LoginMode          = Connectable.eLoginMode.None;
			m_FolderRoot         = "$";
			m_ServerState        = new ServerState();
			m_AssignedClientLibraries = new Dictionary<string, ClientLibnameInfo>();
		}


		internal Server(string xmlStr, Base parent) : base(xmlStr, parent, Base.eNodeType.Tree)
		{
			m_FolderRoot  = ".";
			m_GridInitializationProgram = "";
			m_Sync  = new object();
			m_Sync2 = new object();

			string fieldName = null;
			XmlNodeList children;

			#region Initialize instance members from XML.
			try
			{
				// Fields are read from the last child of the stored XML. Unrecognized element
				// names are ignored.
				children = m_XML.LastChild.ChildNodes;
				foreach (XmlNode fieldNode in children)
				{
					fieldName = fieldNode.Name;
					switch (fieldNode.Name)
					{
						case ("HostName"):
						{
							// HostName, Protocol and Port have no null check. An empty element
							// throws and is reported as MetadataMissing for that field.
							m_HostName = fieldNode.FirstChild.Value;
							break;
						}
						case ("Protocol"):
						{
							m_Protocol = (Server.eProtocol) Enum.Parse(typeof(Server.eProtocol), fieldNode.FirstChild.Value);
							break;
						}
						case ("Port"):
						{
							m_Port = fieldNode.FirstChild.Value;
							break;
						}
						case ("EncryptLevel"):
						{
							if(fieldNode.FirstChild != null)
							{
								// Accepts digits or names, case-insensitively. An unknown value or
								// an empty element gives None.
								switch (fieldNode.FirstChild.Value.ToUpperInvariant())
								{
									case ("2"):
									case ("ALL"):
									case ("EVERYTHING"):
									{
										m_EncryptLevel = Server.eEncryptLevel.Everything;
										break;
									}
									case ("1"):
									case ("CREDENTIALS"):
									{
										m_EncryptLevel = Server.eEncryptLevel.Credentials;
										break;
									}
									case ("0"):
									case ("NONE"):
									{
										m_EncryptLevel = Server.eEncryptLevel.None;
										break;
									}
									default:
									{
										m_EncryptLevel = Server.eEncryptLevel.None;
										break;
									}
								}
							}
							else
							{
								m_EncryptLevel = Server.eEncryptLevel.None;
							}
							break;
						}
						case ("EncryptAlgorithm"):
						{
							// An empty optional element keeps the field's current value. continue
							// moves on to the next XML node.
							if (fieldNode.FirstChild == null) continue;
							m_EncryptAlgorithm = fieldNode.FirstChild.Value;
							break;
						}
						case ("FolderRoot"):
						{
							if (fieldNode.FirstChild == null) continue;
							m_FolderRoot = fieldNode.FirstChild.Value;
							break;
						}
						case ("BoundFolderRoots"):
						{
							if(fieldNode.FirstChild == null) continue;
							m_BoundFolderRoots = fieldNode.FirstChild.Value;
							break;
						}
						case ("LogicalName"):
						{
							if (fieldNode.FirstChild == null) continue;
							m_LogicalName = fieldNode.FirstChild.Value;
							break;
						}
						case ("ServerComponentName"):
						{
							if (fieldNode.FirstChild == null) continue;
							m_ServerComponentName = fieldNode.FirstChild.Value;
							break;
						}
						case ("GridDetected"):
						{
							if (fieldNode.FirstChild == null) continue;
							m_GridDetected = XmlConvert.ToBoolean(fieldNode.FirstChild.Value);
							break;
						}
						case ("EGGridPolicy"):
						{
							if (fieldNode.FirstChild == null) continue;
							// Enum.TryParse sets the field to None when the text is not a valid
							// policy name.
							Enum.TryParse(fieldNode.FirstChild.Value, true, out m_EGGridPolicy);
							break;
						}
						case ("AMOGridPolicy"):
						{
							if (fieldNode.FirstChild == null) continue;
							Enum.TryParse(fieldNode.FirstChild.Value, true, out m_AMOGridPolicy);
							break;
						}
						case ("GridInitializationProgram"):
						{
							if (fieldNode.FirstChild == null) continue;
							m_GridInitializationProgram = fieldNode.FirstChild.Value;
							break;
						}
					}
				}
			}
			catch
			{
				// fieldName is the last element reached, which is the one whose parsing failed.
				string msg = string.Format(CultureInfo.InvariantCulture, "Required metadata [{0}] missing or invalid for {1} [{2}]", fieldName, this.GetType().Name, m_Name);
				throw new SDSException(eErrorCode.MetadataMissing, msg);
			}
			#endregion Initialize instance members from XML.

			m_AssignedClientLibraries = new Dictionary<string,ClientLibnameInfo>();
			m_ServerState = new ServerState();
			// The XML is no longer needed once the fields are copied.
			m_XML = null;
		}


		public Server(Server server) : base(server.Name, server.DisplayName, server.Parent, server.NodeType)
        {
            if (server.IsConnected == false) throw new ArgumentException("Server must be connected for copy constructor.", "server");

            m_AuthDomain        = server.m_AuthDomain;
            m_BoundFolderRoots  = server.m_BoundFolderRoots;
            m_Description       = server.m_Description;
            m_EncryptAlgorithm  = server.m_EncryptAlgorithm;
            m_EncryptLevel      = server.m_EncryptLevel;
            m_GridDetected      = server.m_GridDetected;
            m_EGGridPolicy      = server.m_EGGridPolicy;
            m_AMOGridPolicy     = server.m_AMOGridPolicy; 
            m_GridInitializationProgram = server.m_GridInitializationProgram;
            m_FolderRoot        = server.m_FolderRoot;
            m_HostName          = server.m_HostName;
            m_ID                = server.m_ID;
            m_LogicalName       = server.m_LogicalName;
            m_Login             = server.m_Login;
            m_LoginMode         = server.m_LoginMode;
            m_Port              = server.m_Port;
            m_Protocol          = server.m_Protocol;
            m_ServerComponentName = server.m_ServerComponentName;
            // The connection state object is shared with the source by reference, so connecting or
            // disconnecting either one affects both.
            m_ServerState       = server.m_ServerState;
            m_UserFolder        = server.m_UserFolder;
            // Read through the UserLibrary property, so the copy throws NoPoolingSupport when the
            // source server does not support pooling.
            m_UserLibrary       = server.UserLibrary;
            // Dispose does nothing on a copy, so the source keeps the shared pool and cached
            // workspace alive.
            m_fDoNotDispose     = true;

            // Copied into a new dictionary, so later AssignLibrary calls on either instance do not
            // affect the other.
            m_AssignedClientLibraries = new Dictionary<string, ClientLibnameInfo>();
            foreach (var key in server.m_AssignedClientLibraries.Keys)
            {
                m_AssignedClientLibraries.Add(key, server.m_AssignedClientLibraries[key]);
            }

        }

		/// <summary>
		/// Copies a file from the server to the local machine.
		/// </summary>
		/// <param name="remotePath">Specifies the path of the file on the server.</param>
		/// <param name="localPath">Specifies the local destination path.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		public void GetFile(string remotePath, string localPath, eTransferMode mode)
		{
			GARRETRAWorkspace ws = GetWorkspace();
			try
			{
				ws.FileService.GetFile(remotePath, localPath, mode);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
		}


		/// <summary>
		/// Copies a local file to the server.
		/// </summary>
		/// <param name="remotePath">Specifies the destination path on the server.</param>
		/// <param name="localPath">Specifies the path of the local file.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		public void PutFile(string remotePath, string localPath, eTransferMode mode)
		{
			GARRETRAWorkspace ws = GetWorkspace();
			try
			{
				ws.FileService.PutFile(remotePath, localPath, mode);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
		}


		/// <summary>
		/// Copies a file from its own server to this server.
		/// </summary>
		/// <param name="remotePath">Specifies the destination path on this server.</param>
		/// <param name="sourceFile">Specifies the file to copy.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		public void TransferFile(string remotePath, File sourceFile, eTransferMode mode)
		{
			GARRETRAWorkspace sourceWS = sourceFile.Server.GetWorkspace();
			GARRETRAWorkspace ws       = GetWorkspace();
			try
			{
				ws.FileService.TransferFile(sourceWS.FileService, sourceFile.Path, remotePath, mode);
			}
			finally
			{
				sourceFile.Server.ReturnWorkspace(sourceWS);
				ReturnWorkspace(ws);
			}
		}


		/// <summary>
		/// Copies a file from another server to this server.
		/// </summary>
		/// <param name="remotePath">Specifies the destination path on this server.</param>
		/// <param name="sourceServer">Specifies the server holding the file.</param>
		/// <param name="sourcePath">Specifies the path of the file on the source server.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		public void TransferFile(string remotePath, Server sourceServer, string sourcePath, eTransferMode mode)
		{
			if (sourceServer == null || sourceServer.IsConnected == false)
			{
				throw new InvalidOperationException("A connection to the source server is required");
			}
			if (string.IsNullOrEmpty(remotePath))
			{
				throw new ArgumentException("A remote path must be supplied");
			}
			if (string.IsNullOrEmpty(sourcePath))
			{
				throw new ArgumentException("A source path must be supplied");
			}

			GARRETRAWorkspace sourceWS = sourceServer.GetWorkspace();
			GARRETRAWorkspace ws       = GetWorkspace();
			try
			{
				ws.FileService.TransferFile(sourceWS.FileService, sourcePath, remotePath, mode);
			}
			finally
			{
				sourceServer.ReturnWorkspace(sourceWS);
				ReturnWorkspace(ws);
			}
		}


		/// <summary>
		/// Copies a file from the server into a new file in the session's temporary folder.
		/// </summary>
		/// <param name="remotePath">Specifies the path of the file on the server.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		/// <param name="extension">Specifies the extension of the local file.</param>
		/// <returns>The path of the local file.</returns>
		public string GetTempFile(string remotePath, eTransferMode mode, string extension)
		{
			string ext = "";
			if (extension != null)
			{
				// Normalizes the extension: "csv" and ".csv" both give ".csv", and null gives no
				// extension.
				ext = (extension.StartsWith(".", StringComparison.OrdinalIgnoreCase) ? extension : "." + extension);
			}
			// The "N" format gives 32 hex digits without hyphens, so each call produces a new file
			// name.
			string localPath = System.IO.Path.Combine(Util.CurrentSession.TempFolderPath, Guid.NewGuid().ToString("N") + ext);

			GARRETRAWorkspace ws = GetWorkspace();
			try
			{
				ws.FileService.GetFile(remotePath, localPath, mode);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
			return localPath;
		}


		/// <summary>
		/// Copies a local file to a temporary location on the server.
		/// </summary>
		/// <param name="localPath">Specifies the path of the local file.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		/// <returns>The path of the file on the server.</returns>
		public string PutTempFile(string localPath, eTransferMode mode)
		{
			GARRETRAWorkspace ws = GetWorkspace();
			try
			{
				// A null remote path lets the server pick the location, and that path is returned.
				return ws.FileService.PutFile(null, localPath, mode);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
		}


		/// <summary>
		/// Copies the first part of a file from the server into a new file in the session's temporary folder.
		/// </summary>
		/// <param name="remotePath">Specifies the path of the file on the server.</param>
		/// <param name="mode">Specifies the transfer mode.</param>
		/// <param name="extension">Specifies the extension of the local file.</param>
		/// <param name="count">Specifies how much of the file to copy.</param>
		/// <returns>The path of the local file.</returns>
		public string GetTempPartialFile(string remotePath, eTransferMode mode, string extension, long count)
		{
			string ext = "";
			if (extension != null)
			{
				ext = (extension.StartsWith(".", StringComparison.OrdinalIgnoreCase) ? extension : "." + extension);
			}
			string localPath = System.IO.Path.Combine(Util.CurrentSession.TempFolderPath, Guid.NewGuid().ToString("N") + ext);

			GARRETRAWorkspace ws = GetWorkspace();
			try
			{
				ws.FileService.GetPartialFile(remotePath, localPath, mode, count);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
			return localPath;
		}


		/// <summary>
		/// Gets the physical path assigned to a fileref on the server.
		/// </summary>
		/// <param name="fileref">Specifies the fileref.</param>
		/// <returns>The physical path.</returns>
		public string PathFromFileref(string fileref)
		{
			GARRETRAWorkspace ws = GetWorkspace();
			try
			{
				return ws.FileService.PathFromFileref(fileref);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
		}

		/// <summary>
		/// Executes a libname statement on the destination server.  The libref will be
		/// available to users of the server but will not be defined in the underlying metadata.
		/// </summary>
		/// <param name="libref">Specifies the libref to assign.</param>
		/// <param name="engine">Specifies the libname engine.</param>
		/// <param name="path">Specifies the physical path assigned to the libref.</param>
		/// <param name="options">Specifies additional libname options.</param>
		public void AssignLibrary(string libref, string engine, string path, string options)
		{
			GARRETRAWorkspace ws = null;

			try
			{
				ws = GetWorkspace();
				// AttachWorkspace throws if a workspace is already attached, so AssignLibrary
				// cannot be nested on the same instance.
				this.AttachWorkspace(ws);

                // Only the first assignment of a libref is recorded. A reassignment deassigns it
                // first and keeps the options recorded the first time.
                if (m_AssignedClientLibraries.ContainsKey(libref) == false)
                {
                    ClientLibnameInfo info = new ClientLibnameInfo();
                    info.AssignMode = Library.eAssignMode.Client;
                    info.AssignOptions = options;
                    m_AssignedClientLibraries.Add(libref, info);
                }
                else
                {
				    ws.DataService.DeassignLibref(libref);
                }

				GARRETRA.ILibref liba = ws.DataService.AssignLibref(libref, engine, path, options);
                
                if(liba != null)
				{
					Refresh();
				}
			}
			finally
			{
				if (ws != null) this.DetachWorkspace(true);
			}
        }


		/// <summary>
		/// Retrieves the value of the specified GARRETRA system option.
		/// </summary>
		/// <param name="name">Specifies the name of the system option to retrieve.</param>
		/// <returns>The value of the specified GARRETRA system option</returns>
		public string GetGARRETRASystemOption(string name)
		{
			GARRETRAWorkspace ws = null;
			try
			{
				ws = GetWorkspace();
				return ws.GetGARRETRASystemOption(name);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
		}


        /// <summary>
        /// Gets the value of a GARRETRA macro variable.  
        /// </summary>
        /// <param name="macroVar">The name of the macro variable</param>
        /// <returns>The value of the macro variable</returns>
        public string GetGARRETRAMacroValue(string macroVar)
        {
			GARRETRAWorkspace ws = null;
			try
			{
				ws = GetWorkspace();
                return ws.GetGARRETRAMacroValue(macroVar);
			}
			finally
			{
				ReturnWorkspace(ws);
			}
        }


		/// <summary>
		/// Resets the server connection login associated with this Server instance.
		/// </summary>
		public void ResetLogin()
		{
			m_Broker.AuthenticationManager.DeleteLogin(m_Login);
			m_Login.Result = Metadata.Login.eResult.None;
		}


		/// <summary>
		/// Causes a pending connection attempt to be aborted.
		/// </summary>
		public void Cancel()
		{
			// Only a pending attempt is marked. Connect acts on the mark after its create call
			// returns.
			if (m_ServerState.ConnectStatus == ConnectionState.eConnectStatus.Pending)
			{
				m_ServerState.ConnectStatus = ConnectionState.eConnectStatus.Canceled;
			}
		}


		public void ReleasePool()
		{
			lock (s_Pools)
			{
				if (s_Pools.ContainsKey(this.Name))
				{
					// This removes the pool for every instance sharing this Name.
					s_Pools[this.Name].Dispose();
					s_Pools.Remove(this.Name);
				}
			}
		}


		public override void Refresh()
		{
			/// (Re)load library and folder-species objects that are children to this server.

			m_Libraries = null;
			// Clearing the field first forces Libraries to build a new collection.
			m_Libraries = this.Libraries;
		}


		/// <summary>
		/// Gets a workspace with the default behavior (works with pooled workspaces).
		/// </summary>
		/// <returns>A workspace.</returns>
		public GARRETRAWorkspace GetWorkspace()
		{
			return (GetWorkspace(ePriority.Workspace));
		}


		/// <summary>
		/// Gets a workspace with the default behavior (works with pooled workspaces).
		/// </summary>
		/// <returns>A workspace.</returns>
		public GARRETRAWorkspace GetWorkspace(ePriority priority)
		{
			return(GetWorkspace(priority, true));
		}


		public GARRETRAWorkspace GetWorkspace(ePriority priority, bool testWorkspace)
		{
			if (priority == ePriority.Temporary)
			{
                // m_Sync2 makes the check-probe-create sequence atomic per instance. s_WSCache is
                // static, so two instances with the same name can still race. The final read
                // happens outside the lock.
                lock(m_Sync2)
                {
				    if (s_WSCache.ContainsKey(Name) == true)
				    {
					    var temp = s_WSCache[this.Name];

					    if(testWorkspace==true && IsWorkspaceAlive(temp, true) == false)
					    {				
						    s_WSCache.TryRemove(Name, out temp);
					    }
				    } 
				    if (s_WSCache.ContainsKey(Name) == false) 
				    {
					    var newSWS = NewWorkspace(priority);
					    s_WSCache[Name] = newSWS;
				    }
                }
                return s_WSCache[Name];
			}


			// Makes sure the temporary workspace exists before a pooled one is handed out, without
			// probing it. Its identifier is what the parent check below compares against.
			GARRETRAWorkspace WS1 = GetWorkspace(ePriority.Temporary, false);


			// While a workspace is attached, every non-temporary request returns that same
			// workspace. Calls made inside AttachWorkspace/DetachWorkspace therefore all run in
			// one session.
			if (m_WS != null) 
			{
				return m_WS;
			}

			GARRETRA.EC.Utilities.Pool pool = Pool;
			GARRETRAWorkspace   ws = pool.Get(priority) as GARRETRAWorkspace;

			// A pooled workspace is discarded and replaced when its probe fails. When
			// Directory.Version5Pooling is "false", it is also replaced if it was created under a
			// different temporary workspace, for example one created after a reconnect. Only one
			// replacement is attempted.
			if (this.IsWorkspaceAlive(ws, false) == false || ((SystemSettings.Get("Directory.Version5Pooling").ToLowerInvariant().Equals("false")) && ws.ParentWorkspaceID != WS1.Workspace.UniqueIdentifier))
			{
				pool.Return(ws);
				pool.Remove(ws);
				ws = pool.Get(priority) as GARRETRAWorkspace;
			}

			lock (m_Sync)
			{
				if (!IsConnected)
				{
					m_ServerState.Initialize(ws.Workspace);
					CreateUserObjects(ws, priority);
				}
			}

			return ws;
		}


		public void ReturnWorkspace(GARRETRAWorkspace ws)
		{
			// Only pooled workspaces go back to the pool. The attached workspace is returned later
			// by DetachWorkspace, and temporary workspaces stay in s_WSCache until Disconnect or
			// Dispose.
			if (ws != null && ws != m_WS && ws.Priority != ePriority.Temporary)
			{
				GARRETRA.EC.Utilities.Pool pool;
				lock (s_Pools) s_Pools.TryGetValue(m_Name, out pool);
				if (pool != null)
				{
					pool.Return(ws);
				}
			}
		}


		/// <summary>
		/// Shuts down the metadata server connection and all open workspaces.
		/// </summary>
		public void Disconnect()
		{
			lock (m_Sync)
			{
				if (m_WS != null) this.DetachWorkspace(true);

				if (m_UserFolder != null && string.Compare(SystemSettings.Get("Directory.Version5Pooling"), "true", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					try
					{
						// Uses the cached temporary workspace when there is one. Otherwise it
						// creates one, which can open a new connection just to delete the folder.
						var defWS = s_WSCache.ContainsKey(m_Name) ? s_WSCache[this.Name] : GetWorkspace(ePriority.Temporary);
						defWS.FileService.Delete(m_UserFolder);
					}
					catch(Exception ex)
					{
						s_Logger.Error(string.Format("Exception while trying to delete user folder at path {0}.", m_UserFolder.Path), ex);
						// do not allow the exception to get back to the caller
					}					
				}

				m_UserFolder = null;
				m_UserLibrary = null;

                // Removed only after the folder deletion above, which may use it.
                GARRETRAWorkspace deadWS;
                if(s_WSCache.TryRemove(m_Name, out deadWS))
                {
                    deadWS.Dispose();
                }
			
				m_ServerState.Disconnect();
				ReleasePool();
			}
		}

		public void RemoveWorkspace()
		{
			GARRETRAWorkspace deadWS;
			s_WSCache.TryRemove(this.Name, out deadWS);
		}

		private GARRETRAWorkspace NewWorkspace(ePriority priority)
		{
			s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "Workspace request for {0}", m_Name));
			s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  AuthDomain: {0}", m_AuthDomain));
			s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  Priority:\t {0}", priority));

			ConnectionInfo connInfo;
			GARRETRAWorkspace             conn;

			lock (m_Sync)
			{
				if (PrepareForConnection(out connInfo) == false)
				{
					throw new SDSException(eErrorCode.UserCancel, "Canceled by user");
				}
				conn = null;
				if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.MTA)
				{ //If MTA, do the connection on the same thread; just call function.
					conn = MakeConnection(connInfo, priority);
					
				}
				else
				{ //If STA, connect on another thread.
					// An STA caller runs MakeConnection on a pool thread and blocks on EndInvoke
					// while still holding m_Sync. Anything MakeConnection calls must therefore not
					// lock m_Sync, or both threads wait forever. Delegate BeginInvoke is only
					// supported on .NET Framework.
					Func<ConnectionInfo, ePriority, GARRETRAWorkspace> t = MakeConnection;

					IAsyncResult result = t.BeginInvoke(connInfo, priority, null,null);
					conn = t.EndInvoke(result);
				}

				if (priority != ePriority.Temporary)
				{
					// Fetching the temporary workspace may itself call NewWorkspace, which locks
					// m_Sync again. That works here because Monitor is re-entrant for this thread,
					// so this call has to stay outside MakeConnection.
					conn.ParentWorkspaceID = this.GetWorkspace(ePriority.Temporary).Workspace.UniqueIdentifier;
				}
				else
				{
					conn.ParentWorkspaceID = null;
				}
			}
			return conn;
		}

		//For use with Standard Workspace Pooling
		private GARRETRAWorkspace MakeConnection(ConnectionInfo connInfo, ePriority priority)
		{
			GARRETRA.IWorkspace newWS = Connect(connInfo);
			if (newWS == null)
			{
				throw new SDSException(eErrorCode.UserCancel, "Canceled by user");
			}

			if (this.IsConnected == false)
			{ //This must happen before we create the workspace object.
				m_ServerState.Initialize(newWS);
			}

			GARRETRAWorkspace ws = new GARRETRAWorkspace(newWS, priority, this);

			// The first connection creates the user folder and library. Later workspaces reuse
			// them.
			if(m_UserLibrary == null)
			{
				CreateUserObjects(ws, priority);
			}

			if ( priority != ePriority.Temporary)
			{
				// Temporary workspaces skip the autoexec, so the user library is not assigned in
				// them.
				ws.Submit(GetAutoexec());
			}

			ws.SetGARRETRANamingOptions(SystemSettings.Get("Session.ValidVarName"), SystemSettings.Get("Session.ValidMemName"));

			return ws;
		}

		internal void AttachWorkspace(GARRETRAWorkspace ws)
		{
			lock (m_Sync)
			{
				if (m_WS != null) throw new System.InvalidOperationException("A workspace is already attached");
				m_WS = (ws != null ? ws : this.GetWorkspace());
			}
		}
		internal void DetachWorkspace(bool fReturn)
		{
			GARRETRAWorkspace ws;

			lock (m_Sync)
			{
				if (m_WS == null) throw new System.InvalidOperationException("A workspace is not attached");

				// m_WS is cleared before ReturnWorkspace is called. Otherwise the ws != m_WS check
				// there would keep it out of the pool.
				ws   = m_WS;
				m_WS = null;

				if (fReturn)
				{
					this.ReturnWorkspace(ws);
				}
			}
		}

		private bool IsWorkspaceAlive(GARRETRAWorkspace sws, bool fAsync)
		{
			Func<GARRETRA.IWorkspace,bool> Test = (ws) => 
			{
				try
				{ //try to access a property on the workspace object
					bool isAsync = ws.LanguageService.Async;
					s_Logger.Debug("IsWorkspaceAlive() - Test succeeded.");
					return true;
				}
				catch(Exception ex)
				{ //if exception, then it's dead
					s_Logger.Error("IsWorkspaceAlive() - Test failed", ex);
					return false; 
				}
			};
	
			if (fAsync == false) //test synchronously
			{
				return (Test(sws.Workspace));
			}

			// The timeout applies only to this wait. A probe that times out keeps running in the
			// background, and its result is never collected.
			IAsyncResult result     = Test.BeginInvoke(sws.Workspace, null, null);
			// -1 waits indefinitely for the temporary workspace. Other priorities are treated as
			// dead after 30000 ms, which is 30 seconds.
			int          timeOutMS  = ((sws.Priority == ePriority.Temporary) ? -1 : 30000);
			bool         isComplete = result.AsyncWaitHandle.WaitOne(timeOutMS);

			if (isComplete == false)
			{
				return false;
			}
			return (Test.EndInvoke(result));
		}


		internal void PopulateLibraries(ref Collection collection)
		{
			/// Lazily populates the libraries for a server.  Combines both metadata and server information. 

			Collection metaLibraries = new Collection("temp", typeof(Library), Base.eOrigin.Metadata, this, Base.eNodeType.Branch, true, false);
		
			// If the origin of the collection being passed in is already metadata, simply return a metadata collection.
			if ((Base.eOrigin)collection.ItemData == Base.eOrigin.Metadata)
			{
				// A collection whose ItemData is Metadata is replaced outright with metadata-only
				// libraries. The server is not queried in that case.
				collection = metaLibraries;
				return;
			}
			
			// Retrieve live library information from the server and create a dictionary (key by libref)
			Dictionary<string,Library> serverLibraries = GetServerLibraries();

			// Traverse metadata libraries and attempt to match each to information in the server dictionary.
			// If a match is found, we know there is a intersection with respect to libref, emit the library
			// so that the metadata definition is supplemented with server information, and set the origin 
			// to "Origin.Combined".
			foreach (Library metaLibrary in metaLibraries)
			{
				if (serverLibraries.ContainsKey(metaLibrary.Libref) == true) 
				{
					Library serverLibrary = serverLibraries[metaLibrary.Libref];
					serverLibraries.Remove(metaLibrary.Libref);
					metaLibrary.origin |= Base.eOrigin.Live;

					// The server's engine wins unless the server reports META while the metadata
					// already names an engine. For example, metadata "V9" with server "META" keeps
					// V9, but server "BASE" gives BASE.
					if (String.Compare(serverLibrary.Engine, "META", StringComparison.OrdinalIgnoreCase) != 0 || String.IsNullOrEmpty(metaLibrary.Engine))
					{
						metaLibrary.Engine = serverLibrary.Engine;
					}
					collection.Add(metaLibrary.Name, metaLibrary);
				}
				else
				{
					// Library has metadata definition but is not currently assigned.
					if (metaLibrary.AssignMode != Library.eAssignMode.Server)
					{
						// Metadata libraries that are not currently assigned are listed, except
						// those whose AssignMode is Server.
						collection.Add(metaLibrary.Name, metaLibrary);
					}
				}
			}

			// Traverse the remainder of the server library information, these must be client assigned libraries.
			foreach (Library serverLibrary in serverLibraries.Values)
			{
				// Server libraries left unmatched by libref have no metadata definition. They
				// include those registered through AssignLibrary.
				collection.Add(serverLibrary.Name, serverLibrary);
			}

		}

		internal void PopulateBoundFolders(ref Collection collection)
		{
			if (string.IsNullOrEmpty(m_BoundFolderRoots)) return;
			
			StringBuilder sb;
			BoundFolder child;
			// Roots are separated by spaces. Each one gets login wildcard substitution and is
			// upper-cased for both name and path.
			string[] moreRoots = m_BoundFolderRoots.Split(' ');
			foreach (string moreRoot in moreRoots)
			{
				sb = new StringBuilder(moreRoot);
				Util.WildcardSubstitute(sb, m_Login.Userid, m_Login.Password, m_Login.Userid, m_Login.Password);
				child = new BoundFolder(sb.ToString().ToUpperInvariant(), this, this, sb.ToString().ToUpperInvariant());
				collection.Add(child.Name, child);
			}
		}


		/// <summary>
		/// This never returns true. The two listed COM codes are rethrown as ConnectionLost, and
		/// any other exception yields false. Callers that branch on false still see connection loss
		/// as an exception.
		/// </summary>
		internal static bool IsConnectionException(Exception ex)
		{
			if (ex is COMException)
			{ 
			// the RPC server is unavailable OR the object has disconnected from its clients.
				if ((((COMException) ex).ErrorCode == unchecked((int)0x800706BA)) 
					||(((COMException) ex).ErrorCode == unchecked((int)0x80010108)))
				{
					throw new SDSException(eErrorCode.ConnectionLost, ex.Message);
				}
			}
			return false;
		}


		/// <summary>
		/// Connection Errors which are interpretted as authentication problems.
		/// </summary>
		private const uint c_AccessDenied = 0x80070005;
		private const uint c_BridgeCredentials = 0x8004210A;
		private const uint c_DomainMismatch = 0x8004210C;
		private const uint c_LoginFailure = 0x8007052E;
		private const uint c_PasswordExpired = 0x80070532;

		private static bool IsAuthenticationError(COMException ex)
		{
			switch((uint)ex.ErrorCode)
			{
				case c_DomainMismatch:
				case c_AccessDenied:
				case c_BridgeCredentials:
				case c_LoginFailure:
				case c_PasswordExpired:
				{ 
					return true;
				}
			}
			return false;
		}

		private const uint c_ReadError = 0x80042001;
		private const uint c_AuthenticationFailure = 0x80042002;


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		private void Dispose(bool disposing)
		{
			// m_fDisposed is set before any work, so a second call or a call after a failure does
			// nothing.
			if (m_fDisposed || m_fDoNotDispose) return;
			m_fDisposed = true;
			if (!disposing) return;
			
			GARRETRAWorkspace   ws;

			lock (m_Sync)
			{
				if (m_UserFolder != null && GARRETRA.EC.Utilities.SystemSettings.Get("Directory.Version5Pooling").ToLower().Equals("true"))
				{
					ws = null;
					try
					{
						// Deleting the user folder goes through the temporary workspace. Failures
						// are ignored, and the workspace is detached without being returned
						// because it is not pool-managed.
						ws = GetWorkspace(ePriority.Temporary);
						AttachWorkspace(ws);
						ws.FileService.Delete(m_UserFolder);
						m_UserFolder = null;
					}
					catch {}
					finally
					{
						if (ws != null) DetachWorkspace(false);
					}
				}

				// Unlike Disconnect, this path does not call m_ServerState.Disconnect.
				GARRETRAWorkspace deadWS;
				if (s_WSCache.TryRemove(m_Name, out deadWS))
				{
					deadWS.Dispose();
				}

				if (m_WS != null) this.DetachWorkspace(true);

				lock (s_Pools)
				{
					if (s_Pools.ContainsKey(m_Name))
					{ //dispose this server's pool
						s_Pools[m_Name].Dispose();
						s_Pools.Remove(m_Name);
					}
				}
			}
		}


		Dictionary<string, Library> GetServerLibraries()
		{
			Dictionary<string, Library> libraries = new Dictionary<string, Library>();

			string lname = null;
			GARRETRAWorkspace         ws      = null;
			OleDb.OleDbConnection  conn    = null;

            
			try
			{
				ws = GetWorkspace();
				string stmt = "select distinct libname, engine, path, level from sashelp.vlibnam";
				s_Logger.InfoFormat("PopulateLibraries using V9 compatible query on \"{0}\"", m_Name);

				conn = new OleDb.OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + ws.ID);
				conn.Open();
                // A libname can come back in several rows, one per level. The paths are gathered
                // here by level and joined once the reader is closed.
                var libNameList = new Dictionary<string, SortedList<double, string>>();



                var cmd = new OleDb.OleDbCommand(stmt, conn);
				// CloseConnection makes reader.Close shut conn as well. The conn.Close in the
				// outer finally then has no further effect.
				var reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

				try
				{
					while (reader.Read() == true)
					{
						lname = reader["libname"].ToString();
                        if (lname.Equals("SASCATCA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            s_Logger.Debug("Skipping SASCATCA library.");
                            continue;
                        }

                        string lpath = reader["path"].ToString();
                        // The cast requires the provider to return level as a double. A second row
                        // with a level already seen for that libname makes SortedList.Add throw,
                        // which lands in the outer catch.
                        double levelVal = (double)reader["level"];

                        // Only the first row for a libname builds the Library. Later rows only add
                        // their path.
                        if (libraries.ContainsKey(lname))
                        {
                            SortedList<double, string> sl = libNameList[lname];
                            sl.Add(levelVal, lpath);
                        }
                        else
                        {
						    try
						    {
							    Library library      = new Library(this, lname);
							    library.ServerName   = m_Name;
							    library.Engine       = reader["engine"].ToString();
							    library.Path         = lpath;
                                var sl = new SortedList<double, string>();
                                sl.Add(levelVal, lpath); 
                                libNameList.Add(lname, sl);
							    library.origin = Base.eOrigin.Live;

							    if (m_AssignedClientLibraries.ContainsKey(lname))
							    {
								    library.AssignMode = m_AssignedClientLibraries[lname].AssignMode;
								    library.Options    = m_AssignedClientLibraries[lname].AssignOptions;
							    }


							    libraries.Add(lname, library);
						    }
						    catch(Exception ex)
						    {
							    s_Logger.Error(string.Format(CultureInfo.InvariantCulture, "Error setting up library {0}", lname),ex);
						    }

                        }
                    }
				}
				finally
				{
                    reader.Close();

                    // Paths are joined in ascending level order. For example, level 1 "/a" and
                    // level 2 "/b" become "/a, /b". A libname with one row keeps its single path.
                    foreach (var k in libNameList)
                    {
                        var sl = libNameList[k.Key];
                        if (sl.Count > 1)
                        {
                            var cVal = String.Empty;
                            for (int i = 0; i < sl.Count; i++)
                            {
                                if (i > 0)
                                {
                                    cVal += ", ";
                                }
                                cVal += sl.Values[i];
                            }
                            libraries[k.Key].Path = cVal;
                        }
                    }
				}


			}
			catch (Exception ex)
			{
				string msg = string.Format(CultureInfo.InvariantCulture, "PopulateLibraries(): Libref = {0} ExMsg = {1}", lname, ex.Message);
				s_Logger.Error(msg);
				// A connection-loss exception leaves IsConnectionException before this test. Any
				// other failure is wrapped as GARRETRAOperation.
				if (IsConnectionException(ex) == false)
				{
					throw new SDSException(eErrorCode.GARRETRAOperation, ex);
				}
			}
			finally
			{
				if (conn != null) conn.Close();
				ReturnWorkspace(ws);
			}

			return libraries;
		}


        public bool SupportsPooling
        {
            get
            {
                if (IsConnected)
                {
                    // Pooling is refused only on a connected z/OS server whose temp path has no /
                    // or \. An unconnected server reports true.
                    if (OSName.Trim().ToLower().Equals("z/os"))
                    {
                        if (m_ServerState.TempPath.Contains("/") || m_ServerState.TempPath.Contains("\\"))
                        {// TSO Pooling will have /Path/To/Temp
                            return true;
                        }

                        return false;
                    }
                }
                return true;
            }
        }

		public string HostName
		{
			get {return m_HostName;}
			set{m_HostName = value;}
		}
		public string Port
		{
			get{return m_Port;}
			set{m_Port = value;}
		}
		public string EncryptionAlgorithm
		{
			get {return m_EncryptAlgorithm;}
			set {m_EncryptAlgorithm = value;}
		}
		public string FolderRoot
		{
			get { return m_FolderRoot; }
			set { m_FolderRoot = value; }
		}
		public string BoundFolderRoots
		{
			get { return m_BoundFolderRoots; }
			set { m_BoundFolderRoots = value; }
		}
		public Collection BoundFolders
		{
			get
			{
				Collection boundFolders = new Collection(GARRETRA.EC.Directory.Model.Strings.BoundLibraries, typeof(BoundFolder), null, this, Base.eNodeType.Tree, true, false);
				return boundFolders;
			}
		}
		public string LogicalName
		{
			get { return (m_LogicalName); }
		}
		public bool IsConnected
		{
			get {return (m_ServerState.IsConnected);}
		}
		public bool IsUnicode
		{
			get 
			{ 
                // Accepts "UTF-8" or "UTF8" in any case. Any other encoding counts as non-Unicode.
                if (this.Encoding.Equals("UTF-8", StringComparison.OrdinalIgnoreCase)) return true;
                if (this.Encoding.Equals("UTF8", StringComparison.OrdinalIgnoreCase)) return true;
                return false;
			}
		}
		public ConnectionState.eConnectStatus GridConnectionStatus
		{
			get {return (m_ServerState.GridConnectStatus);}
			set
			{
				if (m_ServerState.GridConnectStatus != value)
				{
					m_ServerState.GridConnectStatus = value;
				}
			}
		}
		public Server.eGridPolicy EGGridPolicy
		{
			get { return (m_EGGridPolicy); }
		}
		public Server.eGridPolicy AMOGridPolicy
		{
			get { return (m_AMOGridPolicy); }
		}
		public string GridInitializationProgram
		{
			get { return (m_GridInitializationProgram); }
		}
		public TimeSpan TimeOffset
		{
			get {return (m_ServerState.TimeOffset); }
		}
		public Folder Folder
		{
			get
			{
				GARRETRAWorkspace ws = GetWorkspace();

				try
				{
					StringBuilder tmpFolderRoot = new StringBuilder(m_FolderRoot);

					Util.WildcardSubstitute(tmpFolderRoot, m_Login.Userid, m_Login.Password, m_Login.Userid, m_Login.Password);
					string realRoot = ws.FileService.ResolveRootPath(tmpFolderRoot.ToString());
					// The display name is the substituted root, and the path is the root as
					// resolved on the server.
					return new Folder(tmpFolderRoot.ToString(), this, realRoot, new DateTime(0));
				}
				finally
				{
					this.ReturnWorkspace(ws);
				}
			}
		}
		public Folder UserFolder
		{
			get 
			{
				if (SupportsPooling)
				{
					return m_UserFolder;
				}
				throw new SDSException(eErrorCode.NoPoolingSupport, "The active server does not support workspace pooling.");
			}
		}
		public Library UserLibrary
		{
			get 
			{
				if (SupportsPooling)
				{
					// Each call returns a new Library wrapping the stored one.
					return new Library(this, m_UserLibrary);
				}
				throw new SDSException(eErrorCode.NoPoolingSupport, "The active server does not support workspace pooling.");
			}
		}
		public Collection Libraries
		{
			get
			{
				// m_Libraries is volatile, which makes this double-checked creation valid.
				if (m_Libraries == null)
				{
					lock (m_Sync)
					{
						if (m_Libraries == null)
						{
							m_Libraries = new Collection("Libraries", typeof(Library), Base.eOrigin.Live, this, Base.eNodeType.Branch, true, false);
						}
					}
				}

				return (m_Libraries);
			}
		}


		public static eTransferMode TransferMode
		{
			get {return (s_TransferMode);}
			set
			{
				s_TransferMode = value;
				// The event fires on every set, even when the value is unchanged, with a null
				// sender.
				if(TransferModeChanged != null) TransferModeChanged(null, new EventArgs());
			}
		}
		public static int TransferBufferSize
		{
			get { return(s_TransferBufferSize);}
			set {s_TransferBufferSize = value;}
		}
		public string GARRETRAVersion
		{
			get 
			{
				if (!this.IsConnected)
				{
					throw new System.InvalidOperationException("A server connection is required");
				}

				return m_ServerState.GARRETRAVersion;
			}
		}
		public string GARRETRAVersionLong
		{
			get {return (m_ServerState.GARRETRAVersionLong);}
		}
		public string ServicePackLevel
		{
			get {return (m_ServerState.ServicePackLevel);}
		}
		public string Encoding
		{
			get {return (m_ServerState.Encoding);}
		}
		public string OSName
		{
			get {return (m_ServerState.OSName); }
		}
		public string OSFamily
		{
			get {return (m_ServerState.OSFamily); }
		}
		public string OSVersion
		{
			get {return (m_ServerState.OSVersion); }
		}
		public string JobOrProcessID
		{
			get {return(m_ServerState.JobOrProcessID); }
		}
		public string ServerUserID
		{
			get {return(m_ServerState.ServerUserID); }
		}
		public string ClientUserID
		{
			get {return(m_ServerState.ClientUserID); }
		}
		public string ModelName
		{
			get {return (m_ServerState.ModelName); }
		}
		public string ModelNumber
		{
			get {return (m_ServerState.ModelNumber); }
		}
		public string SerialNumber
		{
			get {return (m_ServerState.SerialNumber); }
		}

		public char PathDelimiter
		{
			get {return(m_ServerState.PathDelimiter);}
		}
		public Server.eFileSystem FileSystem
		{
			get { return m_ServerState.FileSystem; }
		}
		public GARRETRA.EC.Utilities.Pool Pool
		{
			get
			{
				CreatePool();
				lock (s_Pools) return s_Pools[m_Name];
			}
		}


		private static eTransferMode                  s_TransferMode;
		private static int                            s_WSCount;
		/// <summary>
		/// Gets or sets the size of the buffer used in transfering files.
		/// </summary>
		private static int                            s_TransferBufferSize = c_DefaultBufferSize;
		/// <summary>
		/// Pools are static and keyed by server Name, so every Server instance with the same name
		/// shares one pool. That includes copies made by the copy constructor. Releasing or
		/// disposing one instance's pool affects all of them.
		/// </summary>
		private static Dictionary<string, GARRETRA.EC.Utilities.Pool>        s_Pools = new Dictionary<string, GARRETRA.EC.Utilities.Pool>();
		private const  int                            c_DefaultBufferSize = 32767;
		/// <summary>
		/// Holds one Temporary-priority workspace per server Name, shared across instances. Pooled
		/// workspaces record this workspace's UniqueIdentifier as their ParentWorkspaceID.
		/// </summary>
		private static ConcurrentDictionary<string, GARRETRAWorkspace> s_WSCache = new ConcurrentDictionary<string, GARRETRAWorkspace>();
		private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public enum eTransferMode
		{
			/// <summary>
			/// Default, just pump the data.
			/// </summary>
			Binary = 0,
			/// <summary>
			/// Text mode, convert EOL to Utility.EOL
			/// </summary>
			Text,
		}


		private bool PrepareForConnection(out ConnectionInfo connInfo)
		{
			connInfo           = new ConnectionInfo();
			connInfo.serverDef = new GARRETRAObjectManager.ServerDefClass();
			connInfo.serverDef.ServiceName = "";

			connInfo.GARRETRALogin           = new GARRETRAObjectManager.LoginDefClass();
			connInfo.GARRETRALogin.Name      = this.Name;
			connInfo.GARRETRALogin.DomainName= (m_AuthDomain == null ? "" : m_AuthDomain);
			
			if (m_Broker.MetadataManager != null)
			{
				OMSProvider provider = m_Broker.MetadataManager.OMSProvider;

				// On the off chance that the metadata provider is a grid of the same thread type as the server, optimize and pass the 
		        // proveided iomi reference to the workspace for use in provisioning.

				connInfo.iOMI       = provider.Connection as SASOMI.IOMI;
		        connInfo.OMRLogin   = null;

				if (provider.AuthType == OMSProvider.eAuthType.UserPassword)
				{
					GARRETRAObjectManager.LoginDef omrLogin  = new GARRETRAObjectManager.LoginDefClass();

					connInfo.OMRLogin                   = omrLogin;
					omrLogin.Name                       = provider.HostName;
					omrLogin.LoginName                  = provider.Userid;
					omrLogin.Password                   = provider.Password;
				}
			}


			switch (m_Protocol)
			{
				case (eProtocol.COM):
				{
					connInfo.serverDef.Protocol          = GARRETRAObjectManager.Protocols.ProtocolCom;
					connInfo.serverDef.MachineDNSName    = m_HostName;
					break;
				}
				case (eProtocol.IOM):
				{
					connInfo.serverDef.Protocol          = GARRETRAObjectManager.Protocols.ProtocolBridge;
					connInfo.serverDef.MachineDNSName    = m_HostName;
					// Convert.ToInt32 turns a null port into 0 and throws FormatException for a
					// non-numeric port.
					connInfo.serverDef.Port              = Convert.ToInt32(m_Port, CultureInfo.InvariantCulture);
					// Cast by numeric value, so eEncryptLevel's 0/1/2 must keep matching
					// EncryptionLevels.
					connInfo.serverDef.BridgeEncryptionLevel = (GARRETRAObjectManager.EncryptionLevels)m_EncryptLevel; 
					connInfo.serverDef.BridgeEncryptionAlgorithm = (m_EncryptAlgorithm != null ? m_EncryptAlgorithm : "");
					connInfo.serverDef.Name              = (m_ServerComponentName != null ? m_ServerComponentName : "");
					connInfo.serverDef.LogicalName       = m_LogicalName;

					if (m_LoginMode == eLoginMode.IWA)
					{
						connInfo.serverDef.BridgeSecurityPackage = "Negotiate";
					}
					else
					{
                        // A false result propagates up, and NewWorkspace reports it as UserCancel.
                        if (PreLogin(ref m_Login) == false)
                        {
                            return false;
                        }
						connInfo.GARRETRALogin.LoginName = (m_Login.Userid == null ? "" : m_Login.Userid);
						connInfo.GARRETRALogin.Password  = (m_Login.Password == null ? "" : m_Login.Password);
					}
					break;
				}
			}

			return true;
		}

		private GARRETRA.IWorkspace Connect(ConnectionInfo connInfo)
		{
			GARRETRA.IWorkspace ws = null;

            if (m_ServerState.ConnectStatus != ConnectionState.eConnectStatus.Connected)
            {
                m_ServerState.ConnectStatus = ConnectionState.eConnectStatus.Pending;
            }

			// Key for the failed-login check, in the form "name user password". It is null when
			// there is no login name, and a null key never matches.
			string curLoginAndPass = (string.IsNullOrEmpty(connInfo.GARRETRALogin.LoginName) == false ? string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", m_Name, connInfo.GARRETRALogin.LoginName, connInfo.GARRETRALogin.Password) : null);

			try
			{
				// After an authentication failure, the same name, user and password are refused
				// without contacting the server. A success clears the stored key.
				if (!string.IsNullOrEmpty(m_FailedLoginStr) && (curLoginAndPass == m_FailedLoginStr))
				{
					throw new InvalidOperationException("Connection retry attempted with previously failed login");
				}
				m_Broker.ObjectFactory.UseXMLInErrorInfo = false;
				
				// Create option string depending on whether or not to override the server locale setting.
				string deprecatedIOMServerOptions        = "";

				if (!m_Broker.SuppressSettingLocaleOnServer)
				  deprecatedIOMServerOptions = string.Format(CultureInfo.InvariantCulture, "LOCALE={0}", this.Broker.UICulture);

				string loginName;

				if (m_LoginMode == eLoginMode.IWA)
				{
					loginName = Environment.UserName;
				}
				else
				{
					loginName = connInfo.GARRETRALogin.LoginName;
				}

				s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "Attempting connection to {0}", m_Name));
				s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  Machine: {0}@{1}", m_HostName, m_Port));
				s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  LogicalName: {0}", m_LogicalName));
				s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  IOM options: {0}", deprecatedIOMServerOptions));
				s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  LoginMode: {0}", m_LoginMode));
				s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "  Login: Authdomain = {0}, User = {1}", m_AuthDomain, loginName));

				// Without a logical name, the connection uses serverDef and m_Login directly. With
				// one, it goes through the metadata connection and the OMR login.
				if (m_LogicalName == null)
				{
					ws = (GARRETRA.IWorkspace)m_Broker.ObjectFactory.CreateObjectByServer(this.Name, true, connInfo.serverDef, m_Login.Userid, m_Login.Password);
				}
				else
				{
					ws = (GARRETRA.IWorkspace)m_Broker.ObjectFactory.CreateObjectByLogicalNameAndLogins(this.Name, true, connInfo.iOMI, m_LogicalName, connInfo.OMRLogin, connInfo.GARRETRALogin, deprecatedIOMServerOptions);
				}

				// Cancel only takes effect here, after the create call returns. The new workspace
				// is closed and null is returned, which MakeConnection turns into UserCancel.
				if (m_ServerState.ConnectStatus == ConnectionState.eConnectStatus.Canceled)
				{
					m_ServerState.ConnectStatus = ConnectionState.eConnectStatus.None;
					ws.Close();
					return (null);
				}


				m_Broker.ObjectKeeper.AddObject(s_WSCount++, this.Name, ws);
				m_Login.Result       = Metadata.Login.eResult.Success;
				m_FailedLoginStr     = null;


				s_Logger.Info("Connection successful");
			}
			catch (Exception ex)
			{
				if (s_Logger.IsErrorEnabled)
				{
					StringBuilder   msg = new StringBuilder();

					msg.AppendFormat(CultureInfo.InvariantCulture, "Connection failed to {0}:{1}\r\n", m_HostName, m_Port);
					msg.AppendFormat("Message from exception follows: {0}\r\n", ex.Message);
					s_Logger.Error(msg.ToString());
				}

                m_ServerState.ConnectStatus = ConnectionState.eConnectStatus.None;

				COMException coEx = ex as COMException;

				if (coEx != null && IsAuthenticationError(coEx))
				{
					m_Login.Result = Metadata.Login.eResult.Failure;
					m_FailedLoginStr = curLoginAndPass;

					// This value equals c_PasswordExpired. Only that code gets the OSLoginFailure
					// detail.
					var detCode = (coEx.ErrorCode == unchecked((int)0x80070532) ? eDetailCode.OSLoginFailure : eDetailCode.Unspecified);

					throw new SDSException(eErrorCode.Authentication, detCode, coEx);
				}
				else
				{
					throw new SDSException(eErrorCode.Connection, ex);
				}
			}
			finally
			{
				// Runs whether the connection succeeds or fails.
				if (m_LoginMode == eLoginMode.Cache)
				{
					this.PostLogin(ref m_Login);
				}
			}
			
			return ws;	
		}


		private string GetAutoexec()
		{
			StringBuilder sb = new StringBuilder();
			// The resource is optional. When it is missing, the autoexec holds only the user
			// libname statement and any options.
			string resName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", "GARRETRA.EC.Directory", "Sascode", "autoexec.garretra");
			System.IO.Stream stream = this.GetType().Assembly.GetManifestResourceStream(resName);
			if (stream != null)
			{
				System.IO.StreamReader reader = new System.IO.StreamReader(stream);
				string data = reader.ReadToEnd();
				sb.AppendLine(data);
			}
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "libname {0} BASE '{1}';", this.UserLibrary.Libref, this.UserLibrary.Path));

			sb.AppendLine();
			if (!string.IsNullOrEmpty(m_Options))
			{
				sb.AppendLine(m_Options);
				sb.AppendLine();
			}

			return sb.ToString();
		}


		private void CreateUserObjects(GARRETRAWorkspace ws, ePriority priority)
		{
			if (this.SupportsPooling)
			{
				// Creates one uniquely named "EC_" folder under the server temp path for each
				// instance. MakeConnection calls this only while m_UserLibrary is null.
				string path = ws.FileService.CreateDirectory(m_ServerState.TempPath, string.Format("EC_{0}", Util.GetUniqueKey(8, true)));
				s_Logger.DebugFormat("Called CreateUserObjects(ws.{0}, {1})\r\nPath={2}", ws.Workspace.UniqueIdentifier, priority.ToString(), path);
				m_UserFolder = new Folder("User Folder", this, path, DateTime.UtcNow);
				// "UL" plus a 6-character key makes an 8-character libref.
				m_UserLibrary = new Library(this, string.Format(CultureInfo.InvariantCulture, "UL{0}", Util.GetUniqueKey(6, true).ToUpperInvariant()), path, null);

			}
		}

		private void CreatePool()
		{
			lock (s_Pools)
			{
				if (!s_Pools.ContainsKey(m_Name))
				{
					// The factory captures the instance that first creates the pool for this name.
					// Later instances with the same name get workspaces built by that first
					// instance's NewWorkspace.
					Func<ePriority, IPoolable> newworkspace2 = (p) => { return NewWorkspace(p); };

					s_Pools.Add(m_Name, new GARRETRA.EC.Utilities.Pool(newworkspace2));
				}
			}
		}
	}
}
