/*
 * Wraps a metadata server interface: five private wrappers send XML requests through m_iOMI, and
 * the Put methods turn incoming XML descriptions of logins, folders, files, projects and actions
 * into OMSObject graphs that are written through m_iOMSObject. Each wrapper makes its call and, on
 * failure, asks NeedRestore whether to call Restore and repeat the request; otherwise it raises a
 * MetadataException with the arguments in Data, and it writes a trace entry in finally when
 * m_fTrace is set. The folder, file and project writers read each child of the input document's
 * last node, create an object when no ID is given and update it otherwise, and apply any
 * AccessList afterwards through PutAccessControls. State kept between calls is the cached task
 * folder ID used for actions and a secured service registry, which is rebuilt whenever a different
 * AuthenticationManager is passed.
 */
using System;
using GARRETRA.EC.Directory.WebServices;
using System.Collections.ObjectModel;
using System.Xml;
using System.Security.Principal;
using SASOMI;
using System.Globalization;

namespace GARRETRA.EC.Directory.Metadata
{
	/// <summary>
	/// Wraps OMI interface to OMA metadata server
	/// </summary>
	public sealed partial class OMSProvider : Provider, IOMSObject
	{
		#region Templates

		/// <summary>
		/// Template elements for many object types, each giving empty attributes and empty
		/// association elements for its type. PutOMFile and PutProject wrap the whole string in a
		/// Templates element and pass it to GetObject when they read an existing object before an
		/// update.
		/// </summary>
		private const string c_ObjectTemplates =
			"<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\"> <ParentTree/>\t<Documents/>\t<Keywords/></Tree>" +
			"<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
			"<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
			"<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
			"<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
			"<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
			"<ServerContext Name=\"\"/>" +
			"<ServerComponent Name=\"\"/>" +
			"<LogicalServer Name=\"\"><UsedByComponents/></LogicalServer>" +
			"<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">\t<DeployedComponents/></GARRETRALibrary>" +
			"<ClassifierMap Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" UsageVersion=\"\" IsHidden=\"\" PublicType=\"\">\t<TransformationSources/>\t<ComputeLocations/>\t<Extensions/>\t<ClassifierTargets/>\t<Trees/>\t<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/></ClassifierMap>" +
			"<TextStore Name=\"\" StoredText=\"\"/>" +
			"<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">\t<TransformationSources/>   <ResponsibleParties/>\t<Trees/>\t<Keywords/>\t<Properties/>\t<ExternalIdentities/></Transformation>\t" +
			"<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
			"<Keyword Name=\"\"/>" +
			"<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">  <Trees/></Report>" +
			"<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">\t<TablePackage/>\t<Keywords/> <Trees/></PhysicalTable>" +
			"<DatabaseSchema Name=\"\" SchemaName=\"\">  <UsedByPackages/></DatabaseSchema>" +
			"<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">\t<AssociatedOLAPSchema/>   <Dimensions/>\t<Keywords/> <Trees/></Cube>" +
			"<Dimension Name=\"\" DimensionType=\"\">   <Levels/></Dimension>" +
			"<SharedDimension Name=\"\" DimensionType=\"\">   <Levels/></SharedDimension>" +
			"<Level Name=\"\" LevelType=\"\" />" +
			"<OLAPSchema Name=\"\" PublicType=\"\">\t<DeployedComponents/></OLAPSchema>" +
			"<DatabaseSchema Name=\"\" SchemaName=\"\">  <DeployedComponents/>  <UsedByPackages/></DatabaseSchema>" +
			"<ServerComponent Name=\"\">  <SourceConnections/></ServerComponent>" +
			"<GARRETRAClientConnection Name=\"\">  <Libraries/></GARRETRAClientConnection>" +
			"<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
			"<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
			"<ResponsibleParty Name=\"\" Role=\"\">  <Persons Name=\"\"/></ResponsibleParty>" +
			"<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
			"<Person Name=\"\" DisplayName=\"\"/>" +
			"<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
			"<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
			"<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
			"<PrimaryType PublicType=\"\"/>";

