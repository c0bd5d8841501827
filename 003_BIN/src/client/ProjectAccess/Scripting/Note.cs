/*
 * Exposes a note element to COM scripting as the Note item, whose Text reads and writes the note's
 * text directly.
 */
using System;
using System.Runtime.InteropServices;
using Qscript;
using GARRETRA.Shared;
using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    #region Note

    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.Note"),
    System.Runtime.InteropServices.Guid("4237851E-7629-419F-814B-373B20FE91BB")]
    public class Note : Element, ISASEGNote
    {
        internal Note(object parent, GARRETRA.EG.ProjectElements.Note element) : base(parent, element)
        {
            type = SASEGItemType.egNote;
        }

        /// <summary>
        /// Casts the base element field; the getter throws InvalidCastException if another type was
        /// stored.
        /// </summary>
        internal GARRETRA.EG.ProjectElements.Note Element
        {
            set { element = value; }
            get { return (GARRETRA.EG.ProjectElements.Note)element; }
        }

        #region properties

        // ISASEGNote
        public string Text 
        {
            get { return Element.Text; }
            // Writes straight into the project element, with no check on the value.
            set { Element.Text = value; }
        }

        #endregion
    }

    #endregion
}
