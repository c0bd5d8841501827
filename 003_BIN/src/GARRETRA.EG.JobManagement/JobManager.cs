/*
 * Runs project elements on workspace servers and files what each run left as child elements of the
 * element that ran. Submitter.Submit takes either a list of process objects or a single element;
 * Run picks elements with a submit string or stored processes and reports Running, then Completed
 * or Failed, around RunJob. Compose wraps a submitable element's code with custom code from the
 * options, ODS destinations, a graph device, a footnote and the project's parameters. RunJob gets
 * a workspace from JobManager.GetWorkspace, which submits the initialisation handlers' code once
 * per workspace identifier through the static s_Initialized list. It then submits the job, stores
 * the log and code, swaps old results for the new files in WORK, and always hands the workspace
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Broker = GARRETRA.EC.Directory.Model.Broker;
using GARRETRAWorkspace = GARRETRA.EC.Directory.Model.GARRETRAWorkspace;
using Server = GARRETRA.EC.Directory.Model.Server;
using GARRETRA.EG.Options;
using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.JobManagement
{
    /// <summary>Code to run on a workspace server as a connection to it starts.</summary>
    public class WorkspaceServerInitializationEventArgs : EventArgs
    {
        /// <summary>
        /// Null or empty means nothing is submitted; all handlers share one args object, so the
        /// last one to set this decides the code.
        /// </summary>
        public string InitializationCode { get; set; }
    }

    /// <summary>Runs the jobs of a project on the workspace servers.</summary>
    public class JobManager
    {
        /// <summary>
        /// Identifiers of workspaces whose initialisation has been claimed; shared across threads,
        /// hence the lock, and never cleared, so each workspace is initialised at most once while
        /// the process runs.
        /// </summary>
        private static readonly List<string> s_Initialized = new List<string>();

        /// <summary>Raised as a workspace server connection starts, before the first job runs on it.</summary>
        public static event EventHandler<WorkspaceServerInitializationEventArgs> WorkspaceServerInitializing;

        /// <summary>
        /// A workspace of the server named serverName; on a connection no job has run on yet, the initialisation code the
        /// WorkspaceServerInitializing handlers give is submitted first, its log given in initLog.
        /// </summary>
        internal static GARRETRAWorkspace GetWorkspace(string serverName, out Server server, out string initLog)
        {
            // A lookup that yields nothing or an entry that is not a Server both end in the
            // InvalidServer exception.
            server = Broker.Instance.Root.Servers[serverName] as Server;
            if (server == null)
            {
                throw new ElementException(ElementExceptionType.InvalidServer, "The server \"" + serverName + "\" does not exist.");
            }
            GARRETRAWorkspace ws = server.GetWorkspace();
            initLog = string.Empty;
            bool first;
            // Check and add sit under one lock so two callers with the same workspace cannot both
            // see it as first; the identifier is recorded before the handlers run, so later calls
            // skip initialisation even if this one throws.
            lock (s_Initialized)
            {
                first = !s_Initialized.Contains(ws.Workspace.UniqueIdentifier);
                if (first)
                {
                    s_Initialized.Add(ws.Workspace.UniqueIdentifier);
                }
            }
            // Copying the event to a local keeps a handler removed on another thread from nulling
            // it between the check and the call.
            EventHandler<WorkspaceServerInitializationEventArgs> handler = WorkspaceServerInitializing;
            if (first && handler != null)
            {
                WorkspaceServerInitializationEventArgs e = new WorkspaceServerInitializationEventArgs();
                // The sender is null because the event is static.
                handler(null, e);
                if (!string.IsNullOrEmpty(e.InitializationCode))
                {
                    ws.Submit(e.InitializationCode);
                    // initLog holds only the initialisation code's log; RunJob puts it in front of
                    // the job's own log.
                    initLog = GetLog(ws);
                }
            }
            return ws;
        }

        /// <summary>The log of the code last submitted on ws: its lines without their line type and carriage control marks.</summary>
        internal static string GetLog(GARRETRAWorkspace ws)
        {
            StringBuilder log = new StringBuilder();
            // Splits on CRLF only; a log ending in CRLF gives a trailing empty entry, which the
            // count then drops, e.g. "A\r\nB\r\n" gives three entries but two lines.
            string[] lines = ws.GetLog().Split(new string[] { "\r\n" }, StringSplitOptions.None);
            int count = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
            for (int i = 0; i < count; i++)
            {
                // The first two characters of each line are cut off as the marks, so "xyNOTE:
                // done" becomes "NOTE: done"; a line of two characters or fewer becomes an empty
                // line, and each line ends with Environment.NewLine.
                log.Append(lines[i].Length > 2 ? lines[i].Substring(2) : string.Empty).Append(Environment.NewLine);
            }
            return log.ToString();
        }
    }

    /// <summary>Submits elements of a project (one, or a list of process objects) to run.</summary>
    public static class Submitter
    {
        /// <summary>Runs runnable (an element, or a list of process objects one after another) and waits for it.</summary>
        public static void Submit(object runnable, ProjectCollection pc, bool wait)
        {
            // Each Run returns only after its job, so a list runs in its own order and an
            // exception from one element leaves the rest unrun.
            IEnumerable<ProcessObject> list = runnable as IEnumerable<ProcessObject>;
            if (list != null)
            {
                foreach (ProcessObject pobj in list)
                {
                    Run(pobj.Runnable, pc);
                }
            }
            else
            {
                // Anything that is not an Element becomes null here, and Run then matches neither
                // branch and does nothing.
                Run(runnable as Element, pc);
            }
        }

        private static void Run(Element element, ProjectCollection pc)
        {
            SubmitableElement se = element as SubmitableElement;
            StoredProcess sp = element as StoredProcess;
            // An element that matches both checks takes this branch; one that matches neither is
            // skipped without any job state change.
            if (se != null && se.HasSubmitString)
            {
                string code = se.GetSubmitString();
                // A null submit string means nothing runs and no job state is reported.
                if (code == null)
                {
                    return;
                }
                se.OnJobStateChanged(SubmitJobState.Running);
                try
                {
                    RunJob(se.Server, Compose(se, code), pc, se, se.Label);
                }
                catch
                {
                    // Failed is reported and the exception rethrown, so Submit stops; Completed is
                    // reported only once RunJob has returned.
                    se.OnJobStateChanged(SubmitJobState.Failed);
                    throw;
                }
                se.OnJobStateChanged(SubmitJobState.Completed);
            }
            else if (sp != null)
            {
                sp.OnJobStateChanged(SubmitJobState.Running);
                try
                {
                    // A stored process's code goes to RunJob as it is, without Compose, so no ODS
                    // or option code is added.
                    RunJob(sp.Server, sp.GetSubmitString(), pc, sp, sp.Label);
                }
                catch
                {
                    sp.OnJobStateChanged(SubmitJobState.Failed);
                    throw;
                }
                sp.OnJobStateChanged(SubmitJobState.Completed);
            }
        }

        /// <summary>The element's code with the custom code the options ask for and the ODS destinations of its results.</summary>
        private static string Compose(SubmitableElement se, string code)
        {
            if (se is PublishAction)
            {
                return code; // it publishes results, it makes none
            }
            EGOptions options = EGOptions.Instance;
            // IsProgram picks the code options over the task options for both the before and the
            // after insertion.
            bool before = se.IsProgram ? options.InsertGARRETRACodeBeforeCode : options.InsertGARRETRACodeBeforeTask;
            bool after = se.IsProgram ? options.InsertGARRETRACodeAfterCode : options.InsertGARRETRACodeAfterTask;
            // With application options every destination, style and the graph device come from
            // EGOptions; otherwise they come from the element, and its empty style names fall back
            // to the option's style.
            bool app = se.UseApplicationOptions;
            StringBuilder text = new StringBuilder();
            if (before)
            {
                text.AppendLine(se.IsProgram ? options.CodeBeforeCodeGARRETRACode : options.CodeBeforeTaskGARRETRACode);
            }
            // Closing all destinations first means only those opened below receive this job's
            // output; their files go to WORK under names carrying the element ID, e.g. html_p1.htm
            // for ID p1.
            text.AppendLine("ODS _ALL_ CLOSE;");
            if (app ? options.HtmlGenerate : se.GenHTML)
            {
                text.AppendLine("ODS HTML(ID=EGHTML) PATH=WORK FILE=\"html_" + se.ID + ".htm\" STYLE=" + (app ? options.HtmlStyleName : Or(se.HTMLODSStyle, options.HtmlStyleName)) + ";");
            }
            if (app ? options.RtfGenerate : se.GenRTF)
            {
                text.AppendLine("ODS RTF(ID=EGRTF) PATH=WORK FILE=\"rtf_" + se.ID + ".rtf\" STYLE=" + (app ? options.RtfStyle : Or(se.RTFODSStyle, options.RtfStyle)) + ";");
            }
            if (app ? options.PdfGenerate : se.GenPDF)
            {
                text.AppendLine("ODS PDF(ID=EGPDF) PATH=WORK FILE=\"pdf_" + se.ID + ".pdf\" STYLE=" + (app ? options.PdfStyle : Or(se.PDFODSStyle, options.PdfStyle)) + ";");
            }
            if (app ? options.ShowOutput : se.GenListing)
            {
                text.AppendLine("ODS LISTING;");
            }
            if (app ? options.GarretraReportGenerate : se.GenGarretraReport)
            {
                text.AppendLine("ODS TAGSETS.SASREPORT12(ID=EGSR) PATH=WORK FILE=\"srx_" + se.ID + ".srx\" STYLE=" + (app ? options.GarretraReportStyleName : Or(se.GarretraReportStyle, options.GarretraReportStyleName)) + ";");
            }
            // GraphDevice's ToString() and the element's GraphImageFormat both go through Device
            // to become a device name.
            text.AppendLine("GOPTIONS DEVICE=" + Device(app ? options.GraphDevice.ToString() : se.GraphImageFormat) + ";");
            // The default footnote applies to tasks only, and the FOOTNOTE statement after the
            // code clears it again.
            bool footnote = !se.IsProgram && !string.IsNullOrEmpty(options.TaskDefaultFootnote);
            if (footnote)
            {
                // Doubling each quote keeps the footnote one quoted string: a"b is written as
                // "a""b".
                text.AppendLine("FOOTNOTE1 \"" + options.TaskDefaultFootnote.Replace("\"", "\"\"") + "\";");
            }
            foreach (GARRETRA.Shared.Parameters.ParameterWrapper p in se.Project.Parameters.ParametersCollection)
            {
                // Each project parameter becomes a macro variable set before the code; a parameter
                // with no value uses its default, cast directly to string.
                text.AppendLine("%LET " + p.Name + "=" + (p.Value == null ? (string)p.DefaultValue : p.GetValueAsString()) + ";");
            }
            // TrimEnd drops trailing whitespace, so the code's last line is followed by exactly
            // one line break.
            text.AppendLine(code.TrimEnd());
            if (footnote)
            {
                text.AppendLine("FOOTNOTE;");
            }
            // Closing the destinations again finishes their files before RunJob lists WORK.
            text.AppendLine("ODS _ALL_ CLOSE;");
            if (after)
            {
                text.AppendLine(se.IsProgram ? options.CodeAfterCodeGARRETRACode : options.CodeAfterTaskGARRETRACode);
            }
            return text.ToString();
        }

        private static string Or(string value, string otherwise)
        {
            // Empty counts as missing, the same as null.
            return string.IsNullOrEmpty(value) ? otherwise : value;
        }

        /// <summary>The SAS graph device of a graph image format (an option's or a task's name for it).</summary>
        private static string Device(string format)
        {
            // Underscores are removed before matching, so ACTIVEX_IMAGE and ACTIVEXIMAGE map
            // alike; matching is case-sensitive, and an unmatched name is returned as given,
            // underscores kept.
            switch (format.Replace("_", string.Empty))
            {
                case "ACTIVEXIMAGE": return "ACTXIMG";
                case "JAVAIMAGE": return "JAVAIMG";
                case "GARRETRAEMF": return "SASEMF";
                default: return format;
            }
        }

        /// <summary>
        /// Submits code on the server, then keeps the log (and, for a task, the code) under element and replaces the
        /// results and output data of its last run with what this run left: the files the job wrote to the session's WORK
        /// folder (brought to this machine) and the table a query makes.
        /// </summary>
        private static void RunJob(string serverName, string code, ProjectCollection pc, Element element, string label)
        {
            Server server;
            string initLog;
            // GetWorkspace runs before the try, so if it throws there is no workspace to return.
            GARRETRAWorkspace ws = JobManager.GetWorkspace(serverName, out server, out initLog);
            try
            {
                ws.Submit(code);
                // GetOrAddChild reuses an existing Log child, so this run's log replaces the last
                // one.
                GetOrAddChild<Log>(pc, element, "Log - " + label).Text = initLog + JobManager.GetLog(ws);
                if (element is SubmitableElement)
                {
                    // A task's OwnCode is passed as except so the task's own code element is not
                    // overwritten by the composed code; a separate Code child is found or made.
                    GetOrAddChild<Code>(pc, element, "Code - " + label, element is EGTask ? ((EGTask)element).OwnCode : null).Text = code;
                }
                // Old results and data shortcuts are removed before new ones are added, so the
                // element keeps only the children of its latest run.
                foreach (Element child in pc.GetChildren(element))
                {
                    if (child is ODSResult || child is ShortCutToData)
                    {
                        pc.Remove(child);
                    }
                }

                string work = WorkFolder(ws.Workspace);
                // Each run gets its own folder named by a fresh GUID, so earlier result files are
                // not overwritten; the folder is created only once a result file turns up.
                string local = Path.Combine(GARRETRA.Shared.SharedEnvironment.TempFolder ?? Path.GetTempPath(), "Results", Guid.NewGuid().ToString("N"));
                foreach (string name in ws.GetFileList(work))
                {
                    ODSResult.ODSResultTypes type;
                    // Only files with a known result extension are fetched; everything else in
                    // WORK stays on the server.
                    if (!ResultType(name, out type))
                    {
                        continue;
                    }
                    Directory.CreateDirectory(local);
                    string remote = work + server.PathDelimiter + name;
                    ws.FileService.GetFile(remote, Path.Combine(local, name), Server.eTransferMode.Binary);
                    // Deleting the remote copy keeps a later run on the same workspace from
                    // picking the file up again.
                    ws.FileService.Delete(remote);
                    // The label joins type and element label, e.g. "HTML - Summary".
                    ODSResult result = AddChild(pc, element, new ODSResult(), type + " - " + label);
                    result.SetProperty("ResultType", type.ToString());
                    result.SetProperty("FileName", Path.Combine(local, name));
                }

                Query query = element as Query;
                if (query != null && query.MakesTable)
                {
                    // The member is the part after the first dot, lowercased: WORK.Sales gives
                    // sales; with no dot IndexOf gives -1 and the whole string is used.
                    string member = query.LibrefString.Substring(query.LibrefString.IndexOf('.') + 1).ToLowerInvariant();
                    ShortCutToData data = AddChild(pc, element, new ShortCutToData(), query.LibrefString.ToUpperInvariant());
                    data.SetProperty("Libref", query.LibrefString.ToUpperInvariant());
                    data.SetProperty("Server", serverName);
                    // Only a WORK table gets a file path, built from the WORK folder, the server's
                    // delimiter and the member plus .sas7bdat.
                    if (query.LibrefString.StartsWith("WORK.", StringComparison.OrdinalIgnoreCase))
                    {
                        data.SetProperty("FileName", work + server.PathDelimiter + member + ".sas7bdat");
                    }
                }
            }
            finally
            {
                // The workspace goes back whether the job succeeded or threw.
                server.ReturnWorkspace(ws);
            }
        }

        private static bool ResultType(string name, out ODSResult.ODSResultTypes type)
        {
            // The extension is lowercased first, so a.HTM counts as HTML.
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".htm":
                case ".html":
                    type = ODSResult.ODSResultTypes.HTML;
                    return true;
                case ".rtf":
                    type = ODSResult.ODSResultTypes.RTF;
                    return true;
                case ".pdf":
                    type = ODSResult.ODSResultTypes.PDF;
                    return true;
                case ".lst":
                    type = ODSResult.ODSResultTypes.Listing;
                    return true;
                case ".srx":
                    type = ODSResult.ODSResultTypes.GARRETRAReport;
                    return true;
            }
            // On false the value only fills the out parameter.
            type = ODSResult.ODSResultTypes.HTML;
            return false;
        }

        /// <summary>The session's WORK folder: the folder of its temporary files.</summary>
        private static string WorkFolder(GARRETRA.IWorkspace ws)
        {
            string name, path;
            // Assigns a temporary fileref, asks where it points and frees it again in finally; the
            // folder holding that temporary file is taken as WORK.
            ws.FileService.AssignFileref("", "TEMP", null, "", out name);
            try
            {
                ws.FileService.FindFileref(name, out path);
            }
            finally
            {
                ws.FileService.DeassignFileref(name);
            }
            // Cuts at the last slash or backslash, so both path styles work: /x/work/f.dat gives
            // /x/work.
            return path.Substring(0, path.LastIndexOfAny(new[] { '/', '\\' }));
        }

        /// <summary>The child of kind T linked from parent (other than except), made (in parent's container) when there is none.</summary>
        internal static T GetOrAddChild<T>(ProjectCollection pc, Element parent, string label, Element except = null) where T : Element, new()
        {
            // The first match in GetChildren's order is returned; with none, a new child labelled
            // label is added.
            foreach (Element child in pc.GetChildren(parent))
            {
                if (child is T && child != except)
                {
                    return (T)child;
                }
            }
            return AddChild(pc, parent, new T(), label);
        }

        private static T AddChild<T>(ProjectCollection pc, Element parent, T child, string label) where T : Element
        {
            // The child is added before the link so the link can name its ID; child and link both
            // get the parent's Container, so all three share one container.
            pc.Add(child, NewId(pc));
            child.Label = label;
            string container = parent.GetProperty("Container", null);
            if (container != null)
            {
                child.SetProperty("Container", container);
            }
            Link link = new Link();
            pc.Add(link, NewId(pc));
            link.SetProperty("From", parent.ID);
            link.SetProperty("To", child.ID);
            if (container != null)
            {
                link.SetProperty("Container", container);
            }
            return child;
        }

        private static string NewId(ProjectCollection pc)
        {
            string id;
            do
            {
                // An ID is j followed by 8 hex digits of a GUID; a clash with an existing ID is
                // retried until none is found.
                id = "j" + Guid.NewGuid().ToString("N").Substring(0, 8);
            }
            while (pc.GetElement(id) != null);
            return id;
        }
    }
}