		/// <summary>
		/// Templates for the software component search in InitTaskFolderID. The SoftwareTrees,
		/// SubTrees and Properties associations named here are the ones that method walks to find
		/// the ApplicationActions tree and its custom task folder.
		/// </summary>
		private const string c_SoftwareComponentTemplates =
			"<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">\t<SoftwareTrees/></SoftwareComponent>" +
			"<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">\t<SubTrees/> <Members/> <Properties/></Tree>" +
			"<ApplicationAction Name=\"\" Desc=\"\"/>" +
			"<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>";

		#endregion
		
		#region Private methods

		/// <summary>
		/// Reads all objects of className through m_iOMI using c_OMSFlags, while the write wrappers
		/// below pass c_TrustedOMSFlag instead. The response string is returned as the server sent
		/// it.
		/// </summary>
		private string GetMetadataObjects(string className, string options)
		{
			string result = null;
			string responseXML = null;

			try
			{
				m_iOMI.GetMetadataObjects(null, className, out result, "GARRETRA", c_OMSFlags, options);
			}
			catch(Exception ex)
			{
				// When NeedRestore accepts the failure, the connection is restored and the whole
				// call repeats through recursion, so a second failure is judged the same way
				// again. The inner call's return value becomes this call's result.
				if ( NeedRestore(ex) )
				{
					Restore();
					return GetMetadataObjects(className, options);
				}

				// Any other failure is wrapped with className and options in Data, so the caller
				// can see which request failed. The original exception stays as the inner
				// exception.
				MetadataException mex = new MetadataException(eErrorCode.ProviderCall,"Call to GetMetadataObjects failed", ex);
				DumpConnectionInfo(mex);
				mex.Data["className"] = className;
				mex.Data["options"] = options;
			    throw mex;	
			}

			finally
			{
				// The finally block traces every attempt, including failed ones and the outer
				// attempt of a restored retry, so one logical request can appear twice in the
				// trace. Result is still null when the call threw.
				if (m_fTrace)
				{
					m_Trace.GetMetadataObjects(className, options, result, responseXML);
				}
			}

			return result;
		}

		/// <summary>
		/// Adds inXML to repID and returns only the new object's ID, cut out of the server
		/// response, rather than the whole response.
		/// </summary>
		private string AddMetadata(string repID, string inXML, string options)
		{
			string result = null;
			string responseXML = null;
			string newObjectID = null;

			try
			{
				m_iOMI.AddMetadata(inXML, repID, out result, "GARRETRA", c_TrustedOMSFlag, options);
				// Adding 4 skips the three characters of Id= plus the opening quote, so the cut
				// starts at the ID's first character. For example, if Id= starts at index 10, the
				// ID is read from index 14 through 30.
				int startPos = result.IndexOf("Id=", StringComparison.OrdinalIgnoreCase) + 4;
				// The ID length is 17 and the 
				// result string contains the ID somewhere like
				// Id="A0000001.A5B6GNDT&amp;dq;
				// So just get the ID if it's immediately after Id=
				newObjectID = result.Substring(startPos,17);
			}
			catch(Exception ex)
			{
				// A restored retry repeats the add with the same arguments and returns the ID
				// parsed from that attempt.
				if ( NeedRestore(ex) )
				{
					Restore();
					return AddMetadata(repID, inXML, options);
				}

				// inXML is attached whole to Data, so the exception carries the full request body
				// along with the target and options.
				MetadataException mex = new MetadataException(eErrorCode.ProviderCall,"Call to AddMetadata failed", ex);
				DumpConnectionInfo(mex);
				mex.Data["repID"] = repID;
				mex.Data["inXML"] = inXML;
				mex.Data["options"] = options;
			    throw mex;	
			}

			finally
			{
				if (m_fTrace)
				{
					m_Trace.MetadataCall("AddMetadata", inXML, options, result, responseXML);
				}
			}

			return newObjectID;
		}

