/*
 * Exposes an information map shortcut to COM scripting as the InformationMap item. Init gathers
 * the Task proxies of the shortcut's submitable children into Tasks. FileName reads the file name
 * property from the shortcut's decoder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.InformationMap"),
    System.Runtime.InteropServices.Guid("4E0BF406-69A9-4BD4-82D0-6721F12B1C71")]
    class InformationMap : Element, ISASEGInformationMap
    {
        /// <summary>
        /// Holds only Task proxies, which Init adds; it is empty until then.
        /// </summary>
        Tasks _tasks = null;

        internal InformationMap(object parent, ShortCutToInfoMap imap) : base(parent, imap)
        {
            type = SASEGItemType.egInformationMap;
            _tasks = new Tasks(this);
        }

        #region methods

        // ISASEGItem
        internal override void Init(ProjectCollection pc)
        {
            base.Init(pc);

            // A null child list leaves Tasks empty. Children that are not submitable, proxies that
            // come back null and proxies that are not Task are skipped.
            System.Collections.Generic.IList<GARRETRA.EG.ProjectElements.Element> lst = pc.GetChildren(element);
            if (lst != null)
            {
                GARRETRA.EG.ProjectElements.SubmitableElement sep;
                Element elem;
                foreach (object obj in lst)
                {
                    sep = obj as GARRETRA.EG.ProjectElements.SubmitableElement;

                    if (sep != null)
                    {
                        elem = ElementProxyFactory.CreateProxy(this, sep, false);
                        if (elem != null)
                        {
                            if (elem is Task)
                            {
                                _tasks.AddElement(elem);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region properties

        // ISASEGInformationMap
        public string FileName
        {
            get
            {
                string fileName = string.Empty;
                // If the element is not a ShortCutToInfoMap, FileName is an empty string rather
                // than null.
                ShortCutToInfoMap shortCutToInfoMap = element as ShortCutToInfoMap;
                if (shortCutToInfoMap != null)
                {
                    fileName = shortCutToInfoMap.Decoder.GetProperty(GARRETRA.Shared.DNADecoder.eProperties.FileName);
                }

                return fileName;
            }
        }
        public ISASEGTasks Tasks { get { return _tasks; } }
        public ISASEGNotes Notes { get { return notes; } }
        #endregion
    }
}
