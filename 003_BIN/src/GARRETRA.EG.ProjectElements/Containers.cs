/*
 * Element kinds that group or build on other elements: process flows and other containers, ordered
 * lists, schedules, documents and reports. Each class gives the Kind string the project file
 * stores and ElementKinds maps back, and keeps its state in named properties. The process lists
 * are lists of ProcessObject, the form Submitter.Submit runs one after another: a container leaves
 * the ordering to Project, and an ordered list keeps the order of its Items property.
 */
using System;
using System.Collections.Generic;

namespace GARRETRA.EG.ProjectElements
{
    /// <summary>A process flow (or another kind of container) holding elements.</summary>
    public class ContainerElement : Element
    {
        internal override string Kind { get { return "Container"; } }
        public override ElementType Type { get { return ElementType.Container; } }

        /// <summary>0 process flow, 1 publish, 2 document, 3 report, 4 schedule, 5 ordered list.</summary>
        public int ContainerType
        {
            // A missing property reads as 0.
            get { return GetInt("ContainerType", 0); }
        }

        /// <summary>The runnable elements of the container, each after the elements linked to it.</summary>
        public IList<ProcessObject> GetProcessList()
        {
            // Only this container's elements are passed, so the order is worked out within the
            // container.
            return Project.GetProcessList(Project.GetElementsInContainer(this));
        }

        public IList<ProcessObject> GetProcessListForItemsInContainer()
        {
            return GetProcessList();
        }
    }

    /// <summary>An ordered list: elements run one after another in the order it names.</summary>
    public class OrderList : Element
    {
        internal override string Kind { get { return "OrderList"; } }
        public override ElementType Type { get { return ElementType.OrderList; } }

        public IList<SubmitableElement> GetElementList()
        {
            List<SubmitableElement> list = new List<SubmitableElement>();
            // Items holds IDs separated by spaces; extra spaces give no empty IDs, IDs not found
            // or not SubmitableElements are dropped, and repeats are kept, e.g. "p1  x p1" with x
            // a note gives p1, p1.
            foreach (string id in GetProperty("Items", string.Empty).Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                SubmitableElement se = Project.GetElement(id) as SubmitableElement;
                if (se != null)
                {
                    list.Add(se);
                }
            }
            return list;
        }

        public IList<ProcessObject> GetProcessList()
        {
            List<ProcessObject> list = new List<ProcessObject>();
            foreach (SubmitableElement se in GetElementList())
            {
                // Each element becomes its own ProcessObject, in list order.
                list.Add(new ProcessObject(se));
            }
            return list;
        }
    }

    public class ScheduleElement : Element
    {
        internal override string Kind { get { return "Schedule"; } }
        public override ElementType Type { get { return ElementType.Schedule; } }
    }

    /// <summary>A document built from results; Style is the ODS style it is rendered with; exported as its text.</summary>
    public class DocBuilderElement : Element, IExportable
    {
        internal override string Kind { get { return "DocBuilder"; } }
        public override ElementType Type { get { return ElementType.DocBuilder; } }

        public GARRETRA.EG.Controls.StyleEditor.StyleInfo Style
        {
            get
            {
                // A missing StyleCategory reads as BuiltIn; Enum.Parse is case-sensitive and
                // throws on a name the enum lacks.
                return new GARRETRA.EG.Controls.StyleEditor.StyleInfo(GetProperty("Style", string.Empty),
                    (GARRETRA.EG.Controls.StyleEditor.StyleCategory)Enum.Parse(typeof(GARRETRA.EG.Controls.StyleEditor.StyleCategory), GetProperty("StyleCategory", "BuiltIn")));
            }
            set
            {
                // Name and category go into two properties so the getter can rebuild the
                // StyleInfo.
                SetProperty("Style", value.Name);
                SetProperty("StyleCategory", value.Category.ToString());
            }
        }

        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            // With no Text property the file gets empty text.
            WriteText(path.fileInfo.FullName, GetProperty("Text", string.Empty));
        }
    }

    /// <summary>A report or report snapshot; exported as its text.</summary>
    public abstract class ReportElement : Element, IClientStyleCommands, IExportable
    {
        public override ElementType Type { get { return ElementType.Report; } }

        public bool SupportsClientStyle
        {
            // Reports take a client style in every case.
            get { return true; }
        }

        public string StyleReference
        {
            get { return GetProperty("StyleReference", string.Empty); }
            set { SetProperty("StyleReference", value); }
        }

        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            // With no Text property the file gets empty text.
            WriteText(path.fileInfo.FullName, GetProperty("Text", string.Empty));
        }
    }

    public class ReportBuilderElement : ReportElement
    {
        internal override string Kind { get { return "Report"; } }
    }

    public class ReportSnapshotElement : ReportElement
    {
        internal override string Kind { get { return "ReportSnapshot"; } }
    }
}