		/// <summary>
		/// Same call, retry and trace shape as AddMetadata, but nothing is returned. After a
		/// restored retry, the explicit return keeps control from falling through to the
		/// wrap-and-throw code below.
		/// </summary>
		private void UpdateMetadata(string inXML, string options)
		{
			string result = null;
			string responseXML = null;

			try
			{
				m_iOMI.UpdateMetadata(inXML, out result, "GARRETRA", c_TrustedOMSFlag, options);
			}
			catch(Exception ex)
			{
				if ( NeedRestore(ex) )
				{
					Restore();
					UpdateMetadata(inXML, options);
                    return;
				}

				MetadataException mex = new MetadataException(eErrorCode.ProviderCall,"Call to UpdateMetadata failed", ex);
				DumpConnectionInfo(mex);
				mex.Data["inXML"] = inXML;
				mex.Data["options"] = options;
			    throw mex;	
			}

			finally
			{
				if (m_fTrace)
				{
					m_Trace.MetadataCall("UpdateMetadata", inXML, options, result, responseXML);
				}
			}
		}

		/// <summary>
		/// Deletes the objects described by inXML with c_TrustedOMSFlag. Failure handling matches
		/// UpdateMetadata, including the return after a restored retry.
		/// </summary>
		private void DeleteMetadata(string inXML, string options)
		{
			string result = null;
			string responseXML = null;

			try
			{
				m_iOMI.DeleteMetadata(inXML, out result, "GARRETRA", c_TrustedOMSFlag, options );
			}
			catch(Exception ex)
			{
				if ( NeedRestore(ex) )
				{
					Restore();
					DeleteMetadata(inXML, options);
                    return;
				}

				MetadataException mex = new MetadataException(eErrorCode.ProviderCall,"Call to DeleteMetadata failed", ex);
				DumpConnectionInfo(mex);
				mex.Data["inXML"] = inXML;
				mex.Data["options"] = options;
			    throw mex;	
			}

			finally
			{
				if (m_fTrace)
				{
					// Options are traced as an empty string here, so the trace entry does not show
					// which options the delete used.
					m_Trace.MetadataCall("DeleteMetadata", inXML, "", result, responseXML);
				}
			}
		}

        /// <summary>
        /// Sends a raw request document through m_iOMI.DoRequest with no repository, flags or
        /// options, and returns the server's response. On failure only inXML is attached to Data.
        /// </summary>
        private string DoRequest(string inXML)
        {
            string result = null;
            string responseXML = null;

            try
            {
                m_iOMI.DoRequest(inXML,out result);
            }
            catch (Exception ex)
            {
                if (NeedRestore(ex))
                {
                    Restore();
                    return DoRequest(inXML);
                }

                MetadataException mex = new MetadataException(eErrorCode.ProviderCall, "Call to DoRequest failed", ex);
                DumpConnectionInfo(mex);
                mex.Data["inXML"] = inXML;
                throw mex;
            }

            finally
            {
                if (m_fTrace)
                {
                    // Null is traced for options because DoRequest takes none.
                    m_Trace.MetadataCall("DoRequest", inXML, null, result, responseXML);
                }
            }

            return result;
        }


		/// <summary>
		/// Creates or updates a Login for m_OMSPerson from an XML document whose root holds Userid,
		/// Password, AuthDomain and an optional ID element.
		/// </summary>
		private void PutLogin(string xml)
		{
			// No output folder, no need to execute this
			if (null == m_OMSPerson)
				return;
			
			string userID = null;
			string pwd = null;
			string authDomain = null;
			string loginObjID = null;

			XmlDocument loginDoc = new XmlDocument();
			loginDoc.LoadXml(xml);

			// first one is always Login element
			XmlNodeList fields = loginDoc.LastChild.ChildNodes;

			// Each field's value is the text of its first child. Userid, Password and AuthDomain
			// are read without a null check, so each must contain text. An empty ID element leaves
			// loginObjID null and selects the create path.
			foreach(XmlNode field in fields)
			{
				switch ( field.Name )
				{
					case "Userid":
						userID = field.FirstChild.Value;
						break;

					case "Password":
						pwd = field.FirstChild.Value;
						break;

					case "AuthDomain":
						authDomain = field.FirstChild.Value;
						break;

					case "ID":
						if ( field.FirstChild != null )
						{
							loginObjID = field.FirstChild.Value;
						}
						break;
				}
			}

			// The domain is searched by exact Name, and only its Id is requested. The first match
			// is used, so the domain named in AuthDomain must already exist.
			string authDomainXML = String.Format(CultureInfo.InvariantCulture, "<XMLSelect search=\"*[@Name='{0}']\"/>" + 
				"<Templates><Domain Id=\"\"/></Templates>" ,
				authDomain );

			OMSObject domain = m_iOMSObject.GetObjects("AuthenticationDomain",authDomainXML)[0];

			// Without an ID, a new Login is built and linked to both the domain and the person.
			// Its name combines the person and the domain: person Person1 and domain DomainA give
			// Login.Person1.DomainA.
			if ( loginObjID == null )
			{
				OMSObject login = new OMSObject("Login");
				login.AddAttribute("Name", String.Format(CultureInfo.InvariantCulture, "Login.{0}.{1}",
					m_OMSPerson.Name, authDomain ) );
				login.AddAttribute("UserID", userID );
				login.AddAttribute("Password", pwd );
				OMSAssociation assoc = new OMSAssociation("Domain");
				assoc.Objects.Add( domain );
				login.AddAssociation("Domain", assoc );
				assoc = new OMSAssociation("AssociatedIdentity");
				assoc.Objects.Add(m_OMSPerson);
				login.AddAssociation("AssociatedIdentity", assoc );
				m_iOMSObject.AddObject(login.ToXML(), "");
			}
			else
			{
				// With an ID, only the password attribute is sent; the user ID and domain read
				// above are not used on this path.
				OMSObject login = new OMSObject("Login",loginObjID);
				login.AddAttribute("Password", pwd);
				m_iOMSObject.UpdateObject(null,login.ToXML(), "");
			}
		}

