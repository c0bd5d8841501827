/*
 * Turns an XML request carrying inline code into one queued job description, and supplies the
 * hooks that run after that job. Execute parses the request and hands the root element to
 * PrepareJob, which reads the Id, Server, Library and Name values and calls GenerateCode to wrap
 * the code from the Garretra element between prologue, report ODS and epilogue code. The job's
 * "PostMethod" and "PostExecGARRETRA" entries name PostExecute and PostSubmit as strings, so
 * renaming those methods or this class changes what the entries point at.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Xml.Linq;
using log4net;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Task.Producers
{
    internal static class GARRETRAProcess
    {
        private static readonly ILog s_Logger;

        static GARRETRAProcess()
        {
            s_Logger = LogManager.GetLogger("GARRETRA.EC.Task.Producers.SQLProcess");
            // A static constructor runs once, before the first use of any member, so the logger
            // exists before any method here logs.
            CompassFileAppender.InitLog4Net();
        }

        #region Execute

        /// <summary>
        /// Creates task description for queuing
        /// </summary>
        /// <param name="request">
        /// Request xml will be in the following form:
        /// <Request Id="1">
        /// <Garretra Server="server">
        /// <![CDATA[ Inline GARRETRA Code ]]>
        /// </Garretra>
        /// </Request>
        /// </param>
        /// <returns>The job description</returns>
        private static Collection<NameValueCollection> Execute(string request)
        {
            s_Logger.Debug("Execute Entered");

            var tasks = new Collection<NameValueCollection>();
            try
            {
                // Malformed XML throws here; the catch below logs it and rethrows it to the
                // caller.
                var xstate = XElement.Load(new StringReader(request));

                // Each request yields exactly one job, so a successful call returns a collection
                // with a single entry.
                tasks.Add(PrepareJob(xstate));
            }
            catch (Exception ex)
            {
                s_Logger.Error("Execute", ex);
                // A bare throw keeps the original stack trace, so the caller still sees the
                // failure after it is logged.
                throw;
            }
            finally
            {
                s_Logger.Debug("Execute Exited");
            }

            return tasks;
        }
        #endregion

        #region PostExecute

        private static void PostExecute(NameValueCollection jobOutput)
        {
            s_Logger.Debug("PostExecute Entered");

            // The job log is logged only when it contains "ERROR" (case-sensitive); a missing
            // "log" entry gives null and nothing is logged.
            var jobLog = jobOutput["log"];
            if (jobLog != null && jobLog.Contains("ERROR"))
                s_Logger.Info(jobLog);

            s_Logger.Debug("PostExecute Exited");
        }
        #endregion

        #region PostSubmit

        private static void PostSubmit(Manifest manifest)
        {
            s_Logger.Debug("PostSubmit Entered");
            // With no data this returns before the try block, so the exit message in the finally
            // block is not logged on this path.
            if (string.IsNullOrEmpty(manifest.Input["data"]))
                return;

            try
            {
                var data = XElement.Load(new StringReader(manifest.Input["data"]));

                foreach (var ds in data.Elements("Source"))
                {
                    if (s_Logger.IsDebugEnabled)
                    {
                        var temp = ds.ToString();
                        // Drops the first character and the last two, e.g. <Source Type="table" />
                        // is logged as Source Type="table" followed by a space.
                        temp = temp.Substring(1, temp.Length - 3);
                        s_Logger.DebugFormat("PostSubmit Data {0}", temp);
                    }

                    // A Source element without a Type attribute throws NullReferenceException,
                    // which the catch below logs.
                    var type = ds.Attribute("Type").Value;
                    switch (type)
                    {
                    case "table":
                    case "view":
                    case "select":
                    case "index":
                        break;
                    default :
                        // Throwing ends the loop, so Source elements after the first unexpected
                        // type are not checked.
                        throw new InvalidOperationException("Unexpected query type in PostSubmit");
                    } 
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("PostSubmit", ex);
                // The error is only logged, so whatever calls PostSubmit does not see the failure.
                return;
            }
            finally
            {
                s_Logger.Debug("PostSubmit Exited");
            }
        }
        #endregion

        #region PrepareJob

        private static NameValueCollection PrepareJob(XElement xstate)
        {
            s_Logger.Debug("PrepareJob Entered");
            // -1 means no Id was given; it still reaches the job as the ReturnData value "-1".
            int id = -1;
            var idAttribute = xstate.Attribute("Id");
            if (idAttribute != null && idAttribute.Value.Length > 0)
            {
                // Non-numeric text throws FormatException and values outside the int range throw
                // OverflowException; Execute logs and rethrows them. An explicit Id of "-1" also
                // triggers the warning below.
                id = Convert.ToInt32(idAttribute.Value);
            }

            if( id == -1 ) 
                s_Logger.Warn("A valid Id was not specified"); 

            string name = string.Empty;
            string server = string.Empty;
            string library = string.Empty;

            // Without a Garretra element, server, library and name stay empty and the job name
            // becomes "GARRETRA Processing ()".
            var garretraElement = xstate.Element("Garretra");
            if (garretraElement != null)
            {
                var serverAttr = garretraElement.Attribute("Server");
                if (serverAttr != null)
                    server = serverAttr.Value;

                var libraryAttr = garretraElement.Attribute("Library");
                if (libraryAttr != null)
                    library = libraryAttr.Value;

                var nameAttr = garretraElement.Attribute("Name");
                if (nameAttr != null)
                    name = nameAttr.Value;
            }

            string code = GenerateCode(xstate);

            // Supply task inputs
            NameValueCollection defaults = new NameValueCollection()
            {
                {"Jobname",  string.Format("GARRETRA Processing ({0})", name)},
                {"Server", server},
                {"Code", code },
                {"ReturnData", id.ToString()},
                {"KeepCodeLog", bool.TrueString },
                {"PostMethod", "PostExecute" },
                {"PostExecGARRETRA", "Task,GARRETRA.EC.Task.Producers.GARRETRAProcess,PostSubmit" },                
            };

            // The Libraries key is added only when a library was given, so it is absent rather
            // than empty otherwise.
            if (!string.IsNullOrEmpty(library))
                defaults["Libraries"] = library;
            s_Logger.DebugFormat("Creating Job {0} on Server {1}", defaults["Jobname"], defaults["Server"]);
            s_Logger.Debug("PrepareJob Exited");

            return defaults;
        }
        #endregion

        #region GenerateCode

        private static string GenerateCode(XElement xstate)
        {
            s_Logger.Debug("GenerateCode Entered");
            var code = new StringBuilder();

            // The order is prologue, report ODS setup, the request's code, a blank line, then the
            // epilogue.
            code.AppendLine(TaskUtilities.GetPrologueCode());
            code.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.Report, eODSOptions.None));
                        
            var aCode = string.Empty;
            var garretraElement = xstate.Element("Garretra");
            // Value joins all text inside the element, including CDATA content, so the CDATA
            // markers themselves are not part of the code.
            if( garretraElement != null )
                aCode = garretraElement.Value;

            // Only proceed if we have code - otherwise messy
            if (!string.IsNullOrEmpty(aCode))
            {
                code.Append(aCode);
                // Ends the request's code on its own line so the epilogue does not run on into its
                // last statement.
                code.AppendLine();
            }            

            code.AppendLine();

            code.AppendLine(TaskUtilities.GetEpilogCode());

            s_Logger.Debug("GenerateCode Exited");
            return code.ToString();
        }
        #endregion
    }
}
