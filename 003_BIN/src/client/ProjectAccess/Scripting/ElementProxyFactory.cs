/*
 * Builds the scripting proxy that matches a project element's type, and returns null when no proxy
 * is wanted or the proxy fails to initialize. CreateProxy dispatches on the element type and hands
 * tasks to CreateSubmitableElementProxy and reports to CreateReportProxy. It then calls Init on
 * the new proxy so the proxy can build its own children. The onlyTopLevel flag drops notes, code,
 * logs and results. Through ShouldCreateTask it also drops generic tasks and publish actions that
 * sit under a parent in their own container.
 */
using System;
using System.Collections.Generic;
using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    internal sealed partial class ElementProxyFactory
    {
        /// <summary>
        /// Private constructor: the class is used only through its static methods.
        /// </summary>
        private ElementProxyFactory()
        {
        }

        /// <summary>
        /// Returns null for Unknown types, for types the switch does not list, for element kinds
        /// filtered out by onlyTopLevel, and when Init throws.
        /// </summary>
        internal static Element CreateProxy(Element parentProxy, GARRETRA.EG.ProjectElements.Element element, bool onlyTopLevel)
        {
            Element proxy = null;

            switch (element.Type)
            {
                // Notes, code, logs and results are only wrapped when onlyTopLevel is false.
                case ElementType.Note:
                    if (!onlyTopLevel)
                    {
                        proxy = new Note(parentProxy, (GARRETRA.EG.ProjectElements.Note)element);
                    }
                    break;
                case ElementType.Code:
                    if (!onlyTopLevel)
                    {
                        proxy = new TaskCode(parentProxy, (GARRETRA.EG.ProjectElements.Code)element);
                    }
                    break;
                case ElementType.Task:
                    proxy = CreateSubmitableElementProxy(parentProxy, (GARRETRA.EG.ProjectElements.SubmitableElement)element, onlyTopLevel);
                    break;
                case ElementType.Log:
                    if (!onlyTopLevel)
                    {
                        proxy = new Log(parentProxy, (GARRETRA.EG.ProjectElements.Log)element);
                    }
                    break;
                // Containers, document builders, schedules, cubes, stored processes, shortcuts,
                // links, reports and ordered lists are wrapped whatever onlyTopLevel says.
                case ElementType.Container:
                    proxy = new Container(parentProxy, (GARRETRA.EG.ProjectElements.ContainerElement)element);
                    break;
                case ElementType.Result:
                    if (!onlyTopLevel)
                    {
                        proxy = new Result(parentProxy, (GARRETRA.EG.ProjectElements.ODSResult)element);
                    }
                    break;
                case ElementType.DocBuilder:
                    proxy = new DocumentBuilder(parentProxy, (GARRETRA.EG.ProjectElements.DocBuilderElement)element);
                    break;
                case ElementType.Schedule:
                    proxy = new Schedule(parentProxy, (GARRETRA.EG.ProjectElements.ScheduleElement)element);
                    break;
                case ElementType.Cube:
                    proxy = new Cube(parentProxy, (GARRETRA.EG.ProjectElements.Cube)element);
                    break;
                case ElementType.StoredProcess:
                    proxy = new StoredProcess(parentProxy, (GARRETRA.EG.ProjectElements.StoredProcess)element);
                    break;
                case ElementType.ShortCutToElement:
                    proxy = CreateShortCutProxy(parentProxy, (ShortCutToElement)element);
                    break;
                case ElementType.Link:
                    proxy = new Link(parentProxy, (GARRETRA.EG.ProjectElements.Link)element);
                    break;
                case ElementType.Report:
                // Both report kinds share one path. The as cast yields null for an element that is
                // not a ReportElement, and CreateReportProxy then returns null.
                case ElementType.ClassicReport:
                    proxy = CreateReportProxy(parentProxy, element as ReportElement);
                    break;
                case ElementType.OrderList:
                    proxy = new OrderedList(parentProxy, (GARRETRA.EG.ProjectElements.OrderList)element);
                    break;
                case ElementType.Unknown:
                    break;
            }

            if (proxy != null)
            {
                try
                {
                    // Init runs after construction so the proxy can build child proxies from the
                    // project collection, and that may call back into this factory. Any exception
                    // there discards the proxy and the caller receives null.
                    proxy.Init(element.Project);
                }
                catch
                {
                    proxy = null;
                }
            }

            return proxy;
        }
        /// <summary>
        /// Snapshots are tested first; a ReportElement that is neither a snapshot nor a builder
        /// gets no proxy.
        /// </summary>
        private static Element CreateReportProxy(Element parentProxy, ReportElement shortCutToReport)
        {
            Element proxy = null;
            ReportElement re = shortCutToReport;
            if (re != null)
            {
                if (re is ReportSnapshotElement)
                {
                    proxy = new ReportSnapshot(parentProxy, (GARRETRA.EG.ProjectElements.ReportSnapshotElement)re);
                }
                else if (re is ReportBuilderElement)
                {
                    proxy = new Report(parentProxy, (GARRETRA.EG.ProjectElements.ReportBuilderElement)re);
                }
            }

            return proxy;
        }
        private static Element CreateSubmitableElementProxy(Element parentProxy, GARRETRA.EG.ProjectElements.SubmitableElement submitableElement, bool onlyTopLevel)
        {
            Element proxy = null;
            // Task types not listed in this switch produce no proxy.
            switch (submitableElement.TypeOfTask)
            {
                // These generic task kinds share the plain Task proxy and, like publish actions,
                // are filtered by ShouldCreateTask. Code and Query proxies are created even when
                // onlyTopLevel is true.
                case TaskType.Unknown:
                case TaskType.Task:
                case TaskType.FileReferenceDeassignment:
                case TaskType.Library:
                case TaskType.Macro:
                    if (ShouldCreateTask(onlyTopLevel, submitableElement))
                    {
                        proxy = new Task(parentProxy, submitableElement);
                    }
                    break;
                case TaskType.Code:
                    proxy = new Code(parentProxy, (GARRETRA.EG.ProjectElements.CodeTask)submitableElement);
                    break;
                case TaskType.Query:
                    proxy = new Query(parentProxy, (GARRETRA.EG.ProjectElements.Query)submitableElement);
                    break;
                case TaskType.PublishAction:
                    if (ShouldCreateTask(onlyTopLevel, submitableElement))
                    {
                        proxy = new PublishAction(parentProxy, (GARRETRA.EG.ProjectElements.PublishAction)submitableElement);
                    }
                    break;
            }
            return proxy;
        }
        /// <summary>
        /// With onlyTopLevel false every task is accepted. Otherwise a task is accepted when its
        /// only parent is a container, or when none of its parents lies in the task's own
        /// container; a task with no parents is accepted too. Example: a task with two parents, one
        /// of them in the same container, returns false. The same task whose parents all sit in
        /// other containers returns true.
        /// </summary>
        private static bool ShouldCreateTask(bool onlyTopLevel, GARRETRA.EG.ProjectElements.SubmitableElement submitableElement)
        {
            bool createTask = false;
            if (!onlyTopLevel)
            {
                createTask = true;
            }
            else
            {
                System.Collections.Generic.IList<GARRETRA.EG.ProjectElements.Element> parentElements = submitableElement.GetParents();
                if ((1 == parentElements.Count) && parentElements[0] is ContainerElement)
                {
                    createTask = true;
                }
                else
                {
                    bool topLevelContainerFound = false;
                    foreach (GARRETRA.EG.ProjectElements.Element parent in parentElements)
                    {
                        if (parent.Container == submitableElement.Container)
                        {
                            topLevelContainerFound = true;
                            break;
                        }
                    }
                    if (!topLevelContainerFound)
                    {
                        createTask = true;
                    }
                }
            }
            return createTask;
        }
    }
}
