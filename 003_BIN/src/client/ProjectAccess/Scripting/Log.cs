/*
 * Exposes a log element to COM scripting as the Log item, giving its plain text and letting
 * scripts save or mail it.
 */
using System;
using System.Runtime.InteropServices;
using GARRETRA.EG.ProjectElements;
using System.IO;

namespace GARRETRA.EG.Scripting
{
    #region Log

    [System.Runtime.InteropServices.ComVisible(true),
      System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
      System.Runtime.InteropServices.ProgId("MibeRa.Log"),
      System.Runtime.InteropServices.Guid("E100824C-8380-492E-89D9-6F397A0FB26E")]
    public class Log : Element, ISASEGLog
    {
        internal Log(object parent, GARRETRA.EG.ProjectElements.Log element) : base(parent, element)
        {
            type = SASEGItemType.egLog;
        }

        /// <summary>
        /// Casts the base element field to the project Log type; setting it replaces that field.
        /// </summary>
        internal GARRETRA.EG.ProjectElements.Log Element
        {
            set { element = value; }
            get { return (GARRETRA.EG.ProjectElements.Log)element; }
        }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            Application.SendToMail(this.element, profile, password, toList, copyList, subject, text);
        }
        public void SaveAs(string fileName)
        {
            // The name is expanded to a full path by the Application helper before the save.
            System.IO.FileInfo file = new System.IO.FileInfo(Application.MakeFullFileName(fileName));
            GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path = new GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath(file);
            Application.SaveAs(Element, path);
        }
        /// <summary>
        /// Returns the log's unformatted text, not a formatted form.
        /// </summary>
        public string Text { get { return Element.UnformattedText; } }
    }

    #endregion
}