		/// <summary>
		/// Writes a folder as a Tree of type BIP Folder. It creates the folder when the input has
		/// no ID and updates it otherwise, then applies any access list.
		/// </summary>
		private void PutOMFolder(string xmlStr)
		{
			OMSObject om = new OMSObject("Tree");
			om.AddAttribute("TreeType","BIP Folder");
			om.AddAttribute("UsageVersion",new VersionChecker("OMFolder").UsageVersion);
			om.AddAttribute("PublicType","Folder");
			string id = null;
			string parentID = null;
			XmlNode accessList = null;

			XmlDocument folderDoc = new XmlDocument();
			folderDoc.LoadXml(xmlStr);

			// first one is always OMFolder element
			XmlNodeList fields = folderDoc.LastChild.ChildNodes;
			foreach(XmlNode field in fields)
			{
				switch ( field.Name )
				{
					case "Name":
						om.AddAttribute("Name",field.FirstChild.Value);
						break;
					case "Description":
						if ( field.FirstChild != null )
						{
							om.AddAttribute("Desc",field.FirstChild.Value);
						}
						break;
					case "ID":
						if ( field.FirstChild != null )
						{
							id = field.FirstChild.Value;
							om.AddAttribute("ID",field.FirstChild.Value);
						}
						break;
					// A ParentID with text links the folder under that Tree. An empty ParentID
					// marks a root folder, which gets the description Root Folder and a link to
					// the software component m_BIPServiceID instead of a parent.
					case "ParentID":
						if ( field.FirstChild != null )
						{
							parentID = field.FirstChild.Value;
							OMSAssociation parent = new OMSAssociation("ParentTree");
							parent.Objects.Add(new OMSObject("Tree",parentID));
							om.AddAssociation(parent.Name, parent);
						}
						else
						{
							om.AddAttribute("Desc","Root Folder");

							// Root folder
							OMSAssociation softwareTrees = new OMSAssociation("SoftwareComponents");
							softwareTrees.Objects.Add(new OMSObject("SoftwareComponent",m_BIPServiceID));
							om.AddAssociation(softwareTrees.Name, softwareTrees );
						}
						break;
					case "AccessList":
						accessList = field;
						break;
				}
			}

			// create
			if ( id == null )
			{
				// The first argument to AddObject is built from the parent ID's first eight
				// characters: a parentID of ABCDEFGH.IJKLMNOP gives A0000001.ABCDEFGH. A folder
				// without a parent uses m_FoundationID instead.
				string folderID = null;
				if ( parentID != null )
				{
					folderID = String.Format(CultureInfo.InvariantCulture, "A0000001.{0}", parentID.Substring(0,8) );
				}
				else
				{
					folderID = m_FoundationID;
				}
				id = m_iOMSObject.AddObject(folderID, om.ToXML(), "");
			}
			// update 
			else
			{
				// Updates pass no template object, unlike PutOMFile and PutProject, which first
				// read the current object.
				m_iOMSObject.UpdateObject(null,om.ToXML(), "");
			}

			// Access Control
			if ( null != accessList )
			{
				// Access controls are written after the create or update, so a new folder already
				// has the ID returned by AddObject.
				PutAccessControls("Tree", id, accessList);
			}
			
		}

