using System;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>
    /// The base of the scripting proxies: wraps an element of the project model; gives its name and
    /// item type, its notes and its publish actions.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Element
    {
        protected SASEGItemType type;
        protected internal po.Element element;
        protected Notes notes;
        protected PublishActions _publishActions;
        private readonly object _parent;

        internal Element(object parent, po.Element element)
        {
            _parent = parent;
            this.element = element;
            notes = new Notes(this);
            _publishActions = new PublishActions(this);
        }

        /// <summary>The proxy (or project) this proxy was reached from.</summary>
        internal object Parent
        {
            get { return _parent; }
        }

        public virtual string Name
        {
            get { return element.Label; }
            set { element.Label = value; }
        }

        public int Type
        {
            get { return (int)type; }
        }

        /// <summary>Fills the notes attached to the element and the publish actions linked from it.</summary>
        internal virtual void Init(po.ProjectCollection pc)
        {
            if (element == null)
            {
                return;
            }
            foreach (po.Note note in pc.GetElementNotes(element))
            {
                notes.AddElement(new Note(this, note));
            }
            foreach (po.Element child in pc.GetChildren(element))
            {
                po.PublishAction action = child as po.PublishAction;
                if (action != null)
                {
                    PublishAction proxy = new PublishAction(this, action);
                    proxy.Init(pc);
                    _publishActions.AddElement(proxy);
                }
            }
        }
    }
}
