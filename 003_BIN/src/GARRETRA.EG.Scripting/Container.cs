/*
 * Wraps a container of the project model for COM clients. Its item list starts empty, and Init
 * fills it with one proxy per element the model places in the container. Run hands the whole
 * container to the Application.
 */
using System;
using System.Runtime.InteropServices;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>A process flow (or another container) and the top-level items on it.</summary>
    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C013"), ProgId("MibeRa.Container"), ClassInterface(ClassInterfaceType.None)]
    public class Container : Element, ISASEGContainer
    {
        private ProjectItems _items;

        internal Container(object parent, po.ContainerElement element) : base(parent, element)
        {
            type = SASEGItemType.egContainer;
            _items = new ProjectItems(this);
        }

        internal po.ContainerElement Element
        {
            get { return (po.ContainerElement)element; }
        }

        internal override void Init(po.ProjectCollection pc)
        {
            // Base Init first fills the container's own notes and publish actions; only then are
            // the contained elements walked.
            base.Init(pc);
            foreach (po.Element e in pc.GetElementsInContainer(Element))
            {
                Element proxy = ElementProxyFactory.CreateProxy(this, e, true);
                // The factory returns null for elements it has no proxy for, and those are left
                // out of Items.
                if (proxy != null)
                {
                    _items.AddElement(proxy);
                }
            }
        }

        public ISASEGProjectItems Items
        {
            get { return _items; }
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        public int ContainerType
        {
            get { return Element.ContainerType; }
        }

        public void Run()
        {
            Application.RunElement(Element);
        }
    }
}