		/// <summary>
		/// Writes a Document in the same order as folders: parse the fields, create under the
		/// parent or update, then apply access controls. Desc starts empty, so the attribute is
		/// sent even when the input has no Description.
		/// </summary>
		private void PutOMFile(string xml)
		{
			OMSObject om = new OMSObject("Document");
			om.AddAttribute("Desc","");
			om.AddAttribute("UsageVersion",new VersionChecker("Document").UsageVersion);
			om.AddAttribute("PublicType","Document");
			XmlNode accessList = null;
			string id = null;
			string parentID = null;
			XmlDocument fileDoc = new XmlDocument();
			fileDoc.LoadXml(xml);

			// first one is always File element
			XmlNodeList fields = fileDoc.LastChild.ChildNodes;
			foreach(XmlNode field in fields)
			{
				switch ( field.Name )
				{
					case "ID":
						if ( field.FirstChild == null )
						{
							break;
						}
						om.AddAttribute("ID", field.FirstChild.Value);
						id = field.FirstChild.Value;
						break;
					case "Name":
						om.AddAttribute("Name", field.FirstChild.Value);
						break;
						
					case "Description":
						if ( field.FirstChild == null )
						{
							break;
						}
						om.AddAttribute("Desc",field.FirstChild.Value);
						break;
						
					// ParentID is read with no null check. The parent is linked through the Trees
					// association, rather than the ParentTree association that folders use.
					case "ParentID":
						OMSObject parent = new OMSObject("Tree");
						parentID = field.FirstChild.Value;
						parent.AddAttribute("ID",parentID);
						OMSAssociation assoc = new OMSAssociation("Trees");
						assoc.Objects.Add(parent);
						om.AddAssociation(assoc.Name, assoc);
						break;
					case "AccessList":
						accessList = field;
						break;
				}
			}

			// create
			if ( id == null )
			{
				// Creation depends on parentID having been set, since its first eight characters
				// form the first argument to AddObject in the same way as for folders.
				string folderID = String.Format(CultureInfo.InvariantCulture, "A0000001.{0}", parentID.Substring(0,8) );
				id = m_iOMSObject.AddObject(folderID, om.ToXML(), "");
			}
			// update
			else
			{
				// For an update, the current Document is first read with the shared templates, and
				// that object is passed to UpdateObject as the template alongside the new XML.
				string gosTemplate = String.Format(CultureInfo.InvariantCulture, "<Templates>{0}</Templates>", c_ObjectTemplates);
				string gosSubstructureTemplate = "<Subtrees/><Members/>";
				OMSObject template = m_iOMSObject.GetObject("Document", id, gosSubstructureTemplate, gosTemplate);
				m_iOMSObject.UpdateObject(template, om.ToXML(), "");
			}

			// Access Control
			if ( null != accessList )
			{
				PutAccessControls("Document", id, accessList);
			}
		}

