/*
 * Keeps a project's elements in a list, in file order, and in an ordinal id index, which Add and
 * Remove keep in step. Relations are not stored on the elements: they are derived on each call by
 * scanning the list for Link elements (FromID to ToID), Note elements (OwnerID) and Container
 * references. Opening reads the file into this instance through ProjectFile.Read before taking the
 * decoder and label. Save and SaveAs write through ProjectFile.Write, and both they and opening
 * clear the dirty flag. GetProcessList orders the runnable elements of a scope so that each comes
 * after its linked parents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using GARRETRA.Shared;
using GARRETRA.EG.ProjectElements.Services;

namespace GARRETRA.EG.ProjectElements
{
    /// <summary>
    /// A project: its elements (process flows and what is on them), the links between them and the
    /// project parameters, opened from and saved to one project file (see <see cref="ProjectFile"/>).
    /// </summary>
    public class ProjectCollection : Element, IDisposable, IExportable
    {
        /// <summary>
        /// Static, so every project instance shares the one registry and synchronizing object the
        /// application sets.
        /// </summary>
        private static GARRETRA.Shared.AddIns.Management.AddInRegistry _addInReg;
        private static ISynchronizeInvoke _synchronizingObject;

        /// <summary>
        /// Insertion order is file order; every query below returns elements in this order.
        /// </summary>
        private readonly List<Element> _elements = new List<Element>();
        /// <summary>
        /// Ordinal keys, so "E1" and "e1" are different ids; Dictionary.Add throws
        /// ArgumentException on an id already present.
        /// </summary>
        private readonly Dictionary<string, Element> _byId = new Dictionary<string, Element>(StringComparer.Ordinal);
        private ProjectParameterCollection _parameters = new ProjectParameterCollection();
        /// <summary>
        /// Starts with an empty location, so Save refuses until the project is opened or saved with
        /// SaveAs.
        /// </summary>
        private DNADecoder _decoder = new DNADecoder(string.Empty);
        private bool _dirty;
        /// <summary>
        /// Once set, nothing here clears it, so a closing project stays unmodified for the rest of
        /// its life.
        /// </summary>
        private bool _closing;

        #region statics the application sets
        /// <summary>The task add-ins the application registered.</summary>
        public static GARRETRA.Shared.AddIns.Management.AddInRegistry AddInReg
        {
            get { return _addInReg; }
            set { _addInReg = value; }
        }

        /// <summary>The object whose thread project changes are marshalled to.</summary>
        public static ISynchronizeInvoke SynchronizingObject
        {
            get { return _synchronizingObject; }
            set { _synchronizingObject = value; }
        }

        /// <summary>Applies the application's data options to the data model; the model here has none of its own.</summary>
        public static void SetDataModelOptions()
        {
        }

        /// <summary>Tells the project it is about to be closed: no change marks it modified from now on.</summary>
        public static void NotifyProjectCollectionClosing(ProjectCollection pc)
        {
            if (pc != null)
            {
                // _dirty keeps whatever value it has; only later changes are ignored.
                pc._closing = true;
            }
        }
        #endregion

        public ProjectCollection()
        {
            // Replaced by the file name, without extension, when the project is opened or saved
            // with SaveAs.
            Properties["Label"] = "Project";
        }

        internal override string Kind { get { return "Project"; } }
        public override ElementType Type { get { return ElementType.Unknown; } }

        public bool IsDirty
        {
            get { return _dirty; }
        }

        /// <summary>Names the project file; names none (an empty location) until the project is opened or saved.</summary>
        public DNADecoder Decoder
        {
            get { return _decoder; }
        }

        public ProjectParameterCollection Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Builds a new list on each call, in file order, so index 0 is the first container added.
        /// </summary>
        public IList<ContainerElement> ContainerList
        {
            get
            {
                List<ContainerElement> list = new List<ContainerElement>();
                foreach (Element e in _elements)
                {
                    if (e is ContainerElement)
                    {
                        list.Add((ContainerElement)e);
                    }
                }
                return list;
            }
        }

        #region open and save
        public void OpenProjectViaAutomation(DNADecoder decoder)
        {
            // The decoder's NaturalTitle is the file path. Read runs first, so if it throws, the
            // previous decoder and label are kept.
            string path = decoder.GetProperty(DNADecoder.eProperties.NaturalTitle);
            ProjectFile.Read(this, path);
            _decoder = decoder;
            Properties["Label"] = Path.GetFileNameWithoutExtension(path);
            _dirty = false;
        }

        public void Save()
        {
            // An empty NaturalTitle means the project has no file of its own yet.
            if (_decoder.GetProperty(DNADecoder.eProperties.NaturalTitle).Length == 0)
            {
                throw new InvalidOperationException("The project has no file yet: save it with SaveAs.");
            }
            ProjectFile.Write(this, _decoder.GetProperty(DNADecoder.eProperties.NaturalTitle));
            _dirty = false;
        }

        public void SaveAs(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            DNADecoder decoder = DecoderFactory.Create(path.fileInfo);
            // The write happens before _decoder is replaced, so a failed write leaves the project
            // pointing at its previous file.
            ProjectFile.Write(this, decoder.GetProperty(DNADecoder.eProperties.NaturalTitle));
            _decoder = decoder;
            Properties["Label"] = Path.GetFileNameWithoutExtension(path.fileInfo.Name);
            _dirty = false;
        }

        /// <summary>Writes the project as a project file to path, leaving its own file as it is.</summary>
        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            // Neither _decoder, the label nor _dirty changes, so the project still saves to its
            // own file.
            ProjectFile.Write(this, path.fileInfo.FullName);
        }
        #endregion

        #region the model
        /// <summary>
        /// The live list: adding or removing through it does not update the id index, so GetElement
        /// would no longer agree.
        /// </summary>
        internal IList<Element> Elements
        {
            get { return _elements; }
        }

        internal void Add(Element element, string id)
        {
            // The element is attached, taking its owner and id, before it becomes visible in the
            // list and the index.
            element.Attach(this, id);
            _elements.Add(element);
            _byId.Add(id, element);
        }

        /// <summary>Adds an empty program to the first process flow, making a flow when there is none.</summary>
        public CodeTask AddNewCodeTask()
        {
            IList<ContainerElement> containers = ContainerList;
            ContainerElement flow;
            if (containers.Count == 0)
            {
                flow = new ContainerElement();
                Add(flow, NewId());
                flow.Label = "Process Flow";
            }
            else
            {
                flow = containers[0];
            }
            CodeTask task = new CodeTask();
            Add(task, NewId());
            // The task belongs to the flow only through a "Container" property that holds the
            // flow's ID.
            task.SetProperty("Container", flow.ID);
            task.Label = "Program";
            return task;
        }

        private string NewId()
        {
            // Starts at the element count and steps up until the id is free. Example: with e0, e1
            // and e3 present after e2 was removed, the count is 3, "e3" is taken, and the result
            // is "e4".
            int n = _elements.Count;
            while (_byId.ContainsKey("e" + n))
            {
                n++;
            }
            return "e" + n;
        }

        internal void MarkDirty()
        {
            if (!_closing)
            {
                _dirty = true;
            }
        }

        public Element GetElement(string id)
        {
            Element e;
            // A null id gives null instead of letting TryGetValue throw ArgumentNullException.
            return id != null && _byId.TryGetValue(id, out e) ? e : null;
        }

        public IList<Element> GetAllElementsOfType(ElementType type)
        {
            List<Element> list = new List<Element>();
            foreach (Element e in _elements)
            {
                if (e.Type == type)
                {
                    list.Add(e);
                }
            }
            return list;
        }

        public IList<Element> GetAllTasksOfTaskType(TaskType type)
        {
            List<Element> list = new List<Element>();
            foreach (Element e in _elements)
            {
                // Only SubmitableElement instances have a task type; a StoredProcess is never
                // returned here.
                SubmitableElement se = e as SubmitableElement;
                if (se != null && se.TypeOfTask == type)
                {
                    list.Add(e);
                }
            }
            return list;
        }

        /// <summary>The elements the links from element lead to, in file order.</summary>
        public IList<Element> GetChildren(Element element)
        {
            List<Element> list = new List<Element>();
            foreach (Element e in _elements)
            {
                Link link = e as Link;
                // Links whose target id is not in the index are skipped. Two links to the same
                // target list that target twice.
                if (link != null && link.FromID == element.ID)
                {
                    Element child = GetElement(link.ToID);
                    if (child != null)
                    {
                        list.Add(child);
                    }
                }
            }
            return list;
        }

        internal IList<Element> GetParents(Element element)
        {
            List<Element> list = new List<Element>();
            foreach (Element e in _elements)
            {
                Link link = e as Link;
                if (link != null && link.ToID == element.ID)
                {
                    Element parent = GetElement(link.FromID);
                    if (parent != null)
                    {
                        list.Add(parent);
                    }
                }
            }
            // An element without link parents falls back to its container, so an unlinked task on
            // a flow has the flow as its parent.
            if (list.Count == 0 && element.Container != null)
            {
                list.Add(element.Container);
            }
            return list;
        }

        /// <summary>The notes attached to element.</summary>
        public IList<Note> GetElementNotes(Element element)
        {
            List<Note> list = new List<Note>();
            foreach (Element e in _elements)
            {
                Note note = e as Note;
                if (note != null && note.OwnerID == element.ID)
                {
                    list.Add(note);
                }
            }
            return list;
        }

        public IList<Element> GetStoredProcessChildren(StoredProcess sp)
        {
            return GetChildren(sp);
        }

        /// <summary>Removes the log and results of a stored process's last run, with their links.</summary>
        public void DeleteStoredProcessChildren(StoredProcess sp)
        {
            // GetChildren returns a fresh list, so removing elements inside this loop does not
            // change the collection being enumerated.
            foreach (Element child in GetChildren(sp))
            {
                Remove(child);
            }
        }

        internal void Remove(Element element)
        {
            // Removals are gathered first because removing from _elements while enumerating it
            // would throw InvalidOperationException. Every link to or from the element goes with
            // it.
            List<Element> gone = new List<Element>();
            gone.Add(element);
            foreach (Element e in _elements)
            {
                Link link = e as Link;
                if (link != null && (link.FromID == element.ID || link.ToID == element.ID))
                {
                    gone.Add(link);
                }
            }
            foreach (Element e in gone)
            {
                _elements.Remove(e);
                _byId.Remove(e.ID);
            }
            // Marks the project modified even when the element was not in it.
            MarkDirty();
        }

        internal IList<Element> GetElementsInContainer(ContainerElement container)
        {
            List<Element> list = new List<Element>();
            foreach (Element e in _elements)
            {
                // A reference comparison: only elements whose Container is this very instance
                // match.
                if (e.Container == container)
                {
                    list.Add(e);
                }
            }
            return list;
        }

        /// <summary>The runnable elements among elements, each after the runnable elements linked to it.</summary>
        internal IList<ProcessObject> GetProcessList(IList<Element> elements)
        {
            List<ProcessObject> list = new List<ProcessObject>();
            // Elements already visited. An element is marked before its parents are walked, so a
            // cycle of links ends instead of recursing forever.
            List<Element> done = new List<Element>();
            foreach (Element e in elements)
            {
                // Example: for scope [B, A] with a link from A to B, visiting B marks it and walks
                // to parent A, which is added first, giving A, B.
                AddRunnable(e, elements, done, list);
            }
            return list;
        }

        private void AddRunnable(Element e, IList<Element> scope, List<Element> done, List<ProcessObject> list)
        {
            if (done.Contains(e))
            {
                return;
            }
            done.Add(e);
            foreach (Element parent in GetParents(e))
            {
                // Parents outside the scope are not walked, so ordering holds only among the given
                // elements.
                if (scope.Contains(parent))
                {
                    AddRunnable(parent, scope, done, list);
                }
            }
            // Only submitable elements and stored processes become ProcessObjects; containers and
            // other elements are walked only for ordering.
            if (e is SubmitableElement || e is StoredProcess)
            {
                list.Add(new ProcessObject(e));
            }
        }
        #endregion

        public void Dispose()
        {
            // Clears the model and the parameters, but the decoder and the static registry are
            // kept.
            _elements.Clear();
            _byId.Clear();
            _parameters = new ProjectParameterCollection();
        }
    }
}
