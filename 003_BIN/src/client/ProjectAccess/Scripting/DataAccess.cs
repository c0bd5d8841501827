/*
 * Exposes a data shortcut from a project to COM scripting clients as the Data item. Init collects
 * the proxies of the shortcut's task children into a Tasks collection. Export and save calls go
 * through the wrapped shortcut and the Application helpers. Setting Password seeds one shared
 * value as the alter, read and write credentials, but only when the shortcut's data model is a
 * dataset.
 */
using System;
using System.Collections.Generic;

using GARRETRA.EG.ProjectElements;
using GARRETRA.EG.DataAccess.Credentials;
using GARRETRA.EG.DataAccess.DataModel;

namespace GARRETRA.EG.Scripting
{
    /// <summary>
    /// ClassInterfaceType.None exposes only the implemented interfaces to COM clients; the ProgId
    /// and Guid identify the class once it is registered.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.Data"),
    System.Runtime.InteropServices.Guid("E954998E-89CC-4E97-99AA-CF195D203BC4")]
    public class Data : Element, ISASEGData
    {
        /// <summary>
        /// Created empty in the constructor, so Tasks is never null, and filled by Init with Task
        /// proxies only.
        /// </summary>
        private Tasks _tasks = null;
        /// <summary>
        /// Created on the first Password set and reused afterwards, so each later set overwrites
        /// the same object before it is seeded again.
        /// </summary>
        private GARRETRA.EG.DataAccess.Credentials.DataSetCredentials _credentials = null;

        internal Data(object parent, ShortCutToData element) : base(parent, element) 
        {
            type = SASEGItemType.egData;
            _tasks = new Tasks(this);
        }

        /// <summary>
        /// Casts the base element field; the getter throws InvalidCastException if that field holds
        /// another element type.
        /// </summary>
        internal ShortCutToData Element
        {
            set { element = value; }
            get { return (ShortCutToData)element; }
        }

        #region methods

        // ISASEGItem
        internal override void Init(ProjectCollection pc)
        {
            base.Init(pc);

            // Children of the shortcut in the project collection; a null list leaves Tasks empty.
            System.Collections.Generic.IList<GARRETRA.EG.ProjectElements.Element> lst = pc.GetChildren(Element);
            if (lst != null)
            {
                GARRETRA.EG.ProjectElements.SubmitableElement sep;
                Element element;
                foreach (object obj in lst)
                {
                    // Children that are not submitable elements are skipped. The rest are wrapped
                    // with onlyTopLevel false, and a proxy that is null or not a Task is dropped.
                    sep = obj as GARRETRA.EG.ProjectElements.SubmitableElement;

                    if (sep != null)
                    {
                        element = ElementProxyFactory.CreateProxy(this, sep, false);
                        if (element != null)
                        {
                            if (element is Task)
                            {
                                _tasks.AddElement(element);
                            }
                        }
                    }
                }
            }
        }

        // ISASEGData
        public void SaveAsDataset(string server, string libref, string member)
        {
            try
            {
                Element.Export(server, libref, member);
            }
            catch (Exception ex)
            {
                // Any failure of the export is rethrown as a ScriptingException with
                // EG_E_SAVEASDATASETFAILED, keeping the original as the inner exception.
                throw new ScriptingException(SASEGReturnCodes.EG_E_SAVEASDATASETFAILED, ex);
            }
        }
        #endregion

        #region properties

        // ISASEGItem
        public void SaveAs( string fileName )
        {
            // The name is first made into a full path by the Application helper, and then wrapped
            // for the save.
            System.IO.FileInfo file = new System.IO.FileInfo(Application.MakeFullFileName(fileName));
            GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path = new GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath(file);
            Application.SaveAs(Element, path);
        }

        // ISASEGData
        public string Server { get { return Element.Server; } }
        public string FileName { get { return Element.FileName; } }
        public ISASEGPublishActions PublishActions { get { return _publishActions; } }
        public ISASEGNotes Notes { get { return notes; } }
        public ISASEGTasks Tasks { get { return _tasks; } }
        public string Password 
        {
            set 
            {
                // For any other data source type the value is ignored without error.
                if (ElementIsDataset())
                {
                    if (_credentials == null)
                    {
                        _credentials = new DataSetCredentials();
                    }
                    // One password is applied to all three access levels.
                    _credentials.Alter = value;
                    _credentials.Read = value;
                    _credentials.Write = value;

                    // The resource is keyed by the library reference string in both name
                    // positions, as a dataset resource.
                    CredentialManager.SeedCredentials(new GARRETRA.EG.DataAccess.Credentials.Resource(Element.LibrefString, Element.LibrefString, ResourceType.DataSet, true), _credentials);
                }
            }
        }
        
        /// <summary>
        /// True only when the data model is a DataSourceManager whose source type is DataSet; a
        /// model of any other type, or a null model, gives false.
        /// </summary>
        private bool ElementIsDataset()
        {
            bool bDataset = false;
            DataSourceManager dsMgr = (this.Element.DataModel as DataSourceManager);
            if (dsMgr != null)
            {
                bDataset = dsMgr.DataSourceType == DataSourceType.DataSet;
            }

            return bDataset;
        }

        /// <summary>
        /// Passes the underlying project element, not this proxy, to the Application mail helper.
        /// </summary>
        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(this.element, profile, password, toList, copyList, subject, text);
        }

        #endregion
    }
}