		/// <summary>
		/// Writes a project as a ClassifierMap with TransformRole Project. className selects the
		/// usage version, and publicType is stored as given.
		/// </summary>
		private void PutProject(string xml, string className, string publicType)
		{
			OMSObject om = new OMSObject("ClassifierMap");
			om.AddAttribute("Desc","");
			om.AddAttribute("UsageVersion",new VersionChecker(className).UsageVersion);
			om.AddAttribute("TransformRole", "Project");
			om.AddAttribute("PublicType",publicType);
			// Both associations are attached before parsing and filled afterwards through their
			// Objects collections. A project with no Sources or Targets therefore still sends
			// empty associations.
			OMSAssociation sources = new OMSAssociation("TransformationSources");
			om.AddAssociation(sources.Name, sources);
			OMSAssociation targets = new OMSAssociation("TransformationTargets");
			om.AddAssociation(targets.Name, targets);
			XmlNode accessList = null;
			string id = null;
			string parentID = null;

			XmlDocument reportDoc = new XmlDocument();
			reportDoc.LoadXml(xml);

			// first one is always Project element
			XmlNodeList fields = reportDoc.LastChild.ChildNodes;

			foreach(XmlNode field in fields)
			{
				switch ( field.Name )
				{
					case "ID":
						if ( field.FirstChild != null )
						{
							om.AddAttribute("ID",field.FirstChild.Value);
							id = field.FirstChild.Value;
						}
						break;
					case "Name":
						om.AddAttribute("Name",field.FirstChild.Value);
						break;
						
					case "Description":
						if ( field.FirstChild != null )
						{
							om.AddAttribute("Desc",field.FirstChild.Value);
						}
						break;
					case "ParentID":
						OMSObject parent = new OMSObject("Tree");
						parentID = field.FirstChild.Value;
						parent.AddAttribute("ID",parentID);
						OMSAssociation parents = new OMSAssociation("Trees");
						parents.Objects.Add(parent);
						om.AddAssociation(parents.Name,parents);
						break;
					case "AccessList":
						accessList = field;
						break;
					// Each source element becomes a reference of the matching metadata type that
					// holds only its ID; for example, a Dataset child with text ID1 becomes a
					// PhysicalTable with ID ID1. Any unlisted element name stops the whole write
					// with an InvalidOperationException.
					case "Sources":
						foreach(XmlNode srcNode in field.ChildNodes)
						{
							string typeName;
							switch ( srcNode.Name )
							{
								case "OMDataset":
								case "Dataset":
									typeName = "PhysicalTable";
									break;
								case "StoredProcess":
									typeName = "ClassifierMap";
									break;
								case "Report":
								case "InformationMap":
									typeName = "Transformation";
									break;
								case "OMCube":
									typeName = "Cube";
									break;
								default:
                                    InvalidOperationException ex = new InvalidOperationException("Unsupported data source type in Project xml");
                                    ex.Data["srcNode.Name"] = srcNode.Name;
                                    ex.Data["xml"] = xml;
                                    ex.Data["className"] = className;
                                    ex.Data["publicType"] = publicType;
                                    throw ex;
							}
							OMSObject srcObj = new OMSObject(typeName);
							srcObj.AddAttribute("ID",srcNode.FirstChild.Value);
							sources.Objects.Add(srcObj);
						}
						break;
					// Only Report targets are accepted, mapped to Transformation. This path also
					// passes the exception to DumpConnectionInfo, which the source path does not.
					case "Targets":
						foreach(XmlNode srcNode in field.ChildNodes)
						{
							string typeName;
							switch ( srcNode.Name )
							{
								case "Report":
									typeName = "Transformation";
									break;
								default:

                                    InvalidOperationException ex = new InvalidOperationException("Unsupported target type in Project xml");
                                    DumpConnectionInfo(ex);
                                    ex.Data["srcNode.Name"] = srcNode.Name;
                                    ex.Data["xml"] = xml;
                                    ex.Data["className"] = className;
                                    ex.Data["publicType"] = publicType;
                                    throw ex;
							}
							OMSObject tgtObj = new OMSObject(typeName);
							tgtObj.AddAttribute("ID",srcNode.FirstChild.Value);
							targets.Objects.Add(tgtObj);
						}
						break;
				}
			}

			// create
			if ( id == null )
			{
				// As for files, creation needs a ParentID to derive the first argument to
				// AddObject.
				string folderID = String.Format(CultureInfo.InvariantCulture, "A0000001.{0}", parentID.Substring(0,8) );

				id = m_iOMSObject.AddObject(folderID, om.ToXML(), "");
			}
			// update
			else
			{
				string gosTemplate = String.Format(CultureInfo.InvariantCulture, "<Templates>{0}</Templates>", c_ObjectTemplates);
				string gosSubstructureTemplate = "<Subtrees/><Members/>";
				// Updates first read the existing ClassifierMap with the shared templates and pass
				// it to UpdateObject as the template.
				OMSObject template = m_iOMSObject.GetObject("ClassifierMap", id, gosSubstructureTemplate, gosTemplate);
				m_iOMSObject.UpdateObject(template, om.ToXML(), "");
			}

			// Access Control
			if ( null != accessList )
			{
				PutAccessControls("ClassifierMap", id, accessList);
			}
		}

