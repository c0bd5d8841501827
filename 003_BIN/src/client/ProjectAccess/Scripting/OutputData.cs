/*
 * Exposes a data shortcut as the OutputData item, with export to a dataset, save-as, mail, and its
 * server and file name. Unlike the Data item it builds no task collection and takes no password,
 * and Init only runs the base initialization.
 */
using System;
using System.Runtime.InteropServices;
using GARRETRA.EG.ProjectElements;
using System.IO;

using Qscript;

namespace GARRETRA.EG.Scripting
{
    #region OutputData

    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.OutputData"),
    System.Runtime.InteropServices.Guid("FB750B50-57B4-4E05-872E-3B796D444DB1")]
    public class OutputData : Element, ISASEGOutputData
    {
        internal OutputData(object parent, ShortCutToData element) : base(parent, element) 
        {
            type = SASEGItemType.egOutputData;
        }

        #region methods

        // ISASEGItem
        internal ShortCutToData Element 
        {
            set { element = value; }
            get { return (ShortCutToData)element; }
        }

        internal override void Init(ProjectCollection pc)
        {
            base.Init(pc);
        }


        // ISASEGOutputData
        public void SaveAsDataset(string server, string libref, string member)
        {
            // Any export failure surfaces as a ScriptingException with EG_E_SAVEASDATASETFAILED,
            // with the original kept as the inner exception.
            try
            {
                Element.Export(server, libref, member);
            }
            catch (Exception ex)
            {
                throw new ScriptingException(SASEGReturnCodes.EG_E_SAVEASDATASETFAILED, ex);
            }
        }

        #endregion

        #region properties

        // ISASEGItem
        public void SaveAs(string fileName)
        {
            // Relative names are made full by the Application helper before the save.
            System.IO.FileInfo file = new System.IO.FileInfo(Application.MakeFullFileName(fileName));
            GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path = new GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath(file);
            Application.SaveAs(Element, path);
        }

        // ISASEGOutputData
        public ISASEGPublishActions PublishActions { get { return _publishActions; } }
        public string Server { get { return Element.Server; } }
        public string FileName { get { return Element.FileName; } }
        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            // Mails the underlying shortcut, not the proxy.
            Application.SendToMail(this.element, profile, password, toList, copyList, subject, text);
        }

        #endregion
    }


    #endregion
}
