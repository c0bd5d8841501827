/*
 * Exposes a code task of the project model to scripting clients through COM. The constructor tags
 * the item type, and the Server and Text properties read and write the task's values directly on
 * the model. Run, SaveAs and SendMail hand the task to the Application to execute, save or mail
 * it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using GARRETRA.Shared.FileSelectionDialogs.Utilities;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>A program: code the user wrote, the server it runs on, and what its runs left.</summary>
    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C014"), ProgId("MibeRa.Code"), ClassInterface(ClassInterfaceType.None)]
    public class Code : SubmitableElement, ISASEGCode
    {
        internal Code(object parent, po.CodeTask element) : base(parent, element)
        {
            type = SASEGItemType.egCode;
        }

        internal po.CodeTask Element
        {
            get { return (po.CodeTask)element; }
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        public ISASEGResults Results
        {
            get { return _results; }
        }

        public ISASEGOutputDatasets OutputDatasets
        {
            get { return _outputDatasets; }
        }

        /// <summary>
        /// The base class fills Results and OutputDatasets from what runs left; Log and TaskCode
        /// stay null until Init or a completed run finds such a child.
        /// </summary>
        public ISASEGLog Log
        {
            get { return _log; }
        }

        public ISASEGTaskCode TaskCode
        {
            get { return _taskCode; }
        }

        public ISASEGPublishActions PublishActions
        {
            get { return _publishActions; }
        }

        public string Server
        {
            get { return Element.Server; }
            set { Element.Server = value; }
        }

        public string Text
        {
            get { return Element.Text; }
            set { Element.Text = value; }
        }

        public void Run()
        {
            Application.RunElement(Element);
        }

        public void SaveAs(string fileName)
        {
            // The Application turns a relative name into a full path before it is wrapped for the
            // save.
            SaveAsPath path = new SaveAsPath(new FileInfo(Application.MakeFullFileName(fileName)));
            Application.SaveAs(Element, path);
        }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(element, profile, password, toList, copyList, subject, text);
        }
    }
}
