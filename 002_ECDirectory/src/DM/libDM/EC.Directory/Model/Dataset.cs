using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model {
	/// <summary>
	/// Provides access to a library
	/// </summary>
	public sealed partial class Broker : IDisposable {
		internal const string c_FileProviderName = "SDSFileProvider.xml";
		internal const string c_LocalName = "local";

		const int			  c_DMRRefresh = 101;
		private delegate void ObjectMgrDelegate();

		public EventHandler StateChanged;
		public EventHandler NotifyReceived;
		public EventHandler<WorkspaceTimeoutEventArgs> WorkspaceTimeout;

		static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region Member Variables
		System.Reflection.Assembly		m_Assembly = null;
		string							m_AssemblyName = null;
		string							m_SoftwareComponent = null;
		bool							m_fDisposed = false;
		bool							m_fRestrictMode;

		Metadata.MetadataManager		m_MM = null;
		Metadata.AuthenticationManager	m_AuthMgr = null;
		ManualResetEvent				m_OMCreateSync = new ManualResetEvent(false);
		Root							m_Root = null;
		IDatasetCopy					m_iDatasetCopy;

		[NonSerializedAttribute]
		GARRETRAObjectManager.ObjectFactoryMulti2 m_ObjectFactory;
		[NonSerializedAttribute]
		GARRETRAObjectManager.ObjectKeeper m_ObjectKeeper;

        static DMR s_DMR;
		#endregion

		#region Constructor
		internal Broker(Metadata.Provider provider) {
			m_Root = new Root(this);
			m_Assembly = System.Reflection.Assembly.GetExecutingAssembly();
			m_AssemblyName = new System.Reflection.AssemblyName(m_Assembly.FullName).Name;
			ApplicationName = provider.ApplicationName;
			UICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

			try {
				// Any failure here is swallowed, and NotifyReceived then never fires. s_DMR is
				// static, so each new Broker replaces the instance held by the previous one.
				s_DMR = new DMR( "SDS.Model.Broker", DMR.eScope.Machine, true );
				s_DMR.MessageReceived+=new EventHandler(OnDMR);
			} catch {}

			ObjectMgrDelegate del = new ObjectMgrDelegate(CreateObjectMgr);
			// CreateObjectMgr runs on a thread-pool thread, and m_OMCreateSync is set only at its
			// end. If the factory construction throws, the event is never set and the constructor
			// waits the full 5000 ms. After that wait it continues whether or not ObjectFactory
			// and ObjectKeeper exist.
			del.BeginInvoke(null,null);
		
			// Wait for object manager creation
			m_OMCreateSync.WaitOne(5000, false);

			// Complete object manager factory initialization
			if (!provider.IsConnected)
				provider.Connect();

			// Only an OMS provider gets a metadata manager. With any other provider m_MM stays
			// null, PopulateFromMetadata returns without adding items, and the Library and OM
			// delete paths cannot run.
			Metadata.OMSProvider omsProvider = provider as Metadata.OMSProvider;
			if (omsProvider != null) {
				m_MM = new Metadata.MetadataManager(omsProvider);
				m_AuthMgr = new Metadata.AuthenticationManager(omsProvider);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns instance of requested object location
		/// </summary>
		/// <param name="objReference">Object reference. May be a SBIP URL or
		/// fullname path like "/Metaserver:GARRETRA.EC.Directory.Model.Dataset/Libraries/SCORE/Datasets/DEMO".</param>
		/// <returns>Object instance corresponding to object reference</returns>
		public Base GetObject(string objReference) {

			// Support optional SBIP://METASERVER prefix
			string ref2 = objReference;
			if (ref2.ToUpperInvariant().StartsWith("SBIP://METASERVER")) {
				ref2 = ref2.Substring("SBIP://METASERVER".Length);
			}

			// Translate SBIP to Full Name if necessary
			ref2 = (ref2.StartsWith("/", StringComparison.OrdinalIgnoreCase) && (ref2.EndsWith(")", StringComparison.OrdinalIgnoreCase) || ref2.IndexOf(':') < 0)) ? FullNameFromSBIP(ref2) : ref2;

			// SBIP translation above runs outside this try, so malformed SBIP syntax throws
			// instead of returning null.
			Base obj = m_Root;
			try {
				// Both '/' and '\' separate items, and empty items are dropped. For
				// "/Metaserver:X/Libraries/SCORE/Datasets/DEMO" the walk reads Root.Libraries,
				// then collection["SCORE"], then .Datasets, then ["DEMO"]. A missing item makes
				// the next step fail, and that failure turns into a null return.
				string[] pathItems = ref2.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
				
				// Start at 1 for /Metaserver:GARRETRA.EC.Directory.Model.Dataset/Libraries/SCORE/Datasets/DEMO syntax
				for (int itemNum = 1; itemNum < pathItems.Length; itemNum++) {
					string itemName = pathItems[itemNum];
					Collection coll = obj as Collection;
					if (coll != null)
						obj = coll[itemName] as Base;
					else
						obj = obj.GetType().InvokeMember(itemName, System.Reflection.BindingFlags.GetProperty |
							System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, 
							null, obj, null, System.Globalization.CultureInfo.InvariantCulture) as Base;
				}
			} catch {
				return null;
			}

			return obj;
		}

		/// <summary>
		/// Delete an object from the SDS database
		/// </summary>
		/// <param name="obj">Object to delete</param>
		public void DeleteObject(Base obj) {

			if (obj == null)
				throw new ArgumentNullException("obj");

			// Dispatch uses the runtime type's simple name, so a derived class with another name
			// falls to the default case.
			string typeName = obj.GetType().Name;
			switch (typeName) {
				// Library deletion goes through the metadata manager only.
				case "Library":
					m_MM.DeleteObject(typeName, new string[] { obj.ID } );
					break;
				// A failure to delete content is only logged, and the metadata object is still
				// deleted. ContentServiceType is read inside the try, so a bad setting is logged
				// here too.
				case "OMFolder":
					// Try to delete content folder first
					try {
						OMFolder folder = obj as OMFolder;
                        if (ContentServiceType != eContentService.OptionalLocalFiles)
                            folder.DeleteContentFolder();
					} catch (Exception copyEx) {
						s_Logger.Info("Exception while deleting content folder.", copyEx);
					}
					m_MM.DeleteObject(typeName, new string[] { obj.ID });
					break;
				case "EGProject":
				case "AMOExcelDocument":
				case "AMOWordDocument":
				case "AMOPPDocument":
				case "SGAWorkspace":
					// Try to delete content if it exists
					try {
						ProjectBase project = obj as ProjectBase;
                        if (ContentServiceType != eContentService.OptionalLocalFiles)
                            project.DeleteContent();
					} catch (Exception copyEx) {
						s_Logger.Info("Exception while deleting content.", copyEx);
					}
					m_MM.DeleteObject(typeName, new string[] { obj.ID });
					break;
				case "Folder":
					// Folder and File remove themselves and do not need the metadata manager.
					Folder folder2 = obj as Folder;
					folder2.Delete();
					break;
				case "File":
					File file = obj as File;
					file.Delete();
					break;
				default:
					ArgumentException ae = new ArgumentException("Delete not supported for requested object");
					ae.Data["typeName"] = typeName;
					throw ae;
			}
		}

		/// <summary>
		/// Forces Broker to rediscover all child objects
		/// </summary>
		public void Refresh() {
			m_Root.Refresh();
		}

		/// <summary>
		/// New object without an instance
		/// </summary>
		/// <param name="objType">Type of SDS object to create</param>
		/// <returns>Created object type</returns>
		public Base NewObject(System.Type objType) {
			// objType must derive from Base and have a non-public parameterless constructor.
			// Broker is assigned only after construction.
			Base rc = objType.InvokeMember(objType.Name, System.Reflection.BindingFlags.Instance |
				System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.NonPublic, 
				null, null, null, System.Globalization.CultureInfo.InvariantCulture) as Base;
			rc.Broker = this;
			return rc;
		}

		internal void RaiseWorkspaceTimeout(object sender, ref WorkspaceTimeoutEventArgs ea) {
			if (WorkspaceTimeout != null) {
				WorkspaceTimeout(sender, ea);
			} else {
				s_Logger.Error("No WorkspaceTimeout handler, so indicating to restart workspace.");
				// With no subscriber the workspace is abandoned. A subscriber decides by setting
				// ea.Action.
				ea.Action = WorkspaceTimeoutEventArgs.eActions.Abandon;
			}
		}

		/// <summary>
		/// Calls metadata manager to put xml
		/// </summary>
		/// <param name="type">Type of object (name determines node tag)</param>
		/// <param name="xml">xml string</param>
		internal void PutObject(System.Type type, string xml) {
			m_MM.PutObject(type.Name, xml);
		}

		/// <summary>
		/// Populate a Collection using metadata or live provider
		/// </summary>
		/// <param name="collection">Collection</param>
		internal void PopulateCollection(Collection collection) {

			switch (collection.ItemType.Name) {
				// Populate by instance type
				case "Server":
					// Metadata servers are added first, so a metadata server named "local" keeps
					// the key and the local root is dropped as a duplicate.
					PopulateFromMetadata(collection);
					// Kludge add local root
					collection.Add(c_LocalName, new Server(c_LocalName, this));
					break;
				case "OMFolder":
				case "OMCube":
				case "OMDataset":
				case "OMFile":
				case "StoredProcess":
				case "Report":
				case "InformationMap":
				case "EGProject":
				case "AMOExcelDocument":
				case "AMOWordDocument":
				case "AMOPPDocument":
				case "SGAWorkspace":
				case "Dashboard":
				case "Indicator":
				case "StMReport":
				case "BIReport":
					PopulateFromMetadata(collection);
					break;
				case "Dataset":
					((Library)collection.Parent).PopulateDatasets(collection);
					break;
				case "PrivateOlapServer":
					// In restrict mode this collection stays empty but is still marked Populated.
					if (!RestrictMode)
						PopulateFromFileProvider(collection);
					break;
				// A Column collection under a non-Dataset parent stays empty.
				case "Column":
					// Column
					if (collection.Parent is Dataset)
						((Dataset)collection.Parent).PopulateColumns(collection);
					break;
				case "Folder":
				case "File":
					// The parent of a Folder or File collection must be a Folder.
					Folder fldr = collection.Parent as Folder;
					fldr.Populate(fldr.Path, collection);
					break;
				// Populate by instance data
				case "Library":
					// ItemData must be a boxed Base.eOrigin. Any other origin value leaves the
					// collection empty.
					switch ((Base.eOrigin)collection.ItemData) {
						case Base.eOrigin.Metadata:
							PopulateFromMetadata(collection);
							break;
						// Perform live provider operation
						case Base.eOrigin.Live:
						case Base.eOrigin.All:
							((Server)collection.Parent).PopulateLibraries(ref collection);
							break;
					}
					break;
				// BoundLibrary and BoundDataset
				case "BoundFolder":
					switch (collection.Parent.GetType().Name) {
						case "Server":
							((Server)collection.Parent).PopulateBoundFolders(ref collection);
							break;
						case "BoundFolder":
							((BoundFolder)collection.Parent).PopulateBoundFolders(ref collection);
							break;
						default:
							throw new InvalidOperationException("Population not supported for requested collection type");
					}
					break;
				case "BoundLibrary":
					((BoundFolder)collection.Parent).PopulateBoundLibraries(ref collection);
					break;
				case "BoundDataset":
					((BoundLibrary)collection.Parent).PopulateBoundDatasets(ref collection);
					break;
				default:
					throw new ArgumentException(string.Format("Object type {0} not supported",collection.ItemType.Name),"collection.ItemType");
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Access to Root object
		/// </summary>
		public Root Root {
			get { return m_Root; }
		}

		/// <summary>
		/// Direct access to Metadata provider. May be null if using file provider
		/// </summary>
		public Metadata.OMSProvider OMSProvider {
			get { 
				if (m_MM == null)
					return null;
				else
					return m_MM.OMSProvider;
			}
		}

		/// <summary>
		/// Direct access to metadata authentication manager. May be null if using file provider
		/// </summary>
		public Metadata.AuthenticationManager AuthenticationManager {
			get { return m_AuthMgr; }
		}

		/// <summary>
		/// Application name (used in audit trail only)
		/// </summary>
		public string ApplicationName { get; set; }

		/// <summary>
		/// Dataset copier interface
		/// </summary>
		public IDatasetCopy DatasetCopy {
			get { return m_iDatasetCopy; }
			set { m_iDatasetCopy = value; }
		}

		/// <summary>
		/// This flag is used to indicate if we're operating in restricted mode ( only OMS server data supported )
		/// </summary>
		public bool RestrictMode {
			get { return m_fRestrictMode; }
			set { m_fRestrictMode = value; }
		}

		/// <summary>
		/// Gets or sets software component to search in metadataa.
		/// </summary>
		/// <value>
		/// Software component value.
		/// </value>
		public string SoftwareComponent {
			get { return m_SoftwareComponent; }
			set { m_SoftwareComponent = value; }
		}

		/// <summary>
		/// Gets or sets the locale information used by the Broker and it's children.
		/// </summary>
		public System.Globalization.CultureInfo UICulture {
			// Strings.Culture is static, so setting this changes the culture for every Broker in
			// the process.
			get { return Strings.Culture; }
			set { Strings.Culture = value; }
		}

		///<summary>
		/// Gets or sets a boolean to indicate that the OM Object Factory property ApplicationLocale should 
		/// NOT be set. 
		///</summary>
		///<remarks>
		/// This flag essentially specifies that the effective locale for the OM Object factory is acting in a 
		/// "server" context. ( Previously this flag was tied to the setting of the "ApplicationName" property )
		///</remarks>
		public bool SuppressSettingLocaleOnServer { get; set; }

		/// <summary>
		/// Metadata access object. For internal use only.
		/// </summary>
		internal Metadata.MetadataManager MetadataManager {
			get { return m_MM; }
		}

		/// <summary>
		/// Provides access to COM object factory
		/// </summary>
		internal GARRETRAObjectManager.ObjectFactoryMulti2 ObjectFactory {
			get { return m_ObjectFactory; }
		}

		/// <summary>
		/// Provides access to COM object keeper
		/// </summary>
		internal GARRETRAObjectManager.ObjectKeeper ObjectKeeper {
			get { return m_ObjectKeeper; }
		}
		#endregion
	
		#region Dispose
		/// <summary>
		/// The setting is parsed on every read and ignores case. A value that is not an
		/// eContentService name makes Enum.Parse throw.
		/// </summary>
		internal static eContentService ContentServiceType {
			get {
				return (eContentService)Enum.Parse(typeof(eContentService), SystemSettings.Get("Directory.ContentService"), true);
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Repeated calls do nothing. The provider is disconnected only when a metadata manager
		/// exists.
		/// </summary>
		private void Dispose(bool disposing) {
			if (m_fDisposed)
				return;

			m_fDisposed = true;
			if (disposing) {
				m_Root.Dispose();
				if (m_MM != null)
					m_MM.OMSProvider.Disconnect();
				m_OMCreateSync.Close();
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Set() is the last step so that waiters see both the factory and the keeper assigned.
		/// Only InvalidCastException is handled when setting the application name, and any other
		/// exception leaves the event unset.
		/// </summary>
		private void CreateObjectMgr() {
			m_ObjectFactory = new GARRETRAObjectManager.ObjectFactoryMulti2();
			m_ObjectFactory.UseXMLInErrorInfo = false;
			if ( SystemSettings.Get("Directory.SuppressAppName").ToUpper() != "TRUE" ) {
				try {
					GARRETRAObjectManager.IApplicationNameContext appContext =  m_ObjectFactory as GARRETRAObjectManager.IApplicationNameContext;
					if (appContext != null)
						appContext.ApplicationName = ApplicationName;
				}
				// On Java VM exception is thrown if IApplicationNameContext is not supported
				catch (InvalidCastException ex) {
					s_Logger.Warn("Exception caught attempting to set ApplicationName. Suspect the Integration Technologies Client needs updated.\r\n", ex);
				}
			}
			m_ObjectKeeper = new GARRETRAObjectManager.ObjectKeeper();
			m_OMCreateSync.Set();
		}

		private void PopulateFromMetadata(Collection collection) {

			if (m_MM == null)
				return;

			string typeName = collection.ItemType.Name;

			string[] attrib = new string[4] as string[];
			attrib[0] = collection.Parent.GetType().Name;
			attrib[1] = collection.Parent.Name;
			attrib[2] = collection.ItemData as string;
			// attrib holds the parent class name, the parent name, the ItemData string (null if
			// not a string) and, only for OM parents or OMFolder items, the parent path. The root
			// maps to "/".
			if (collection.Parent as OMBase != null || typeName == "OMFolder") {
				attrib[3] = (collection.Parent.NodeType == Base.eNodeType.Root) ? "/" : (collection.Parent as OMBase).Path;
			}
			List<string> xml = m_MM.GetObjects( typeName, attrib );
			if (xml == null)
				return;

			// Lookup ignores case and throws if no model class has this name. Each XML string is
			// passed to a non-public (string, Base) constructor, and duplicate names are dropped
			// by Add.
			Type type = m_Assembly.GetType("GARRETRA.EC.Directory.Model." + typeName, true, true);
			foreach (string xmlStr in xml) {
				// Create by metadata

				object[] argsMeta;
				switch (typeName) {
					case "Server":
					case "Library":
					case "OMFolder":
					case "OMDataset":
					case "OMFile":
					case "StoredProcess":
					case "EGProject":
					case "SGAWorkspace":
					case "AMOExcelDocument":
					case "AMOWordDocument":
					case "AMOPPDocument":
					case "InformationMap":
					case "Dashboard" :
					case "Indicator":
					case "Report":
					case "StMReport":
					case "BIReport":
						argsMeta = new object[] { xmlStr, collection.Parent };
						break;
					default:
						InvalidOperationException ioe = new InvalidOperationException("Create from metadata not supported for requested collection type");
						ioe.Data["className"] = typeName;
						throw ioe;
				}

				Base sdsObj = type.InvokeMember(typeName,
					System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.NonPublic |
					System.Reflection.BindingFlags.Instance, null,null, argsMeta,
					System.Globalization.CultureInfo.InvariantCulture) as Base;
				collection.Add(sdsObj.Name, sdsObj);
			
			}
		}

		/// <summary>
		/// This mirrors PopulateFromMetadata, except that attrib[3] carries the parent SBIP rather
		/// than the path. Created objects get m_Root as parent, not the collection's parent.
		/// </summary>
		private void PopulateFromFileProvider(Collection collection) {

			string typeName = collection.ItemType.Name;

			string[] attrib = new string[4] as string[];
			attrib[0] = collection.Parent.GetType().Name;
			attrib[1] = collection.Parent.Name;
			attrib[2] = collection.ItemData as string;
			if (collection.Parent as OMBase != null || typeName == "OMFolder") {
				attrib[3] = (collection.Parent.NodeType == Base.eNodeType.Root) ? "/" : (collection.Parent as OMBase).SBIP;
			}

			List<string> xml = new FileProvider().GetObjects( typeName, attrib );
			if (xml == null)
				return;

			// The type resolves only if the assembly's simple name matches the model namespace.
			Type type = m_Assembly.GetType(string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0}.{1}",m_AssemblyName,typeName), true, true);
			foreach (string xmlStr in xml) {

				// Create from file provider
				object[] argsFile;
				switch (typeName) {
					case "PrivateOlapServer":
						argsFile = new object[] {xmlStr, m_Root };
						break;
					default:
						throw new System.InvalidOperationException("Create from file provider not supported for requested collection type: " + typeName);
				}

				Base sdsObj = type.InvokeMember(typeName,
					System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.NonPublic |
					System.Reflection.BindingFlags.Instance, null, null, argsFile,
					System.Globalization.CultureInfo.InvariantCulture) as Base;
				collection.Add(sdsObj.Name, sdsObj);
			}
		}

		/// <summary>
		/// The DMR message text is passed as the sender, with null event args.
		/// </summary>
		private void OnDMR(object sender,EventArgs e) {

			DMRMessage dmrMsg = (DMRMessage)sender;
			if (NotifyReceived != null)
				NotifyReceived(dmrMsg.Text,null);
		}
		#endregion

		#region Internal methods

		internal void FireStateChange(Base sdsObj) {
			if (StateChanged != null)
				StateChanged(sdsObj, null);
		}

		/// <summary>
		/// Connvert SBIP string to full name mechanism
		/// </summary>
		/// <param name="sbip">SBIP string</param>
		/// <returns>full name mechanism</returns>
		internal static string FullNameFromSBIP(string sbip) {

			// An empty string also raises ArgumentNullException, not only null.
			if (string.IsNullOrEmpty(sbip))
				throw new ArgumentNullException("sbip");

			sbip = OMBase.NormalizeFileSBIP(sbip);
			if (!sbip.EndsWith(")",StringComparison.OrdinalIgnoreCase)) {
				ArgumentException ae = new ArgumentException("Invalid SBIP syntax");
				ae.Data["sbip"] = sbip;
				throw ae;
			}
			int opIdx = sbip.LastIndexOf('(');
			if (opIdx < 0) {
				ArgumentException ae = new ArgumentException("Invalid SBIP syntax");
				ae.Data["sbip"] = sbip;
				throw ae;
			}

			// Example: "/A/B(Folder)" has length 12 and its last '(' at 4, so publicType is
			// Substring(5, 12-4-2=6) = "Folder" and path is Substring(0, 12-6-2=4) = "/A/B". Only
			// the last '(' counts, so "/A(1)/B(Folder)" keeps "/A(1)/B" as the path.
			string publicType = sbip.Substring(opIdx+1,sbip.Length-opIdx-2);
			string path = sbip.Substring(0,sbip.Length-publicType.Length-2);
			string[] pathNodes = path.Split(new char[] {'/'},StringSplitOptions.RemoveEmptyEntries);
			string objType = Util.PublicTypeToClassName(publicType);

			System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0}:",objType));
			// Nodes [A, B] give "<Class>:/OMFolders/A/<Collection>/B". An SBIP with no path nodes
			// yields just "<Class>:". GetObject skips the leading "<Class>:" item when walking
			// this result.
			for (int nodeIdx = 0; nodeIdx < pathNodes.Length; nodeIdx++) {
				if (nodeIdx == pathNodes.Length - 1) 
					// Last node is object node and requires special treatment
					sb.AppendFormat("/{0}/{1}",Util.ClassNameToCollectionName(objType),pathNodes[nodeIdx]);
				else
					// Intermediate nodes can be OMFolders as well as physical library and schema so we only enforce OMFolders as best effort
					sb.AppendFormat("/OMFolders/{0}",pathNodes[nodeIdx]);
			}

			return sb.ToString();
		}
		#endregion

	}

	#region Classes

    #region WorkspaceTimeoutEventArgs
    /// <summary>
    /// Action starts as Block, the first enum value, until a handler changes it.
    /// </summary>
    public class WorkspaceTimeoutEventArgs : EventArgs {

        public enum eActions { Block, Wait, Abandon };

        public int Timeout { get; set; }

        public eActions Action { get; set; }

        public Server Server { get; set; }

        public GARRETRAWorkspace Workspace { get; set; }

    }
    #endregion WorkspaceTimeoutEventArgs

    /// <summary>
	/// Channel node
	/// </summary>
	public class Channel : Base {

		public enum eTransport { Archive, WebDAV };

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xmlStr">XML Node String</param>
		/// <param name="parent">Parent Library Schema object</param>
		internal Channel(string xmlStr, Base parent) : base(xmlStr, parent, Base.eNodeType.Leaf) {
			// Archive stays in effect when DefaultTransport is absent or is not exactly "archive"
			// or "webdav", since the match is case-sensitive.
			Transport = eTransport.Archive;

			// Decode Library Schema defn
			string fieldName = null;
			try {
				// Only children of the last child node are read, and unknown element names are
				// ignored. Empty elements leave their property null, and any failure is rethrown
				// as an XMLParse SDSException carrying the XML and the field being read.
				System.Xml.XmlNodeList channels = m_XML.LastChild.ChildNodes;
				foreach (System.Xml.XmlNode channel in channels) {
					fieldName = channel.Name;
					switch(channel.Name) {
						case "LogicalArchivePath":
							if (channel.FirstChild == null)
								break;
							LogicalArchivePath = channel.FirstChild.Value;
							break;
						case "PhysicalArchivePath":
							if (channel.FirstChild == null)
								break;
							PhysicalArchivePath = channel.FirstChild.Value;
							break;
						case "DefaultTransport":
							if (channel.FirstChild == null)
								break;
							switch (channel.FirstChild.Value) {
								case "archive":
									Transport = eTransport.Archive;
									break;
								case "webdav":
									Transport = eTransport.WebDAV;
									break;
							}
							break;
						case "URI":
							if (channel.FirstChild != null)
								URI = channel.FirstChild.Value;
							break;


					}
				}
			} catch (Exception ex) {
				SDSException sds = new SDSException(eErrorCode.XMLParse, ex);
				sds.Data["xmlStr"] = xmlStr;
				sds.Data["fieldName"] = fieldName;
				throw sds;
			}

			// Ditch XML
			m_XML = null;

		}

		/// <summary>
		/// Logical Archive Path
		/// </summary>
		public string LogicalArchivePath { get; private set; }

		/// <summary>
		/// Physical Archive Path
		/// </summary>
		public string PhysicalArchivePath { get; private set; }
		
		/// <summary>
		/// URI - WebDAV channels only
		/// </summary>
		public string URI { get; private set; }

		/// <summary>
		/// Default transport
		/// </summary>
		public eTransport Transport { get; private set; }
	}

	/// <summary>
	/// Object collection node
	/// </summary>
	public sealed class Collection : Base, ICollection<Base>, IEnumerable<Base> {

		static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Count is captured when the enumerator is created, and items are read by position from
		/// the key-sorted Values. Items therefore come in key order, and items added afterwards are
		/// not visited.
		/// </summary>
		private class CollectionEnumerator : IEnumerator<Base> {
			private Collection m_Collection;
			private int m_Count;
			private int m_CurItem;
			private bool m_fDisposed;

			public CollectionEnumerator(Collection coll) {
				m_Collection = coll;
				m_Count = m_Collection.Count;
				m_CurItem = -1;
			}

			#region IEnumerator Members

			object IEnumerator.Current {
				get {
					if (m_CurItem < 0 || m_CurItem >= m_Count)
						throw new InvalidOperationException("Invalid value of m_CurItem in CollectionEnumerator");
					return m_Collection.m_Items.Values[m_CurItem];
				}
			}

			#endregion

			#region IEnumerator<Base> Members

			public Base Current {
				get
				{
					if (m_CurItem < 0 || m_CurItem >= m_Count)
						throw new InvalidOperationException("Invalid value of m_CurItem in CollectionEnumerator");
					return m_Collection.m_Items.Values[m_CurItem];
				}
			}

			#endregion

			#region IEnumerator Members

			public bool MoveNext() {
				m_CurItem++;
				if (m_CurItem >= m_Count)
					return false;
				return true;
			}

			public void Reset() {
				m_CurItem = -1;
			}

			#endregion

			#region IDisposable Members

			public void Dispose() {
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			private void Dispose(bool disposing) {
				if (!m_fDisposed) {
					m_fDisposed = true;
				}
			}

			#endregion
		}

		public enum eState { Empty = 0, Populated = 1 };

		// Member variables
		SortedList<string, Base> m_Items;
		Type m_ItemType;
		object m_ItemData;
		eState m_Status;

		/// <summary>
		/// Internal constructor
		/// </summary>
		/// <param name="name">Name of collection type</param>
		internal Collection(string name, Type itemType, object itemData, Base parent, eNodeType nodeType, bool fIgnoreCase, bool fDefer) : base(name,name,parent,nodeType) {
			m_ItemType = itemType;
			m_ItemData = itemData;
			m_fIgnoreCase = fIgnoreCase;
			// With fIgnoreCase, keys like "Sales" and "SALES" collide under the current culture,
			// and the second is dropped by Add.
			if (fIgnoreCase)
				m_Items = new SortedList<string, Base>(StringComparer.CurrentCultureIgnoreCase);
			else
				m_Items = new SortedList<string, Base>();
			if (!fDefer)
				Populate();
		}

		/// <summary>
		/// Get collection item by index number
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>Item with the specified index number or null if not found</returns>
		public Base GetByIndex(int index) {
			// An index outside 0..Count-1 throws ArgumentOutOfRangeException from SortedList.
			return m_Items.Values[index];
		}

		/// <summary>
		/// Get collection item by hierarchical name
		/// </summary>
		/// <param name="name">Item name</param>
		/// <returns>Item with the specified name or null if not found</returns>
		public Base GetByName(string name) {
			// A null name throws ArgumentNullException from ContainsKey.
			if (m_Items.ContainsKey(name))
				return m_Items[name];
			else
				return null;
		}

		/// <summary>
		/// Determines if collection has an item by name
		/// </summary>
		/// <param name="name">Item name (case dependent)</param>
		/// <returns>True if has item with that name othwise false</returns>
		public bool Contains(string name) {
			return m_Items.ContainsKey(name);
		}

		/// <summary>
		/// Generate  unique name suitable for use as a key into the collection by incrementing a count suffix
		/// </summary>
		/// <param name="name">Name to make unique</param>
		/// <returns>String that is unique reflecting orignal name with uninuqueness resolved by a count suffix</returns>
		public string GenerateUniqueName(string name) {

			// Example: "Report" yields "Report (2)", then "Report (3)". Matching follows the
			// collection's case rule.
			string uniqueName = name;
			int count = 1;

			while (true) {
				if (!Contains(uniqueName))
					break;
				count++;
				uniqueName = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0} ({1})",name,count);
			}

			return uniqueName;
		}

        /// <summary>
        /// Type of items in collection
        /// </summary>
        public Type ItemType {
			get { return m_ItemType; }
		}

		/// <summary>
		/// Item data. Data associated with collection use to identify the items (see Metadata.xml ItemDataMap tables)
		/// </summary>
		internal object ItemData {
			get { return m_ItemData; }
		}

		/// <summary>
		/// Gets the specified item from the collection
		/// </summary>
		public object this[int index] {
			get { return GetByIndex(index); }
		}

		/// <summary>
		/// Gets the specified item from the collection
		/// </summary>
		public object this[string name] {
			get { return GetByName(name); }
		}

		/// <summary>
		/// Adds an item to collection
		/// </summary>
		/// <param name="name">Item name used as collection key</param>
		/// <param name="sdsObject">Item Value</param>
		internal void Add(string name,Base sdsObject) {

			try {
				// On a duplicate key the first item is kept and the new one is only logged. A null
				// name is caught from SortedList and logged, so nothing is added.
				if (!m_Items.ContainsKey(name))
					m_Items.Add(name,sdsObject);
				else {
					s_Logger.Warn("Attempt to add duplicate object to collection:");
					s_Logger.WarnFormat("  Parent Name = {0}, Parent Class = {1}", m_Parent.Name, m_Parent.GetType().Name);
					s_Logger.WarnFormat("  Name = {0}, Class = {1}", name, sdsObject.GetType().Name);
				}
			} 
            catch (ArgumentNullException ane) {
				s_Logger.ErrorFormat(System.Globalization.CultureInfo.InvariantCulture, ane.Message);
			}
			catch (Exception) {
				throw;
			}
		}

		/// <summary>
		/// Populate collection with child objects
		/// </summary>
		private void Populate() {
			// m_Status changes only after PopulateCollection returns. If population throws, the
			// collection stays Empty and can be populated again. A second call after success
			// throws.
			switch(m_Status) {
				case eState.Empty:
					m_Broker.PopulateCollection(this);
					m_Status = eState.Populated;
					break;
				case eState.Populated:
					throw new InvalidOperationException("Collection is already populated");
			}
		}

		// ICollection<Base> implementation
		#region ICollection<Base> Members

		/// <summary>
		/// Gets the number of elements actually contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// 
		/// <returns>
		/// The number of elements actually contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </returns>
		/// <filterpriority>1</filterpriority>
		public int Count { get { return m_Items.Count; } }

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only.
		/// </summary>
		/// 
		/// <returns>
		/// true if the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only; otherwise, false.
		/// </returns>
		/// <filterpriority>1</filterpriority>
		public bool IsReadOnly { get { return true; } }
		
		/// <summary>
		/// Add is not supported externally. Interface only
		/// </summary>
		/// <param name="item">Unused</param>
		public void Add(Base item) {
			throw new NotSupportedException("Add is not supported for external calls");
		}

		void ICollection<Base>.Clear() {
			throw new NotSupportedException("Collection is read only");
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> contains a specific value.
		/// </summary>
		/// 
		/// <returns>
		/// true if <paramref name="item"></paramref> is found in the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false.
		/// </returns>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <filterpriority>1</filterpriority>
		public bool Contains(Base item) {
			// Membership is decided by name only, so a different object with the same name counts
			// as contained.
			return m_Items.ContainsKey(item.Name);
		}

		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"></see> to an <see cref="T:System.Array"></see>, starting at a particular <see cref="T:System.Array"></see> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"></see> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"></see>. The <see cref="T:System.Array"></see> must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"></paramref> at which copying begins.</param>
		public void CopyTo(Base[] array, int arrayIndex) {
			throw new NotSupportedException("CopyTo is not supported in Collection");
		}

		/// <summary>
		/// Removing items is not supported; always returns false.
		/// </summary>
		/// 
		/// <returns>
		/// Always false.
		/// </returns>
		/// <param name="item">Unused</param>
		/// <filterpriority>1</filterpriority>
		public bool Remove(Base item) {
			return false;
		}

		#endregion

		#region IEnumerable<Base> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// 
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.
		/// </returns>
		/// <filterpriority>1</filterpriority>
		public IEnumerator<Base> GetEnumerator() {
			return new CollectionEnumerator(this);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new CollectionEnumerator(this);
		}

		#endregion
	}
	/// <summary>
	/// Column or Table Row node
	/// </summary>
	public class Column : Base {

		private ColumnType m_Type;
		private int m_Length;
		private string m_Format;
		private string m_Informat;
		private string m_Label;
		private int m_SortedBy;
		private int m_VarNum;

		/// <summary>
		/// Internal constructor
		/// </summary>
		/// <param name="name">Column name</param>
		/// <param name="type">Column type (as defined by GARRETRA native access engine)</param>
		/// <param name="length">Column length (as defined by metadata)</param>
		/// <param name="format">Column data format</param>
		/// <param name="label">Column data label</param>
		/// <param name="varnum">Zero based column number within dataset</param>
		internal Column(string name, Base parent, string type, string length, string format, string informat, string label, int varnum, int sortedby) : base(name,name,parent,eNodeType.Leaf) {
			m_Type = DetermineType(type,format, informat);
			// Parsed with the current culture. A null length gives 0, and non-numeric text throws
			// FormatException.
			m_Length = Convert.ToInt32(length,System.Globalization.CultureInfo.CurrentCulture);
			m_Format = format;
			m_Informat = informat;
			m_Label = label;
			m_VarNum = varnum;
			m_SortedBy = sortedby;
		}
		
		/// <summary>
		/// Column type. Derived from GARRETRA native column type in conjunction with data formatter information
		/// </summary>
		public ColumnType DataType {
			get { return m_Type; }
		}

		/// <summary>
		/// Column display length
		/// </summary>
		public int Length {
			get { return m_Length; }
		}

		/// <summary>
		/// Data format applied to column
		/// </summary>
		public string Format {
			get { return m_Format; }
		}

		/// <summary>
		/// Data informat applied to column
		/// </summary>
		public string Informat {
			get { return m_Informat; }
		}

		/// <summary>
		/// Column display label
		/// </summary>
		public string Label {
			get { return m_Label; }
		}

		/// <summary>
		/// Zero based index number within dataset
		/// </summary>
		public int VarNum {
			get { return m_VarNum; }
		}

		public int SortedBy {
			get { return m_SortedBy; }
		}

		/// <summary>
		/// Determine column data type from GARRETRA native access engine column type and format
		/// </summary>
		/// <param name="garretraType">GARRETRA native access engine column type</param>
		/// <param name="format">Format of column</param>
		/// <returns>Column data type</returns>
		private static ColumnType DetermineType(string garretraType, string format, string informat) {

			GARRETRAColumnType columnType;
			// Matching is case-sensitive, and other values become Unknown. The formatter then
			// settles the final type from format and informat.
			switch (garretraType) {
				case "num":
					columnType = GARRETRAColumnType.Numeric;
					break;
				case "char":
					columnType = GARRETRAColumnType.Character;
					break;
				default:
					columnType = GARRETRAColumnType.Unknown;
					break;
			}

			GARRETRA.EC.Format.GARRETRAFormat sasformat = GARRETRA.EC.Format.GARRETRAFormat.Parse(format);
			GARRETRA.EC.Format.GARRETRAFormat sasinformat = GARRETRA.EC.Format.GARRETRAFormat.Parse(informat);
			return GARRETRA.EC.Format.GARRETRAFormatter.GetColumnType(columnType, sasformat, sasinformat);
		}

	}
	#endregion Classes
}
