/*
 * Turns an XML request into job descriptions: a NameValueCollection of job name, server,
 * libraries, generated code and return-data id, each wrapped in a one-element collection. Execute
 * parses the request and hands the root element to PrepareJob, which builds the code from a
 * Data.Sql.Query. Code builds a similar job from a Data.Sql.DataItem and the request's Garretra
 * text. Jobs from PrepareJob name PostExecute in their "PostMethod" entry, so the finished job's
 * log comes back to this class.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using log4net;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Task.Producers
{
    /// <summary>
    /// SQLProcess has all the functionality needed to support SQL Processing.
    /// </summary>
    internal static class SQLProcess
    {
        private static readonly log4net.ILog s_Logger = null;

        /// <summary>
        /// Gets the class logger and initializes log4net once per type, before any method below can
        /// log.
        /// </summary>
        static SQLProcess()
        {
            s_Logger = LogManager.GetLogger("GARRETRA.EC.Task.Producers.SQLProcess");
            CompassFileAppender.InitLog4Net();
        }

        /// <summary>
        /// Returns exactly one job, the one from PrepareJob. If the request fails to parse or the
        /// job fails to build, the exception is logged and rethrown unchanged, so callers never get
        /// an empty collection.
        /// </summary>
        private static Collection<NameValueCollection> Execute(string request)
        {
            s_Logger.Debug("Execute Entered");

            Collection<NameValueCollection> job = new Collection<NameValueCollection>();
            try
            {
                XElement xstate = XElement.Load(new StringReader(request));
                job.Add(PrepareJob(xstate));
            }
            catch (Exception ex)
            {
                s_Logger.Error("Execute", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Execute Exited");
            }
            return job;
        }

        /// <summary>
        /// Writes the job's "log" entry at Info level only when it contains the upper-case text
        /// "ERROR", since Contains is case-sensitive. A missing log is ignored.
        /// </summary>
        private static void PostExecute(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostExecute Entered");

            string log = jobOutput["log"];
            if ((log != null) && (log.Contains("ERROR")))
            {
                s_Logger.Info(log);
            }

            s_Logger.Debug("PostExecute Exited");
        }

        /// <summary>
        /// Builds code in this order: user libname, prologue, XML ODS setup, three %let macro
        /// lines, the Garretra element text, then the epilogue. The job's "Code" entry carries all
        /// of it.
        /// </summary>
        private static Collection<NameValueCollection> Code(string request)
        {
            Collection<NameValueCollection> result = new Collection<NameValueCollection>();
            try
            {
                XElement xstate = XElement.Load(new StringReader(request));
                int returnDataId = -1;
                XAttribute idAtt = xstate.Attribute("Id");
                // An Id of "12" gives returnDataId 12. A missing or empty Id leaves it at -1. Text
                // that is not an integer makes Convert.ToInt32 throw FormatException, which the
                // catch below logs and rethrows.
                if ((idAtt != null) && (idAtt.Value.Length > 0))
                {
                    returnDataId = Convert.ToInt32(idAtt.Value);
                }

                StringBuilder code = new StringBuilder();
                // Requires a Data element with a Source child. If Data is absent, the chained
                // Element call throws NullReferenceException.
                Data.Sql.DataItem dataItem = new Data.Sql.DataItem(xstate.Element("Data").Element("Source"));

                bool generateUserLibnameCode = true;

                string userLibName = string.Format("%let userlibref={0};", dataItem.UserLibref);
                // The member name is "M" followed by the upper-cased result of
                // Util.GetUniqueKey(7, true). This gives a generated member name for the user
                // table.
                string userTableName = string.Format("%let usermember=M{0};", Util.GetUniqueKey(7, true).ToUpper());
                string systemLibName = string.Format("%let syslast={0}.{1};", dataItem.Libref, dataItem.Member);

                // User Libname Statement
                if (generateUserLibnameCode)
                {
                    code.AppendLine(dataItem.GetUserLibnameCode());
                }

                string viewSecOption = "Code";
                string strServer = dataItem.Server;
                string lstLibraries = dataItem.Library;
                string tstData = string.Empty;
                string cGARRETRAFile = string.Empty;

                // An absent Garretra element leaves cGARRETRAFile empty, so only a blank line is
                // appended in its place.
                XElement xmlCode = xstate.Element("Garretra");
                if (xmlCode != null)
                {
                    cGARRETRAFile = xmlCode.Value;
                }

                code.AppendLine(TaskUtilities.GetPrologueCode());
                code.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None));
                code.AppendLine();
                code.AppendLine(userLibName);
                code.AppendLine();
                code.AppendLine(userTableName);
                code.AppendLine();
                code.AppendLine(systemLibName);
                code.AppendLine();
                code.AppendLine(cGARRETRAFile);
                code.AppendLine(TaskUtilities.GetEpilogCode());

                // Submit the code
                var job = new NameValueCollection
                {
                    {"Jobname", string.Format("SQL Process ({0})", viewSecOption)},
                    {"Server", strServer},
                    {"Libraries", lstLibraries},
                    {"Code", code.ToString()},
                    {"ReturnData", returnDataId.ToString()},
                    {"KeepCodeLog", bool.TrueString}
                };

                s_Logger.DebugFormat("Creating Job {0} on Server {1}", job["Jobname"], job["Server"]);

                if (!string.IsNullOrEmpty(tstData))
                {
                    job.Add("data", tstData);
                    job.Add("AddToInvoice", "data");
                }

                result.Add(job);


            }
            catch (Exception ex)
            {
                s_Logger.Error("Test", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("Test Exited");
            }
            return result;
        }

        /// <summary>
        /// Unlike Code, returnDataId stays a string here and defaults to empty rather than -1. The
        /// query object supplies the libname, drop and main code, plus the server, libraries,
        /// result file path and query type.
        /// </summary>
        private static NameValueCollection PrepareJob(XElement xstate)
        {
            s_Logger.Debug("PrepareJob Entered");

            StringBuilder code = new StringBuilder();
            string queryType;
            string filePath = null;
            string returnDataId = string.Empty;
            XAttribute idAtt = xstate.Attribute("Id");
            if ((idAtt != null) && (idAtt.Value.Length > 0))
            {
                returnDataId = idAtt.Value;
            }

            GARRETRA.EC.Data.Sql.Query query = new Data.Sql.Query(xstate);

            code.AppendLine(TaskUtilities.GetPrologueCode());
            code.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None));

            string libnameState = query.GetLibnameStatement();
            if (!string.IsNullOrEmpty(libnameState))
            {
                code.AppendLine(libnameState);
            }

            // A drop statement is emitted only after the shared conditional-drop helper code, with
            // blank lines around it. The helper presumably must be defined before the drop
            // statement can use it.
            string dropState = query.GetDropStatement();
            if (!string.IsNullOrEmpty(dropState))
            {
                string conditionalDropCode = TaskUtilities.GetGARRETRACode(eGARRETRATaskCodeTypes.ConditionalDropDataset);
                code.AppendLine(conditionalDropCode);
                code.AppendLine();
                code.AppendLine(dropState);
                code.AppendLine();
            }

            code.AppendLine(query.GetCode());
            code.AppendLine(TaskUtilities.GetEpilogCode());

            // The results path and query type are read after GetCode has been called. Both are
            // used below to choose the job name and to attach result data.
            filePath = query.GetResults();
            queryType = query.GetQueryType();

            // A non-empty error log from the query is only logged. The job is still built and
            // returned.
            string errorLog = query.GetErrorLog();
            if (!string.IsNullOrEmpty(errorLog))
            {
                s_Logger.Error("GenerateCode : " + errorLog);
            }

            // Submit the code
            string jobname = Translate.Query_Table;
            // Matching ignores case, so "view" selects Translate.Query_View. An unrecognized type
            // such as "INSERT" is used verbatim as the name inserted into
            // Translate.Query_Processing.
            switch (queryType.ToUpper())
            {
                case "SELECT":
                    jobname = Translate.Query_Select;
                    break;
                case "VIEW":
                    jobname = Translate.Query_View;
                    break;
                case "TABLE":
                    jobname = Translate.Query_Table;
                    break;
                default:
                    jobname = queryType;
                    break;
            }

            var job = new NameValueCollection
            {
                {"Jobname", string.Format(Translate.Query_Processing, jobname)},
                {"Server", query.Server},
                {"Libraries", query.Libraries},
                {"Code", code.ToString()},
                {"ReturnData", returnDataId},
                {"KeepCodeLog", bool.TrueString},
                {"PostMethod", "PostExecute"}
            };

            s_Logger.DebugFormat("Creating Job {0} on Server {1}", job["Jobname"], job["Server"]);

            // Result data is attached only when the query reported a file path. "AddToInvoice"
            // names the "data" key as the entry to include.
            if (!string.IsNullOrEmpty(filePath))
            {
                job.Add("data", filePath);
                job.Add("AddToInvoice", "data");
            }

            s_Logger.Debug("PrepareJob Exited");
            return job;
        }
    }
}
