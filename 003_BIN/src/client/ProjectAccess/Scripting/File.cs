/*
 * Exposes a file shortcut to COM scripting as the File item. The constructor keeps the typed
 * shortcut and creates the task and publish action collections. Init fills Tasks with proxies of
 * the shortcut's task children, and Server and FileName read the shortcut's host location and
 * friendly path.
 */
using System;
using System.Runtime.InteropServices;
using GARRETRA.Shared;
using GARRETRA.EG.ProjectElements;
using Qscript;

namespace GARRETRA.EG.Scripting
{
    #region File

    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.File"),
    System.Runtime.InteropServices.Guid("3D7400D8-DAD7-4F29-88B5-D69D446AC05F")]
    public class File : Element, ISASEGFile
    {
        /// <summary>
        /// Same object as the base element field, kept typed so the properties need no cast.
        /// </summary>
        private ShortCutToFile _shortCutToFile = null;
        private Tasks _tasks = null;

        internal File(object parent, ShortCutToFile element) : base(parent, element) 
        {
            type = SASEGItemType.egFile;
            _shortCutToFile = element;
            _tasks = new Tasks(this);

            // Created here, so PublishActions returns a collection bound to this item.
            _publishActions = new PublishActions(this);
        }

        #region methods

        // ISASEGItem
        internal override void Init(ProjectCollection pc)
        {
            base.Init(pc);

            // Children of the shortcut. Only submitable children are passed to the factory, and a
            // proxy that is not a Task instance, including a null one, is not kept.
            System.Collections.Generic.IList<GARRETRA.EG.ProjectElements.Element> lst = pc.GetChildren(_shortCutToFile);
            foreach (GARRETRA.EG.ProjectElements.Element obj in lst)
            {
                if (obj is GARRETRA.EG.ProjectElements.SubmitableElement)
                {
                    Element element = ElementProxyFactory.CreateProxy(this, obj, false);

                    if (element is Task)
                    {
                        _tasks.AddElement(element);
                    }
                }
            }
        }

        #endregion

        #region properties

        // ISASEGItem
        public ISASEGNotes Notes { get { return notes; } }
        public ISASEGTasks Tasks { get { return _tasks; } }

        // ISASEGFile
        public string Server { get { return _shortCutToFile.HostLocation; } }
        public string FileName { get { return _shortCutToFile.FriendlyFilepath; } }
        public ISASEGPublishActions PublishActions { get { return _publishActions; } }
        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            // Mails the underlying shortcut element, not this proxy.
            Application.SendToMail(this.element, profile, password, toList, copyList, subject, text);
        }

        #endregion
    }

    #endregion
}
