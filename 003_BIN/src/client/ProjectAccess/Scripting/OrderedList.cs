/*
 * Exposes an ordered list to COM scripting. Init wraps each element of the list, in list order,
 * into the Items collection. Run passes the list's process list and label to the Application to
 * run.
 */
using System;
using System.Collections.Generic;

using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.OrderedList"),
    System.Runtime.InteropServices.Guid("D95CEB59-C5C9-4DBF-9208-D88F740F9734")]
    public class OrderedList : Element, ISASEGOrderedList
    {
        /// <summary>
        /// Unlike the Tasks collections of other items, this keeps every non-null proxy, whatever
        /// its kind.
        /// </summary>
        private ProjectItems _items= null;

        internal OrderedList(object parent, OrderList element) : base(parent, element) 
        {
            type = SASEGItemType.egOrderedList;
            _items = new ProjectItems(this);
        }

        #region methods

        // ISASEGItem
        internal override void Init(GARRETRA.EG.ProjectElements.ProjectCollection pc)
        {
            base.Init(pc);
            OrderList orderedList = element as OrderList;
            if (orderedList != null)
            {
                // Each entry is wrapped with onlyTopLevel false. Entries whose proxy is null, from
                // an unknown type or a failed Init, are left out.
                foreach (GARRETRA.EG.ProjectElements.SubmitableElement submitableElement in orderedList.GetElementList())
                {
                    Element elementProxy = ElementProxyFactory.CreateProxy(this, submitableElement, false);

                    if (elementProxy != null)
                    {
                        _items.AddElement(elementProxy);
                    }
                }
            }
        }

        #endregion

        #region properties

        // ISASEGOrderedList
        public ISASEGProjectItems Items { get { return _items; } }

        // ISASEGItem
        public void Run()
        {
            // If the element is not an OrderList, Run does nothing.
            OrderList orderedList = element as OrderList;
            if (orderedList != null)
            {
                System.Collections.Generic.IList<ProcessObject> processList = orderedList.GetProcessList();
                Application.RunProcessList(processList, orderedList.Label);
            }
        }

        #endregion
    }
}
