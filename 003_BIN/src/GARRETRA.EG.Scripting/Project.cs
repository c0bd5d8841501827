/*
 * Wraps one project collection for COM scripting clients. Open starts a hidden background STA
 * thread that hosts a process-flow view and a hidden form. It then opens the project through
 * automation on the calling thread, and the two threads hand off through three ManualResetEvents.
 * After both threads report success, Open fills typed proxy collections from the project's
 * elements. The form's message loop keeps running after the open, and the form is registered as
 * the project's synchronizing object, so Close disposes the project through that form and then
 * closes the form to end the loop. Most public members read straight through to the underlying
 * project, and failures come back as ScriptingException with formatted error strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARRETRA.EG.Scripting;
using System.Collections;
using GARRETRA.Shared;
using System.Runtime.InteropServices;
using log4net;
using System.IO;
using GARRETRA.Shared.AddIns;
using System.Threading;
using System.ComponentModel;
using GARRETRA.EG.JobManagement;


namespace GARRETRA.EG.Scripting
{
    /// <summary>
    /// Each construction overwrites the static _current, so the static EGProject refers only to the
    /// most recently constructed instance.
    /// </summary>
    [ComVisible(true), Guid("ADF72044-1E45-4B1B-A61A-F9D2F2EF371B"),
    ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class Project : ISASEGProject
    {
        #region private vars
        /// <summary>
        /// GetAutoexecFlow compares this value case-insensitively against trimmed container names.
        /// </summary>
        private const string sAutoexec = "autoexec";
        /// <summary>
        /// An empty collection is created here by the constructor and again by Open. Close disposes
        /// it and sets it to null, and Close does nothing while it is null.
        /// </summary>
        private ProjectElements.ProjectCollection _egProject = null;
        /// <summary>
        /// Every constructor call assigns this, so it points to the most recently constructed
        /// Project, which need not be the one opened last.
        /// </summary>
        private static Project _current = null;
        private Tasks _tasks;
        private Notes _notes;
        private DataCollection _dataColl;
        private InformationMapCollection _InfoMapColl;
        private CodeCollection _codeColl;
        private QueryCollection _queryColl;
        private ContainerCollection _containerColl;
        private StoredProcessCollection _storedProcessColl;
        private DocumentBuilderCollection _docBuilderColl;
        private CubeCollection _cubeColl;
        private ProjectItems _projectItemsColl;
        private ProjectParameterList _parameterList;
        /// <summary>
        /// The decoder passed to Open. Open uses it for the automation open and for the names in
        /// its error messages.
        /// </summary>
        private GARRETRA.Shared.DNADecoder _dec;
        private String _password = String.Empty;
        /// <summary>
        /// The STA thread sets this once the view holds the project, and sets it again in its
        /// finally block if setup fails. Open waits on it before opening.
        /// </summary>
        private ManualResetEvent _processFlowCreated = new ManualResetEvent(false);
        /// <summary>
        /// Open sets this after the automation open finishes or fails. The STA thread waits on it
        /// before it flushes the view and detaches the project from it.
        /// </summary>
        private ManualResetEvent _projectOpened = new ManualResetEvent(false);
        /// <summary>
        /// Set from the form's HandleCreated handler. Open and Close each wait up to two seconds on
        /// it before they rely on the form.
        /// </summary>
        private ManualResetEvent _WindowHandleCreated = new ManualResetEvent(false);
        #endregion
        /// <summary>
        /// Every collection is given this Project as its parent and starts empty. The collections
        /// are filled only by InitProject, after a successful Open.
        /// </summary>
        public Project()
        {
            _tasks = new Tasks(this);
            _dataColl = new DataCollection(this);
            _InfoMapColl = new InformationMapCollection(this);
            _codeColl = new CodeCollection(this);
            _queryColl = new QueryCollection(this);
            _containerColl = new ContainerCollection(this);
            _docBuilderColl = new DocumentBuilderCollection(this);
            _projectItemsColl = new ProjectItems(this);
            _storedProcessColl = new StoredProcessCollection(this);
            _notes = new Notes(this);
            _cubeColl = new CubeCollection(this);
            _egProject = new ProjectElements.ProjectCollection();
            _current = this;
            _parameterList = new ProjectParameterList(this);
        }

        #region STA thread to run a winform and run events

        /// <summary>
        /// The STA thread writes this and Open reads it after the handshake, so failures in the
        /// view setup reach the caller as ScriptingException.
        /// </summary>
        private Exception _lastSTAThreadException = null;
        /// <summary>
        /// The hidden form, which is non-null while the STA thread sets up and runs its message
        /// loop. Close uses this to decide whether disposal and shutdown must go through that
        /// thread.
        /// </summary>
        private System.Windows.Forms.Form f;
        /// <summary>
        /// The STA thread started by Open. Close joins it for up to one second.
        /// </summary>
        private Thread t;

        /// <summary>
        /// Runs on the STA thread and meets Open halfway through. It builds a disabled, hidden
        /// view, sets _processFlowCreated, and blocks on _projectOpened while Open loads the
        /// project. It then flushes and detaches the view, and finally runs the hidden form's
        /// message loop until Close closes the form.
        /// </summary>
        private void OpenOnSTAThread()
        {
            _lastSTAThreadException = null;
            GARRETRA.EG.Controls.ProcessFlowView pv = null;
            pv = new GARRETRA.EG.Controls.ProcessFlowView();
            f = new System.Windows.Forms.Form();
            f.Controls.Add(pv);
            f.Visible = false;
            f.ShowInTaskbar = false;
            try
            {
                pv.AllowDrop = false;
                // The view is made visible just long enough for CreateControl, because WinForms
                // creates no handle for a control whose Visible is false. It is hidden again
                // before the project is added.
                pv.Visible = true;
                pv.Enabled = false;
                pv.CreateControl();
                pv.Visible = false;
                // The collection added here is the empty one Open just created; its content is
                // loaded afterwards by Open on the other thread.
                pv.AddProject(_egProject);

                _processFlowCreated.Set();     //project is opened and ready for open on process flow view

                // Blocks until Open's finally block sets the event. The view therefore holds the
                // project for the whole automation open, whether that open succeeds or throws.
                _projectOpened.WaitOne();

                pv.Flush();
                pv.RemoveProject();
            }
            catch (Exception e)
            {
                // Captured instead of rethrown because nothing on this thread can report it. Open
                // checks the captured exception after its own steps.
                _lastSTAThreadException = e;
            }
            finally
            {
                // Setting the event again here releases Open's wait even when an exception occurs
                // before the first Set. A second Set on a ManualResetEvent that is already set has
                // no further effect.
                _processFlowCreated.Set();
                if (pv != null)
                    pv.Dispose();
            }

            //hide the form, not show but hide here since show will activeate the window that we don't want to activate - make it back ground.
            f.VisibleChanged += new EventHandler(f_VisibilityChanged);
            // The handler sets _WindowHandleCreated, which Open and Close wait on before they use
            // the form.
            f.HandleCreated += new EventHandler(f_HandleCreated);
            // Registers this form, owned by the STA thread, as the shared SynchronizingObject of
            // ProjectCollection.
            ProjectElements.ProjectCollection.SynchronizingObject = f;
            System.Windows.Forms.Application.Run(f);              //starts the standard event loop
            // Reached only after Close closes the form and the loop exits. Setting f to null
            // afterwards sends a later Close down its direct-dispose branch.
            f.Dispose();
            f = null;
        }

        #endregion

        /// <summary>
        /// Opens the project named by decoder and replaces whatever this instance held before.
        /// Callers get every failure, whether it comes from the STA thread, the automation open or
        /// InitProject, as a ScriptingException with EG_E_OPENFAILED.
        /// </summary>
        [ComVisible(false)]
        internal void Open(GARRETRA.Shared.DNADecoder decoder, String password, JobManager jobManager)
        {
            // Disposes the previous project, or the empty collection made by the constructor,
            // clears all proxies and stops any running STA thread before a new one starts.
            Close(); 

            _dec = decoder;
            _password = password; //may be needed for open project
            try
            {
                // All three events are reset before the thread starts, so a signal left over from
                // an earlier Open cannot release a wait early.
                _processFlowCreated.Reset();
                _projectOpened.Reset();
                _WindowHandleCreated.Reset();
                _egProject = new ProjectElements.ProjectCollection();
                // The view and the form need a single-threaded apartment. Because the thread is a
                // background thread, it does not keep the process alive if Close never ends its
                // loop.
                t = new Thread(new System.Threading.ThreadStart(OpenOnSTAThread));
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Name = "ProcessView STA Thread";
                t.Start();

                // Returns once the view holds the empty project, or once the STA thread has failed
                // and set the event in its finally block.
                _processFlowCreated.WaitOne();

                try
                {
                    // This runs on the calling thread while the STA thread stays blocked on
                    // _projectOpened.
                    _egProject.OpenProjectViaAutomation(_dec);
                }
                catch (ProjectElements.ElementException ee)
                {
                    // Only a NotMigrated error gets its own message: EG_E_OPENFAILED formatted
                    // with the display name and the must-migrate text. The outer catch below wraps
                    // that ScriptingException once more, so it arrives as the inner exception of
                    // another EG_E_OPENFAILED.
                    if (ee.Type == ProjectElements.ElementExceptionType.NotMigrated)
                    {
                        string ds = _dec.DisplayName;
                        string es = Application.GetErrorString("EG_E_CANNOTOPEN_MUST_MIGRATE");
                        string s = String.Format(Application.GetErrorString("EG_E_OPENFAILED"), ds, es);
                        throw new ScriptingException(SASEGReturnCodes.EG_E_OPENFAILED, s, ee);
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    // Released whether the open succeeded or threw, so the STA thread never stays
                    // blocked on _projectOpened.
                    _projectOpened.Set();
                }

                // Waits at most two seconds for the form handle. The result is not checked, so
                // Open goes on after a timeout.
                _WindowHandleCreated.WaitOne(2000, true);
            }
            catch (Exception e)            
            {
                string s = String.Format(Application.GetErrorString("EG_E_OPENFAILED"), _dec.ToString(), e.Message);
                throw new ScriptingException(SASEGReturnCodes.EG_E_OPENFAILED, s, e);
            }

            // Checked only after the handshake, so a failure on the STA thread fails Open even
            // when the automation open itself succeeded.
            if (_lastSTAThreadException != null)
            {                
                string s = String.Format(Application.GetErrorString("EG_E_OPENFAILED"), _dec.ToString(), _lastSTAThreadException.Message);
                throw new ScriptingException(SASEGReturnCodes.EG_E_OPENFAILED, s, _lastSTAThreadException);
            }

            try
            {
                // The proxy collections are filled only after both threads have reported success.
                InitProject();

            }
            catch (Exception e)
            {
                string s = String.Format(Application.GetErrorString("EG_E_OPENFAILED"), _dec.ToString(), e.Message);
                throw new ScriptingException(SASEGReturnCodes.EG_E_OPENFAILED, s, e);
            }
        }

        /// <summary>
        /// Returns null before any Project is constructed. Otherwise it returns the collection of
        /// the most recently constructed instance, which is null after that instance's Close.
        /// </summary>
        [ComVisible(false)]
        static internal GARRETRA.EG.ProjectElements.ProjectCollection EGProject
        {
            get
            {
                return _current == null ? null : _current._egProject;
            }
        }

        [ComVisible(false)]
        void InitProject()
        {
            InitDataCollection();
            InitInfoMapCollection();
            InitCubeCollection();
            InitQueryCollection();
            InitCodeCollection();
            InitContainerCollection();
            InitStoredProcessCollection();
            InitDocumentBuilderCollection();
            InitNotesCollection();
            InitTasksCollection();
            InitParameterCollection();
        }

        /// <summary>
        /// Reads through the static EGProject, so it uses the collection of the most recently
        /// constructed Project and not necessarily this._egProject. A null parameter collection is
        /// still stored, and the list then stays empty.
        /// </summary>
        void InitParameterCollection()
        {
            GARRETRA.EG.ProjectElements.ProjectParameterCollection projParams;
            projParams = EGProject.Parameters;
            _parameterList.ParameterCollection = projParams;

            if (projParams != null)
            {
                ProjectParameter parameter;
                foreach (GARRETRA.Shared.Parameters.ParameterWrapper param in projParams.ParametersCollection)
                {
                    parameter = new ProjectParameter(this, param);
                    parameter.Init(EGProject);
                    _parameterList.AddElement(parameter);
                }
            }
        }

        public ISASEGProjectParameterList Parameters
        {
            get
            {
                return _parameterList;
            }
        }

        /// <summary>
        /// A linear scan with a case-sensitive ==, which returns the first match or null. For
        /// example, "Year" does not find a parameter named "year".
        /// </summary>
        public ISASEGProjectParameter GetParamByName(string name)
        {
            ProjectParameter parameter = null;
            foreach (ProjectParameter param in this.Parameters)
            {
                if (param.Name == name)
                {
                    parameter = param;
                    break;
                }
            }
            return parameter;
        }

        [ComVisible(false)]
        internal string Password
        {
            get
            {
                return _password;
            }
        }

        #region Fill the project colls

        [ComVisible(false)]
        internal void InitDataCollection()
        {
            // The shortcut list is scanned here and again by InitInfoMapCollection. Each pass
            // keeps only its own subtype via "as", and other shortcut kinds are skipped. A
            // ShortCut element that is not a ShortCutToElement would throw InvalidCastException at
            // the cast.
            foreach (ProjectElements.Element ele in _egProject.GetAllElementsOfType(ProjectElements.ElementType.ShortCut))
            {
                ProjectElements.ShortCutToElement shortcut = (ProjectElements.ShortCutToElement)ele;
                ProjectElements.ShortCutToData scd = shortcut as ProjectElements.ShortCutToData;
                if (scd != null)
                {
                    // Each proxy is initialised against the project before it is added to both its
                    // typed collection and ProjectItems. The other Init methods follow the same
                    // pattern.
                    Data data = new Data(this, scd);
                    data.Init(_egProject);
                    _dataColl.AddElement(data);
                    _projectItemsColl.AddElement(data);
                }
            }
        }

        [ComVisible(false)]
        internal void InitInfoMapCollection()
        {
            foreach (ProjectElements.Element ele in _egProject.GetAllElementsOfType(ProjectElements.ElementType.ShortCut))
            {
                ProjectElements.ShortCutToElement shortcut = (ProjectElements.ShortCutToElement)ele;
                ProjectElements.ShortCutToInfoMap scim = shortcut as ProjectElements.ShortCutToInfoMap;
                if (scim != null)
                {
                    InformationMap infoMap = new InformationMap(this, scim);
                    infoMap.Init(_egProject);
                    _InfoMapColl.AddElement(infoMap);
                    _projectItemsColl.AddElement(infoMap);
                }
            }
        }

        [ComVisible(false)]
        internal void InitCubeCollection()
        {
            foreach (ProjectElements.Element ele in _egProject.GetAllElementsOfType(ProjectElements.ElementType.Cube))
            {
                ProjectElements.Cube element = (ProjectElements.Cube)ele;
                Cube obj = new Cube(this, element);
                obj.Init(_egProject);
                _cubeColl.AddElement(obj);
                _projectItemsColl.AddElement(obj);
            }
        }

        [ComVisible(false)]
        internal void InitQueryCollection()
        {
            // Queries are found by task type, not by element type, and each one is cast directly
            // to ProjectElements.Query.
            foreach (ProjectElements.Element ele in _egProject.GetAllTasksOfTaskType(ProjectElements.TaskType.Query))
            {
                ProjectElements.Query element = (ProjectElements.Query)ele;
                Query obj = new Query(this, element);
                obj.Init(_egProject);
                _queryColl.AddElement(obj);
                _projectItemsColl.AddElement(obj);

            }
        }

        [ComVisible(false)]
        internal void InitContainerCollection()
        {
            foreach (ProjectElements.Element ele in _egProject.GetAllElementsOfType(ProjectElements.ElementType.Container))
            {
                ProjectElements.ContainerElement element = (ProjectElements.ContainerElement)ele;
                Container obj = new Container(this, element);
                obj.Init(_egProject);
                _containerColl.AddElement(obj);
                _projectItemsColl.AddElement(obj);
            }
        }

        [ComVisible(false)]
        internal void InitStoredProcessCollection()
        {
            foreach (ProjectElements.Element ele in _egProject.GetAllElementsOfType(ProjectElements.ElementType.StoredProcess))
            {
                ProjectElements.StoredProcess element = (ProjectElements.StoredProcess)ele;
                StoredProcess obj = new StoredProcess(this, element);
                obj.Init(_egProject);
                _storedProcessColl.AddElement(obj);
                _projectItemsColl.AddElement(obj);
            }
        }

        [ComVisible(false)]
        internal void InitDocumentBuilderCollection()
        {
            foreach (ProjectElements.Element ele in _egProject.GetAllElementsOfType(ProjectElements.ElementType.DocBuilder))
            {
                ProjectElements.DocBuilderElement element = (ProjectElements.DocBuilderElement)ele;
                DocumentBuilder obj = new DocumentBuilder(this, element);
                obj.Init(_egProject);
                _docBuilderColl.AddElement(obj);
                _projectItemsColl.AddElement(obj);
            }
        }


        [ComVisible(false)]
        internal void InitNotesCollection()
        {
            // Collects the notes of each container. These Note proxies get no Init call and are
            // not added to ProjectItems.
            foreach (ProjectElements.ContainerElement ele in _egProject.ContainerList)
            {
                foreach (ProjectElements.Note note in _egProject.GetElementNotes(ele))
                {
                    _notes.AddElement(new Note(this, note));
                }
            }
        }

        [ComVisible(false)]
        internal void InitCodeCollection()
        {
            foreach (ProjectElements.Element ele in _egProject.GetAllTasksOfTaskType(ProjectElements.TaskType.Code))
            {
                ProjectElements.CodeTask element = (ProjectElements.CodeTask)ele;
                Code obj = new Code(this, element);
                obj.Init(_egProject);
                _codeColl.AddElement(obj);
                _projectItemsColl.AddElement(obj);

            }
        }

        [ComVisible(false)]
        internal void InitTasksCollection()
        {
            // Only tasks with exactly one parent, where that parent is a container, become Task
            // proxies; tasks with several parents or a non-container parent are left out. A second
            // pass applies the same filter to MacroProgram tasks.
            foreach (ProjectElements.Element ele in _egProject.GetAllTasksOfTaskType(ProjectElements.TaskType.Invalid))
            {
                ProjectElements.EGTask element = (ProjectElements.EGTask)ele;
                IList<ProjectElements.Element> parentList = element.GetParents();
                if (parentList.Count == 1 && parentList[0] is ProjectElements.ContainerElement)
                {
                    Task obj = new Task(this, element);
                    obj.Init(_egProject);
                    _tasks.AddElement(obj);
                }
            }

            foreach (ProjectElements.Element ele in _egProject.GetAllTasksOfTaskType(ProjectElements.TaskType.MacroProgram))
            {
                ProjectElements.EGTask element = (ProjectElements.EGTask)ele;
                IList<ProjectElements.Element> parentList = element.GetParents();
                if (parentList.Count == 1 && parentList[0] is ProjectElements.ContainerElement)
                {
                    Task obj = new Task(this, element);
                    obj.Init(_egProject);
                    _tasks.AddElement(obj);
                }
            }
        }

        #endregion 


        /// <summary>
        /// Returns the first container whose trimmed name equals "autoexec" ignoring case, so "
        /// AutoExec " matches. It returns null when no container matches.
        /// </summary>
        [ComVisible(false)]
        internal ISASEGContainer GetAutoexecFlow()
        {
            foreach (ISASEGContainer cont in this.ContainerCollection)
            {
                if (String.Compare(cont.Name.Trim(), sAutoexec, true) == 0)       
                    return cont;
            }
            return null;
        }

        #region Project interface and methods

        /// <summary>
        /// These getters hand out the same collection instances every time. Close empties them with
        /// RemoveAll instead of replacing them, so a script that kept a reference sees the emptied
        /// collection.
        /// </summary>
        public ISASEGTasks Tasks
        {
            get
            {
                return (ISASEGTasks)_tasks;
            }
        }

        public ISASEGDataCollection DataCollection
        {
            get
            {
                return (ISASEGDataCollection)_dataColl;
            }
        }

        public ISASEGInformationMapCollection InformationMapCollection
        {
            get
            {
                return (ISASEGInformationMapCollection)_InfoMapColl;
            }
        }

        public ISASEGCubeCollection CubeCollection
        {
            get
            {
                return (ISASEGCubeCollection)_cubeColl;
            }
        }

        public ISASEGCodeCollection CodeCollection
        {
            get
            {
                return (ISASEGCodeCollection)_codeColl;
            }
        }

        public ISASEGQueryCollection QueryCollection
        {
            get
            {
                return (ISASEGQueryCollection)_queryColl;
            }
        }

        public ISASEGContainerCollection ContainerCollection
        {
            get
            {
                return (ISASEGContainerCollection)_containerColl;
            }
        }

        public ISASEGStoredProcessCollection StoredProcessCollection
        {
            get
            {
                return (ISASEGStoredProcessCollection)_storedProcessColl;
            }
        }

        public ISASEGDocumentBuilderCollection DocumentBuilderCollection
        {
            get
            {
                return (ISASEGDocumentBuilderCollection)_docBuilderColl;
            }
        }

        public ISASEGNotes Notes
        {
            get
            {
                return (ISASEGNotes)_notes;
            }
        }

        public ISASEGProjectItems ProjectItems
        {
            get
            {
                return (ISASEGProjectItems)_projectItemsColl;
            }
        }

        /// <summary>
        /// Runs the whole project collection rather than a single element.
        /// </summary>
        public void Run()
        {
             Application.RunElement(_egProject);
         }

         public void SendMail(String profile, String password, Object[] toList, Object[] copyList, String subject, String text)
         {
             Application.SendToMail(_egProject, profile, password, toList, copyList, subject, text);
         }

         /// <summary>
         /// Does nothing when no project is held, so a second Close returns at once.
         /// </summary>
         public void Close()
         {
             if (_egProject!=null)
             {
                 if (f != null)
                 {
                     // Listeners are notified before the project is disposed.
                     ProjectElements.ProjectCollection.NotifyProjectCollectionClosing(_egProject);
                     // Waits up to two seconds for the form handle. Invoke then blocks until
                     // Dispose has run on the STA thread that owns the form.
                     _WindowHandleCreated.WaitOne(2000, true);
                     f.Invoke(new System.Threading.ThreadStart(_egProject.Dispose));
                 }
                 else
                 {
                    // No STA thread exists, as on the first Open when only the constructor's empty
                    // collection is held, so the project is disposed on the calling thread.
                    _egProject.Dispose();
                 }
                _egProject = null;
                 // Clears every proxy collection, including ProjectItems and the parameter list,
                 // so none of them refers to the disposed project.
                 _tasks.RemoveAll();
                 _notes.RemoveAll();
                 _dataColl.RemoveAll();
                 _codeColl.RemoveAll();
                 _queryColl.RemoveAll();
                 _containerColl.RemoveAll();
                 _storedProcessColl.RemoveAll();
                 _docBuilderColl.RemoveAll();
                 _cubeColl.RemoveAll();
                 _InfoMapColl.RemoveAll();
                 _projectItemsColl.RemoveAll();
                 _parameterList.RemoveAll();

                 // Closing the form ends Application.Run on the STA thread, which then disposes
                 // the form and clears f. Invoke is used whenever the caller is not that thread.
                 if (f != null)
                 {
                     if (f.InvokeRequired)
                     {
                         f.Invoke(new System.Threading.ThreadStart(f.Close));
                     }
                     else
                     {
                         f.Close();
                     }
                     // Waits at most one second for the thread to finish and does not check the
                     // result.
                     t.Join(1000);
                 }
             }

         }

         /// <summary>
         /// Any failure becomes EG_E_SAVEFAILED, and the message names the project by the decoder's
         /// NaturalTitle.
         /// </summary>
         public void Save()
         {
             try
             {
                 _egProject.Save();
             }
             catch (Exception e)
             {
                 string s = String.Format(Application.GetErrorString("EG_E_SAVEFAILED"), _egProject.Decoder.GetProperty(GARRETRA.Shared.DNADecoder.eProperties.NaturalTitle), e.Message);
                 throw new ScriptingException(SASEGReturnCodes.EG_E_SAVEFAILED, s, e);
             }
         }

         public void SaveAs(string fileName)
         {
             try
             {
                 // Building the FileInfo is inside the try, so a malformed path string is also
                 // reported as EG_E_SAVEASFAILED naming fileName.
                 FileInfo fileInfo = new FileInfo(fileName);
                 GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath sa = new GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath(fileInfo);
                 _egProject.SaveAs(sa);
             }
             catch (Exception e)
             {
                 string s = String.Format(Application.GetErrorString("EG_E_SAVEASFAILED"), fileName, e.Message);
                 throw new ScriptingException(SASEGReturnCodes.EG_E_SAVEASFAILED, s, e);
             }
         }

         /// <summary>
         /// Returns the decoder's NaturalTitle, which Save also uses in its error text.
         /// </summary>
         public String Path
         {
             get
             {
                 return _egProject.Decoder.GetProperty(GARRETRA.Shared.DNADecoder.eProperties.NaturalTitle);
             }
         }

         public Boolean Modified
         {
             get
             {
                 return _egProject.IsDirty;
             }
         }

         public String Name
         {
             get
             {
                 return _egProject.Label;
             }
         }

#endregion

        #region public events

         private void f_HandleCreated(object sender, EventArgs e)
         {
             _WindowHandleCreated.Set();
         }


         /// <summary>
         /// Runs on the STA thread whenever the visibility changes. Switching the form back off as
         /// soon as it turns visible keeps it hidden after Application.Run shows it.
         /// </summary>
         private void f_VisibilityChanged(object sender, EventArgs e)
         {           
             if (f.Visible == true)
                 f.Visible = false;
         }
        #endregion

    }
}