		/// <summary>
		/// Always adds a new ApplicationAction, with no update path, and places it in the task
		/// folder cached in m_TaskFolderID.
		/// </summary>
		private void PutAction(string xmlStr)
		{
			OMSObject om = new OMSObject("ApplicationAction");
			om.AddAttribute("UsageVersion", new VersionChecker("Action").UsageVersion);
			om.AddAttribute("PublicType","ApplicationAction");
			string softwareComponent = null;

			XmlDocument folderDoc = new XmlDocument();
			folderDoc.LoadXml(xmlStr);

			// first one is always Action element
			XmlNodeList fields = folderDoc.LastChild.ChildNodes;
			foreach(XmlNode field in fields)
			{
				switch ( field.Name )
				{
					case "Name":
						om.AddAttribute("Name",field.FirstChild.Value);
						break;
					case "Description":
						if ( field.FirstChild != null )
						{
							om.AddAttribute("Desc",field.FirstChild.Value);
						}
						break;
					// Type and ProgID are stored under the attribute names ActionType and
					// ActionIdentifier.
					case "Type":
						om.AddAttribute("ActionType",field.FirstChild.Value);
						break;
					case "ProgID":
						om.AddAttribute("ActionIdentifier",field.FirstChild.Value);
						break;
					case "SoftwareComponent":
						softwareComponent = field.FirstChild.Value;
						break;
				}
			}

			// The task folder ID is looked up once and cached. Later actions go into the same
			// folder even if they name a different SoftwareComponent.
			if ( m_TaskFolderID == null )
			{
				InitTaskFolderID(softwareComponent);
			}
            
			// The action is linked to its folder through a Trees association holding a Tree
			// reference that carries only the cached ID.
			OMSObject parent = new OMSObject("Tree",m_TaskFolderID);
			OMSAssociation assoc = new OMSAssociation("Trees");
			assoc.Objects.Add(parent);
			om.AddAssociation("Trees",assoc);

			m_iOMSObject.AddObject(om.ToXML(), "");

		}

		/// <summary>
		/// Finds or creates the custom task folder under a software component's ApplicationActions
		/// tree, and stores its ID in m_TaskFolderID. It throws a CorruptMetadata MetadataException
		/// when either the component or its ApplicationActions tree is absent.
		/// </summary>
		private void InitTaskFolderID(string softwareComponentName)
		{
			OMSObject softwareComp = null;
			// Search for software component object by name 
			string xmlSearch = String.Format(CultureInfo.InvariantCulture, 
				"<XMLSelect search=\"*[@Name='{0}']\"/>" +
				"<Templates>{1}</Templates>", softwareComponentName, c_SoftwareComponentTemplates);

			// Only an item whose Name equals softwareComponentName exactly is used; if none does,
			// the component counts as not defined.
			Collection<OMSObject> scs = m_iOMSObject.GetObjects("SoftwareComponent",xmlSearch);
			// cannot filter by name, must iterate
			foreach ( OMSObject item in scs )
			{
				if ( item.Name == softwareComponentName )
				{
					softwareComp = item;
					break;
				}
			}

			if ( softwareComp == null )
			{
				MetadataException ex = new MetadataException( eErrorCode.CorruptMetadata,"Software Component not defined in metadata");
				ex.Data["softwareComponentName"] = softwareComponentName;
				throw ex;
			}
			
			OMSObject appActions = null;
			// ApplicationActions is looked up among the component's SoftwareTrees, which
			// c_SoftwareComponentTemplates asks the search to return.
			OMSAssociation ass = softwareComp.Associations["SoftwareTrees"];
			// cannot filter by name, must iterate
			foreach ( OMSObject item in ass.Objects )
			{
				if ( item.Name == "ApplicationActions" )
				{
					appActions = item;
					break;
				}
			}

			if ( appActions == null )
			{
				MetadataException ex = new MetadataException( eErrorCode.CorruptMetadata,"Software Component not defined in metadata");
				ex.Data["softwareComponentName"] = softwareComponentName;
				throw ex;
			}

			// A tree with no SubTrees association is treated as having none, which leads straight
			// to creating the folder.
			OMSAssociation subTrees = appActions.Associations.ContainsKey("SubTrees") ? appActions.Associations["SubTrees"] : new OMSAssociation("SubTrees");
			foreach( OMSObject obj in subTrees.Objects )
			{
				// A subtree qualifies only if it has exactly one property and that property's
				// CategoryName default value is eguide_CustomTasks or msofficeint_CustomTasks. The
				// first qualifying subtree wins.
				if ( obj.Properties.Count == 1 && 
					((obj.Properties["CategoryName"].DefaultValue == "eguide_CustomTasks") ||
					 (obj.Properties["CategoryName"].DefaultValue == "msofficeint_CustomTasks")) )
				{
					m_TaskFolderID = obj.ID;
					return;
				}
			}

			// When no subtree qualifies, a Custom Tasks tree of type ApplicationActions is created
			// under ApplicationActions, and the ID returned by AddObject is cached for later
			// actions.
			OMSObject taskFolder = new OMSObject("Tree");
			taskFolder.Name="Custom Tasks";
			taskFolder.AddAttribute("TreeType","ApplicationActions");
			taskFolder.AddAttribute("UsageVersion",new VersionChecker("OMFolder").UsageVersion);
			taskFolder.AddAttribute("PublicType","Folder");
			OMSAssociation parentTree = new OMSAssociation("ParentTree");
			parentTree.Objects.Add(appActions);
			taskFolder.AddAssociation("ParentTree",parentTree);
			m_TaskFolderID = m_iOMSObject.AddObject(taskFolder.ToXML(), "");
		}

