/*
 * Exposes a document builder element to COM scripting as the DocumentBuilder item, with its style,
 * notes, publish actions, save-as and mail calls. The style is read from the element by name, and
 * it is set by looking that name up among all available styles.
 */
using System;
using System.Runtime.InteropServices;
using GARRETRA.EG.ProjectElements;
using Qscript;
using System.IO;


namespace GARRETRA.EG.Scripting
{
    #region DocumentBuilder

    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
        System.Runtime.InteropServices.ProgId("MibeRa.DocumentBuilder"),
        System.Runtime.InteropServices.Guid("99AD1C6A-8C61-45BD-B61E-5235C36A26A4")]
    public class DocumentBuilder : Element, ISASEGDocumentBuilder
    {
        internal DocumentBuilder(object parent, DocBuilderElement element) : base(parent, element)
        {
            type = SASEGItemType.egDocBuilder;
        }

        /// <summary>
        /// Casts the base element field to DocBuilderElement; setting it replaces that field.
        /// </summary>
        internal DocBuilderElement Element
        {
            set { element = value; }
            get { return (DocBuilderElement)element; }
        }

        #region methods

        // ISASEGItem
        internal override void Init(ProjectCollection pc)
        {
            base.Init(pc);
        }

        public void SaveAs( string fileName )
        {
            // Relative names are made full by the Application helper before the save.
            System.IO.FileInfo file = new System.IO.FileInfo(Application.MakeFullFileName(fileName));
            GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path = new GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath(file);
            Application.SaveAs(Element, path);
        }
        #endregion

        #region properties

        // ISASEGItem
        public string Style 
        {
            // Returns the name of the current style, not the style object.
            get { return Element.Style.Name; }
            set 
            {
                // A new finder is built on each set, so the style list is rebuilt every time a
                // style is assigned.
                GARRETRA.EG.Controls.StyleEditor.StyleFinder styleFinder = new GARRETRA.EG.Controls.StyleEditor.StyleFinder();

                GARRETRA.EG.Controls.StyleEditor.StyleInfo _selectedStyle = null;

                styleFinder.BuildStyleList();

                // Names are compared ignoring case and the first match wins, so "htmlblue" selects
                // a style named "HTMLBlue".
                foreach (GARRETRA.EG.Controls.StyleEditor.StyleInfo styleInfo in styleFinder.AllStyles)
                {
                    if (string.Compare(value, styleInfo.Name, true) == 0)
                    {
                        _selectedStyle = styleInfo;
                        break;
                    }
                }

                if (_selectedStyle != null)
                {
                    Element.Style = _selectedStyle;
                }
                else
                {
                    // An unknown name leaves the current style unchanged and throws
                    // EG_E_INVALID_STYLE, with the requested name formatted into the localized
                    // message.
                    string error = String.Format(Application.GetErrorString("EG_E_INVALID_STYLE"), value);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, error);
                }

            }
        }
        public ISASEGPublishActions PublishActions { get { return _publishActions; } }
        public ISASEGNotes Notes { get { return notes; } }

        public void SendMail(string profile, string password, object[] toList, object[] copyList, string subject, string text)
        {
            // The underlying element, not this proxy, is what gets mailed.
            Application.SendToMail(this.element, profile, password, toList, copyList, subject, text);
        }

        #endregion
    }
    #endregion
}
