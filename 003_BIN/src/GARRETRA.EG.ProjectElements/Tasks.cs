using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GARRETRA.EG.ProjectElements
{
    /// <summary>An element that is submitted to a server: code, queries, tasks, publish actions.</summary>
    public abstract class SubmitableElement : Element
    {
        private bool _taskRunning;

        public override ElementType Type { get { return ElementType.Task; } }

        public abstract TaskType TypeOfTask { get; }

        /// <summary>The name of the server the element runs on.</summary>
        public string Server
        {
            get { return GetProperty("Server", string.Empty); }
            set { SetProperty("Server", value); }
        }

        /// <summary>Whether the element has code to submit.</summary>
        public virtual bool HasSubmitString
        {
            get { return true; }
        }

        /// <summary>Marks the start of a run (its log and results are shown together when it ends).</summary>
        public void BeginTask()
        {
            _taskRunning = true;
        }

        public void EndTask()
        {
            _taskRunning = false;
        }

        /// <summary>Whether a run left a log or results under the element.</summary>
        public bool HasResults()
        {
            // Reads Project, so the element must be attached.
            foreach (Element child in Project.GetChildren(this))
            {
                if (child is Log || child is ODSResult)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Raised as a run of the element goes on (the job submission raises it).</summary>
        internal event SubmitJobEventHandler JobStateChanged;

        internal void OnJobStateChanged(SubmitJobState state)
        {
            // The delegate is copied first, so a handler removed between the check and the call
            // cannot leave it null.
            SubmitJobEventHandler handler = JobStateChanged;
            if (handler != null)
            {
                handler(this, new SubmitJobEventArgs(state));
            }
        }

        /// <summary>The code the element submits; null when it has none.</summary>
        internal virtual string GetSubmitString()
        {
            return null;
        }

        /// <summary>Whether the custom code options of programs (true) or of tasks (false) apply to the element.</summary>
        internal virtual bool IsProgram
        {
            get { return false; }
        }

        /// <summary>Makes the log and the code of a first run, linked from the element, for the job to fill.</summary>
        public void SetupJobRecipe(ProjectCollection pc)
        {
            // One Log and one Code child are prepared, each named after the current label.
            GARRETRA.EG.JobManagement.Submitter.GetOrAddChild<Log>(pc, this, "Log - " + Label);
            GARRETRA.EG.JobManagement.Submitter.GetOrAddChild<Code>(pc, this, "Code - " + Label);
        }

        #region task options
        public bool UseApplicationOptions
        {
            // A value missing from the project file reads as its default here. Application options
            // and HTML default on, the other outputs off, and graphs default to ACTIVEX.
            get { return GetBool("UseApplicationOptions", true); }
            set { SetBool("UseApplicationOptions", value); }
        }

        public bool GenHTML
        {
            get { return GetBool("GenHTML", true); }
            set { SetBool("GenHTML", value); }
        }

        public bool GenRTF
        {
            get { return GetBool("GenRTF", false); }
            set { SetBool("GenRTF", value); }
        }

        public bool GenPDF
        {
            get { return GetBool("GenPDF", false); }
            set { SetBool("GenPDF", value); }
        }

        public bool GenListing
        {
            get { return GetBool("GenListing", false); }
            set { SetBool("GenListing", value); }
        }

        public bool GenGarretraReport
        {
            get { return GetBool("GenGarretraReport", false); }
            set { SetBool("GenGarretraReport", value); }
        }

        public string GraphImageFormat
        {
            get { return GetProperty("GraphImageFormat", "ACTIVEX"); }
            set { SetProperty("GraphImageFormat", value); }
        }

        public string PDFODSStyle
        {
            get { return GetProperty("PDFODSStyle", string.Empty); }
            set { SetProperty("PDFODSStyle", value); }
        }

        public string RTFODSStyle
        {
            get { return GetProperty("RTFODSStyle", string.Empty); }
            set { SetProperty("RTFODSStyle", value); }
        }

        public string HTMLODSStyle
        {
            get { return GetProperty("HTMLODSStyle", string.Empty); }
            set { SetProperty("HTMLODSStyle", value); }
        }

        public string GarretraReportStyle
        {
            get { return GetProperty("GarretraReportStyle", string.Empty); }
            set { SetProperty("GarretraReportStyle", value); }
        }
        #endregion
    }

    /// <summary>A program: code the user wrote, run as it is.</summary>
    public class CodeTask : SubmitableElement, IExportable
    {
        internal override string Kind { get { return "CodeTask"; } }
        public override TaskType TypeOfTask { get { return TaskType.Code; } }

        public string Text
        {
            get { return GetProperty("Text", string.Empty); }
            set { SetProperty("Text", value); }
        }

        public override bool HasSubmitString
        {
            // Whitespace-only text counts as nothing to submit.
            get { return Text.Trim().Length > 0; }
        }

        internal override string GetSubmitString()
        {
            return Text;
        }

        internal override bool IsProgram
        {
            get { return true; }
        }

        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            WriteText(path.fileInfo.FullName, Text);
        }
    }

    /// <summary>A task added by a task add-in; TaskKind names its kind in the project file.</summary>
    public class EGTask : SubmitableElement
    {
        internal override string Kind { get { return "Task"; } }

        public override TaskType TypeOfTask
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a TaskKind that is not
            // a TaskType name. The default "Task" must itself be a TaskType name.
            get { return (TaskType)Enum.Parse(typeof(TaskType), GetProperty("TaskKind", "Task")); }
        }

        /// <summary>The add-in class that makes the task's code.</summary>
        public string TaskClass
        {
            get { return GetProperty("TaskClass", string.Empty); }
        }

        /// <summary>The code the task's add-in made, kept with the project as the task's first code child (a run keeps the code it submitted in another).</summary>
        internal Code OwnCode
        {
            get { return Project.GetChildren(this).OfType<Code>().FirstOrDefault(); }
        }

        internal override string GetSubmitString()
        {
            return OwnCode == null ? null : OwnCode.Text;
        }

        public override bool HasSubmitString
        {
            // Both null code and whitespace-only code count as nothing to submit.
            get { string code = GetSubmitString(); return code != null && code.Trim().Length > 0; }
        }

        /// <summary>Checks that the task names the add-in that makes it.</summary>
        public void ValidateTaskRegistration()
        {
            if (TaskClass.Length == 0)
            {
                throw new ElementException(ElementExceptionType.General, "The task \"" + Label + "\" names no task add-in.");
            }
        }
    }

    /// <summary>A query: reads tables and writes its result to a table, view or report.</summary>
    public class Query : SubmitableElement
    {
        internal override string Kind { get { return "Query"; } }
        public override TaskType TypeOfTask { get { return TaskType.Query; } }

        public bool InObsEnabled
        {
            get { return GetBool("InObsEnabled", false); }
            set { SetBool("InObsEnabled", value); }
        }

        public int InObs
        {
            get { return GetInt("InObs", 0); }
            set { SetInt("InObs", value); }
        }

        public bool OutObsEnabled
        {
            get { return GetBool("OutObsEnabled", false); }
            set { SetBool("OutObsEnabled", value); }
        }

        public int OutObs
        {
            get { return GetInt("OutObs", 0); }
            set { SetInt("OutObs", value); }
        }

        public GARRETRA.EG.QueryModel.QUERY_OP_TYPE QueryType
        {
            // Same rule as TaskKind: the stored text must be a QUERY_OP_TYPE name, or Enum.Parse
            // throws.
            get { return (GARRETRA.EG.QueryModel.QUERY_OP_TYPE)Enum.Parse(typeof(GARRETRA.EG.QueryModel.QUERY_OP_TYPE), GetProperty("QueryType", "QUERY_OP_TYPE_USEAPPOPTION")); }
            set { SetProperty("QueryType", value.ToString()); }
        }

        /// <summary>The output as LIBREF.MEMBER.</summary>
        public string LibrefString
        {
            get { return GetProperty("Output", string.Empty); }
        }

        public void SetLibRefString(string libref, string member)
        {
            // Stored as LIBREF.MEMBER; Validate needs at least one character before the dot.
            SetProperty("Output", libref + "." + member);
        }

        /// <summary>The SELECT statement of the query.</summary>
        public string Text
        {
            get { return GetProperty("Text", string.Empty); }
        }

        public override bool HasSubmitString
        {
            get { return Text.Trim().Length > 0; }
        }

        /// <summary>PROC SQL with the row limits, creating the output table or view (or only selecting, for a report).</summary>
        internal override string GetSubmitString()
        {
            string log;
            // An invalid query throws, with the validation log as the message, so no incomplete
            // PROC SQL is ever returned.
            if (!Validate(out log))
            {
                throw new ElementException(ElementExceptionType.General, log);
            }
            GARRETRA.EG.QueryModel.QUERY_OP_TYPE type = QueryType;
            // USEAPPOPTION is resolved from the application options at submit time. VIEW and
            // REPORT map across; any other setting gives a table.
            if (type == GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_USEAPPOPTION)
            {
                switch (GARRETRA.EG.Options.EGOptions.Instance.QueryOutputType)
                {
                    case GARRETRA.EG.Options.QueryOutputResultSet.VIEW: type = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_VIEW; break;
                    case GARRETRA.EG.Options.QueryOutputResultSet.REPORT: type = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_REPORT; break;
                    default: type = GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_TABLE; break;
                }
            }
            // Example: InObs 100 enabled, table output "work.out", Text "select * from a;" gives
            // "PROC SQL INOBS=100;", "   CREATE TABLE WORK.OUT AS", "   select * from a;",
            // "QUIT;".
            System.Text.StringBuilder code = new System.Text.StringBuilder("PROC SQL");
            if (InObsEnabled)
            {
                code.Append(" INOBS=").Append(InObs.ToString(CultureInfo.InvariantCulture));
            }
            if (OutObsEnabled)
            {
                code.Append(" OUTOBS=").Append(OutObs.ToString(CultureInfo.InvariantCulture));
            }
            code.AppendLine(";");
            // A report gets no CREATE line and only runs the SELECT. The output name is
            // upper-cased.
            if (type == GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_TABLE)
            {
                code.AppendLine("   CREATE TABLE " + LibrefString.ToUpperInvariant() + " AS");
            }
            else if (type == GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_VIEW)
            {
                code.AppendLine("   CREATE VIEW " + LibrefString.ToUpperInvariant() + " AS");
            }
            // Whitespace and trailing semicolons are stripped and one semicolon is added, so
            // "select x;;" still ends with exactly one.
            code.AppendLine("   " + Text.Trim().TrimEnd(';') + ";");
            code.Append("QUIT;");
            return code.ToString();
        }

        /// <summary>The table or view the query makes; none for a report.</summary>
        internal bool MakesTable
        {
            get
            {
                GARRETRA.EG.QueryModel.QUERY_OP_TYPE type = QueryType;
                // Must resolve USEAPPOPTION the same way GetSubmitString does, so Validate checks
                // the output name exactly when a table or view will be made.
                return type == GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_USEAPPOPTION
                    ? GARRETRA.EG.Options.EGOptions.Instance.QueryOutputType != GARRETRA.EG.Options.QueryOutputResultSet.REPORT
                    : type != GARRETRA.EG.QueryModel.QUERY_OP_TYPE.QUERY_OP_TYPE_REPORT;
            }
        }

        /// <summary>Checks that the query has a statement and an output; log lists what is missing.</summary>
        public bool Validate(out string log)
        {
            List<string> problems = new List<string>();
            if (Text.Trim().Length == 0)
            {
                problems.Add("ERROR: The query \"" + Label + "\" has no SELECT statement.");
            }
            // IndexOf('.') <= 0 rejects a missing dot and a leading dot: "WORK" and ".OUT" fail,
            // "WORK.OUT" passes.
            if (MakesTable && LibrefString.IndexOf('.') <= 0)
            {
                problems.Add("ERROR: The query \"" + Label + "\" names no output table.");
            }
            if (InObsEnabled && InObs <= 0)
            {
                problems.Add("ERROR: The input row limit must be positive.");
            }
            if (OutObsEnabled && OutObs <= 0)
            {
                problems.Add("ERROR: The output row limit must be positive.");
            }
            // One ERROR line per problem, joined by newlines, or a single NOTE line when there are
            // none.
            log = problems.Count == 0 ? "NOTE: The query \"" + Label + "\" is valid." : string.Join(Environment.NewLine, problems.ToArray());
            return problems.Count == 0;
        }
    }

    /// <summary>Publishes the results of its parent to a channel on a server.</summary>
    public class PublishAction : SubmitableElement
    {
        internal override string Kind { get { return "PublishAction"; } }
        public override TaskType TypeOfTask { get { return TaskType.PublishAction; } }

        public string GARRETRAServer
        {
            get { return Server; }
            set
            {
                // Null, empty and whitespace-only names are refused before Server is changed.
                if (value == null || value.Trim().Length == 0)
                {
                    throw new ElementException(ElementExceptionType.InvalidServer, "A server name is required.");
                }
                Server = value;
            }
        }

        public string Title
        {
            get { return GetProperty("Title", string.Empty); }
            set { SetProperty("Title", value); }
        }

        public string Abstract
        {
            get { return GetProperty("Abstract", string.Empty); }
            set { SetProperty("Abstract", value); }
        }

        /// <summary>
        /// Publishing framework code: a package with the title, abstract and expiry, holding the result files of the
        /// elements the action is linked from, published to the channel named by the action (its Channel value).
        /// </summary>
        internal override string GetSubmitString()
        {
            System.Text.StringBuilder code = new System.Text.StringBuilder();
            code.AppendLine("DATA _NULL_;");
            code.AppendLine("   LENGTH pid rc 8;");
            code.AppendLine("   pid = 0; rc = 0;");
            // DateTime.MaxValue means no expiry, so the properties argument is an empty string.
            // Otherwise invariant month names are used and upper-cased.
            string properties = ExpirationDate == DateTime.MaxValue ? string.Empty
                : "EXPIRATION_DATETIME=" + ExpirationDate.ToString("ddMMMyyyy:HH:mm:ss", CultureInfo.InvariantCulture).ToUpperInvariant();
            code.AppendLine("   CALL PACKAGE_BEGIN(pid, " + Quote(Title) + ", " + Quote(Abstract) + ", " + Quote(properties) + ", rc);");
            foreach (Element parent in GetParents())
            {
                // Container parents (the flow itself, when nothing links to the action) and
                // unattached elements add no files.
                if (parent.Project == null || parent is ContainerElement)
                {
                    continue;
                }
                foreach (Element child in parent.Project.GetChildren(parent))
                {
                    ODSResult result = child as ODSResult;
                    if (result != null)
                    {
                        // File name, result type and label each go through Quote, so embedded
                        // double quotes cannot end the literal.
                        code.AppendLine("   CALL INSERT_FILE(pid, " + Quote("FILENAME:" + result.FileName) + ", " + Quote(result.ResultType.ToString()) + ", " + Quote(result.Label) + ", '', rc);");
                    }
                }
            }
            // Channel is read straight from the stored property; it is an empty literal when
            // unset.
            code.AppendLine("   CALL PACKAGE_PUBLISH(pid, 'TO_CHANNEL', rc, '', " + Quote(GetProperty("Channel", string.Empty)) + ");");
            code.AppendLine("   CALL PACKAGE_END(pid, rc);");
            code.Append("RUN;");
            return code.ToString();
        }

        private static string Quote(string value)
        {
            // Double quotes are doubled inside the literal: He said "hi" becomes "He said ""hi""".
            // Null gives "".
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        public DateTime ExpirationDate
        {
            get
            {
                string value = GetProperty("ExpirationDate", null);
                // A missing value means no expiry. RoundtripKind reads back the "s" form written
                // by the setter.
                return value == null ? DateTime.MaxValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            // The "s" form keeps whole seconds only and no time-zone offset.
            set { SetProperty("ExpirationDate", value.ToString("s", CultureInfo.InvariantCulture)); }
        }
    }
}