		#endregion

		#region IOMSObject

		/// <summary>
		/// Constructs a midtier-relative URI from the specified service name. The
		/// resulting URI is for we-service web services that don't require authentication.
		/// </summary>
		/// <param name="name">name of the service, case insensitive</param>
		/// <exception cref="ArgumentNullException">name is null</exception>
		/// <returns>the resulting midtier-relative URI</returns>
        public Uri GetUnsecuredServiceURI(string name)
        {
	        // An empty name is rejected the same way as null, with ArgumentNullException.
	        if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
                    
            // Without an unsecured registry no URI can be built, so a WebServicesException is
            // raised.
            if (m_ServiceRegistryUnsecured == null)
                throw new WebServicesException(WebServicesException.eErrorCode.ServiceRegistry, "No midtier service registry available");

            return m_ServiceRegistryUnsecured.GetURI(name);
        }

		/// <summary>
		/// Constructs a midtier-relative URI from the specified service name. The
		/// resulting URI is for we-service web services that require authentication.
		/// </summary>
		/// <remarks>
		/// This method is a bit odd in that the WS-Security information is in the message
		/// options, so we have to create a new service registry that uses those options
		/// for all subsequent service calls. Because we-services (currently) use the same 
		/// WS-Sec header for all web services, we can just build a new service registry 
		/// if the AuthenticationManager changes.
        /// </remarks>
		/// <param name="name">name of the service, case insensitive</param>
		/// <exception cref="ArgumentNullException">name or authMgr is null</exception>
		/// <returns>the resulting midtier-relative URI</returns>
		public Uri GetSecuredServiceURI(string name, AuthenticationManager authMgr)
		{
			if (authMgr == null) throw new ArgumentNullException("authMgr");
			if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

			// The check is on the unsecured registry, even though the secured registry is built
			// from m_WIPURI, so a missing unsecured registry makes this method fail too.
			if (m_ServiceRegistryUnsecured == null)
				throw new WebServicesException(WebServicesException.eErrorCode.ServiceRegistry, "No midtier service registry available");

			// The secured registry is rebuilt only when none exists or authMgr is a different
			// instance from the one it holds. For example, calls with A, A, then B build a
			// registry, reuse it, then replace it, and a later call with A builds again.
			if (
				(m_ServiceRegistrySecured == null) ||
				(!object.ReferenceEquals(authMgr, m_ServiceRegistrySecured.AuthMgr))
				)
			{
				m_ServiceRegistrySecured = new GARRETRAServiceRegistry(new Uri(m_WIPURI), authMgr);
			}

			return m_ServiceRegistrySecured.GetURI(name);
		}

		#endregion
	}
}
