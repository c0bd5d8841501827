/*
 * Maps the Kind attribute of a project file element to a factory for a new element of the matching
 * class. Keys match the Kind values the element classes report, e.g. Container and OrderList, so
 * what Write stores Read can rebuild. Each Create call builds a fresh instance.
 */
using System;
using System.Collections.Generic;

namespace GARRETRA.EG.ProjectElements.Definitions
{
    /// <summary>The element kinds a project file names, and the element each one is read into.</summary>
    internal static class ElementKinds
    {
        /// <summary>
        /// The ordinal comparer makes lookups case-sensitive: "container" is not found.
        /// </summary>
        private static readonly Dictionary<string, Func<Element>> _kinds = new Dictionary<string, Func<Element>>(StringComparer.Ordinal)
        {
            { "Container", () => new ContainerElement() },
            { "OrderList", () => new OrderList() },
            { "Schedule", () => new ScheduleElement() },
            { "DocBuilder", () => new DocBuilderElement() },
            { "Report", () => new ReportBuilderElement() },
            { "ReportSnapshot", () => new ReportSnapshotElement() },
            { "Note", () => new Note() },
            { "Code", () => new Code() },
            { "Log", () => new Log() },
            { "CodeTask", () => new CodeTask() },
            { "Task", () => new EGTask() },
            { "Query", () => new Query() },
            { "PublishAction", () => new PublishAction() },
            { "Data", () => new ShortCutToData() },
            { "InfoMap", () => new ShortCutToInfoMap() },
            { "File", () => new ShortCutToFile() },
            { "Cube", () => new Cube() },
            { "Result", () => new ODSResult() },
            { "StoredProcess", () => new StoredProcess() },
        };

        internal static Element Create(string kind)
        {
            Func<Element> create;
            // kind is null when the Kind attribute is missing, since casting a null XAttribute to
            // string gives null.
            if (kind == null || !_kinds.TryGetValue(kind, out create))
            {
                throw new System.IO.InvalidDataException("Unknown element kind \"" + kind + "\" in the project file.");
            }
            return create();
        }
    }
}
