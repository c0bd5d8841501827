/*
 * Turns an XML chart request into job-request records that carry generated statistical program
 * code. SGPlot, V92M3 and SGRender each parse the request and walk every Source element under
 * Data. Each source's dataset comes either from a server binding (user libraries) or from
 * DataUtilities, and is handed to BuildJobRequest as a DataInfo together with the shared Params
 * element. BuildJobRequest picks a code generator by JobRequestType and packs the code, server,
 * library, chart type and chosen variable names into one NameValueCollection. Each generator
 * emits, in order: prologue, output and library setup, optional prepare code, an optional PROC
 * SORT into WORK.tempSorted, the chart procedure, cleanup and epilogue. The generators rewrite
 * column-name attributes in Params and the password in DataInfo as they run, so both objects
 * change between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using GARRETRA.EC.Utilities;
using System.Collections;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Data;
using System.Collections.ObjectModel;
using log4net;
using System.Diagnostics.Contracts;
using System.Collections.Specialized;
using GARRETRA.EC.Workspace;
using GARRETRA.EC.Session;
namespace GARRETRA.EC.Task.Producers
{
    /// <summary>
    /// Holds no instance state; the only shared state is the logger, so the request methods depend
    /// only on their input string and on the current session's services.
    /// </summary>
    [CompassLogger]
    internal static class SmartAnalytics
    {
        /// <summary>
        /// Assigned once in the static constructor and shared by every method for entry, exit and
        /// error logging.
        /// </summary>
        private static readonly ILog s_Logger;

        /// <summary>
        /// Selects which generator BuildJobRequest calls: GetSGPlotCode, GetSGRenderCode or
        /// GetV92M3Code.
        /// </summary>
        public enum JobRequestType { SGPlot, SGRender, V92M3};

        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so the logger
        /// and its appender are ready before any request method logs.
        /// </summary>
        static SmartAnalytics()
        {
             //Creates a logger for this producer
            s_Logger = LogManager.GetLogger("GARRETRA.EC.Task.Producers.SmartAnalytics");

            // Must call this init mehtod to prepare logging.
            CompassFileAppender.InitLog4Net();
        }

        /// <summary>
        /// Produces one job request per Source element, each with SGPlot code. The result order
        /// follows the order of Source elements in the request. Any exception while parsing,
        /// resolving a dataset or building code is logged and rethrown, so callers never get a
        /// partial collection.
        /// </summary>
        private static Collection<NameValueCollection> SGPlot(string request)
        {
            s_Logger.Debug("SGPlot Entered");
            Collection<NameValueCollection> jobRequests = new Collection<NameValueCollection>();
            try
            {
                // Malformed XML makes Load throw; the catch below logs the exception and rethrows
                // it.
                XElement x_root = XElement.Load(new StringReader(request));
                XElement x_params = x_root.Element("Params");
                // A request without an Id attribute still proceeds, and its job requests carry an
                // empty ReturnData value.
                string requestid = String.Empty;
                XAttribute reqidAttr = x_root.Attribute("Id");
                if (reqidAttr != null)
                {
                    requestid = reqidAttr.Value;
                }
                // The request must contain a Data element. If it is missing, x_data is null, the
                // loop below throws a NullReferenceException, and the catch logs and rethrows it.
                XElement x_data = x_root.Element("Data");

                string sourcepwd;
                XAttribute passwordAttr;
                string datawhere;
                XAttribute whereAttr;
                string sortby;
                XAttribute sortByAttr;
                string dataid;
                XAttribute idAttr;
                eLibraryTypes libraryType;

                // Each Source is handled on its own, and all per-source values are reset at the
                // top of the loop so nothing carries over from the previous source. With zero
                // Source elements the method returns an empty collection.
                foreach (XElement x_source in x_data.Elements("Source"))
                {
                    // An absent Password becomes an empty string, while absent Where and SortBy
                    // stay null, so DataInfo gets different "missing" values for these fields.
                    sourcepwd = "";
                    passwordAttr = x_source.Attribute("Password");
                    if (passwordAttr != null)
                    {
                        sourcepwd = passwordAttr.Value;
                    }

                    datawhere = null;
                    whereAttr = x_source.Attribute("Where");
                    if (whereAttr != null)
                    {
                        datawhere = whereAttr.Value;
                    }

                    sortby = null;
                    sortByAttr = x_source.Attribute("SortBy");
                    if (sortByAttr != null)
                    {
                        sortby = sortByAttr.Value;
                    }

                    dataid = string.Empty;
                    idAttr = x_source.Attribute("Id");
                    if (idAttr != null)
                    {
                        dataid = idAttr.Value;
                    }

                    // Sources without a LibraryType attribute are treated as Embedded and take the
                    // standard dataset path below.
                    libraryType = eLibraryTypes.Embedded;

                    // Enum.Parse matches member names case-sensitively and throws
                    // ArgumentException on an unknown name, which aborts the whole request.
                    if (x_source.Attribute("LibraryType") != null)
                        libraryType = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), x_source.Attribute("LibraryType").Value);

                    // User Library, Server is required for access User Library;
                    if (libraryType == eLibraryTypes.UserLibrary)
                    {
                        // User-library sources need Server and Name attributes; if either is
                        // missing, its Value access throws. The binding is built from the
                        // session's DirectoryService broker.
                        DirectoryService dir = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        GARRETRA.EC.Directory.Model.ServerBinding serb = new GARRETRA.EC.Directory.Model.ServerBinding(x_source.Attribute("Server").Value, dir.Broker);
                        try
                        {
                            // The dataset is looked up by name through the binding, and the
                            // binding is disposed in the finally block whether or not the lookup
                            // and code building succeed.
                            var dataset = serb.GetUserDataset(x_source.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, sourcepwd, datawhere, sortby);
                            var result = BuildJobRequest(JobRequestType.SGPlot, requestid, datainfo, x_params);
                            foreach (NameValueCollection r in result)
                            {
                                jobRequests.Add(r);
                            }
                            // The continue skips the standard dataset path for this source. The
                            // finally block still runs first, so the binding is disposed before
                            // the next source is processed.
                            continue;
                        }
                        finally
                        {
                            // Should call Dispose() on ServerBinding in order to release ServerBinding resources.
                            // Unlike in this case where GARRETRA.EC.xxx.Dispose() method explicitly calling Dispose method is necessary, 
                            // in the special case of disposable object declared in "using (disposable-obj) {...}" there is no need 
                            // of explicit calling of the target object's Dispose() method, the using statement is expanded by the compiler
                            // to an invocation of Dispose inside a finally block
                            if (serb != null)
                            {
                                ((IDisposable)serb).Dispose();
                            }
                        }
                    }

                    // Standard dataset
                    var ds = DataUtilities.GetDataset(x_source);
                    // Standard path: the dataset is resolved from the Source element itself, then
                    // wrapped with the same id, password, filter and sort values as on the
                    // user-library path.
                    var di = new DataInfo(ds, dataid, sourcepwd, datawhere, sortby);
                    var res = BuildJobRequest(JobRequestType.SGPlot, requestid, di, x_params);
                    foreach (NameValueCollection r in res)
                    {
                        jobRequests.Add(r);
                    }
                }

            }
            catch (Exception ex)
            {
                s_Logger.Error("BarChartMatrix", ex);
                // The bare throw keeps the original stack trace; the finally block still writes
                // the exit log entry.
                throw;
            }
            finally
            {
                s_Logger.Debug("BarChartMatrix Exited");
            }
            // Reached only when every source succeeded.
            return jobRequests;
        }

        /// <summary>
        /// Follows the same per-source flow as SGPlot, but tags each job with JobRequestType.V92M3,
        /// so BuildJobRequest generates GChart/GPLOT-style code through GetV92M3Code.
        /// </summary>
        private static Collection<NameValueCollection> V92M3(string request)
        {
            s_Logger.Debug("V92M3 Entered");
            Collection<NameValueCollection> jobRequests = new Collection<NameValueCollection>();
            try
            {
                XElement x_root = XElement.Load(new StringReader(request));
                XElement x_params = x_root.Element("Params");
                string requestid = String.Empty;
                XAttribute reqidAttr = x_root.Attribute("Id");
                if (reqidAttr != null)
                {
                    requestid = reqidAttr.Value;
                }
                XElement x_data = x_root.Element("Data");

                string sourcepwd;
                XAttribute passwordAttr;
                string datawhere;
                XAttribute whereAttr;
                string sortby;
                XAttribute sortByAttr;
                string dataid;
                XAttribute idAttr;
                eLibraryTypes libraryType;

                // Every Source is resolved and converted in document order, exactly as in SGPlot.
                foreach (XElement x_source in x_data.Elements("Source"))
                {
                    sourcepwd = "";
                    passwordAttr = x_source.Attribute("Password");
                    if (passwordAttr != null)
                    {
                        sourcepwd = passwordAttr.Value;
                    }

                    datawhere = null;
                    whereAttr = x_source.Attribute("Where");
                    if (whereAttr != null)
                    {
                        datawhere = whereAttr.Value;
                    }

                    sortby = null;
                    sortByAttr = x_source.Attribute("SortBy");
                    if (sortByAttr != null)
                    {
                        sortby = sortByAttr.Value;
                    }

                    dataid = string.Empty;
                    idAttr = x_source.Attribute("Id");
                    if (idAttr != null)
                    {
                        dataid = idAttr.Value;
                    }

                    libraryType = eLibraryTypes.Embedded;

                    if (x_source.Attribute("LibraryType") != null)
                        libraryType = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), x_source.Attribute("LibraryType").Value);

                    // User Library, Server is required for access User Library;
                    if (libraryType == eLibraryTypes.UserLibrary)
                    {
                        DirectoryService dir = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        GARRETRA.EC.Directory.Model.ServerBinding serb = new GARRETRA.EC.Directory.Model.ServerBinding(x_source.Attribute("Server").Value, dir.Broker);
                        try
                        {
                            var dataset = serb.GetUserDataset(x_source.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, sourcepwd, datawhere, sortby);
                            var result = BuildJobRequest(JobRequestType.V92M3, requestid, datainfo, x_params);
                            foreach (NameValueCollection r in result)
                            {
                                jobRequests.Add(r);
                            }
                            // As in SGPlot, the continue runs only after the finally block has
                            // disposed the server binding.
                            continue;
                        }
                        finally
                        {
                            // Should call Dispose() on ServerBinding in order to release ServerBinding resources.
                            // Unlike in this case where GARRETRA.EC.xxx.Dispose() method explicitly calling Dispose method is necessary, 
                            // in the special case of disposable object declared in "using (disposable-obj) {...}" there is no need 
                            // of explicit calling of the target object's Dispose() method, the using statement is expanded by the compiler
                            // to an invocation of Dispose inside a finally block
                            if (serb != null)
                            {
                                ((IDisposable)serb).Dispose();
                            }
                        }
                    }

                    // Standard dataset
                    var ds = DataUtilities.GetDataset(x_source);
                    var di = new DataInfo(ds, dataid, sourcepwd, datawhere, sortby);
                    var res = BuildJobRequest(JobRequestType.V92M3, requestid, di, x_params);
                    foreach (NameValueCollection r in res)
                    {
                        jobRequests.Add(r);
                    }
                }

            }
            catch (Exception ex)
            {
                s_Logger.Error("V92M3", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("V92M3 Exited");
            }
            return jobRequests;
        }

        /// <summary>
        /// Same per-source flow as SGPlot and V92M3, with JobRequestType.SGRender so the code comes
        /// from GetSGRenderCode.
        /// </summary>
        private static Collection<NameValueCollection> SGRender(string request)
        {
            s_Logger.Debug("SGPlot Entered");
            Collection<NameValueCollection> jobRequests = new Collection<NameValueCollection>();
            try
            {
                XElement x_root = XElement.Load(new StringReader(request));
                XElement x_params = x_root.Element("Params");
                string requestid = String.Empty;
                XAttribute reqidAttr = x_root.Attribute("Id");
                if (reqidAttr != null)
                {
                    requestid = reqidAttr.Value;
                }
                XElement x_data = x_root.Element("Data");

                string sourcepwd;
                XAttribute passwordAttr;
                string datawhere;
                XAttribute whereAttr;
                string sortby;
                XAttribute sortByAttr;
                string dataid;
                XAttribute idAttr;
                eLibraryTypes libraryType;

                foreach (XElement x_source in x_data.Elements("Source"))
                {
                    // Reading Id before the other attributes here gives the same values as the
                    // other two methods, because each attribute is read independently.
                    dataid = string.Empty;
                    idAttr = x_source.Attribute("Id");
                    if (idAttr != null)
                    {
                        dataid = idAttr.Value;
                    }

                    sourcepwd = "";
                    passwordAttr = x_source.Attribute("Password");
                    if (passwordAttr != null)
                    {
                        sourcepwd = passwordAttr.Value;
                    }

                    datawhere = null;
                    whereAttr = x_source.Attribute("Where");
                    if (whereAttr != null)
                    {
                        datawhere = whereAttr.Value;
                    }

                    sortby = null;
                    sortByAttr = x_source.Attribute("SortBy");
                    if (sortByAttr != null)
                    {
                        sortby = sortByAttr.Value;
                    }

                    libraryType = eLibraryTypes.Embedded;

                    if (x_source.Attribute("LibraryType") != null)
                        libraryType = (eLibraryTypes)Enum.Parse(typeof(eLibraryTypes), x_source.Attribute("LibraryType").Value);

                    // User Library, Server is required for access User Library;
                    if (libraryType == eLibraryTypes.UserLibrary)
                    {
                        DirectoryService dir = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                        GARRETRA.EC.Directory.Model.ServerBinding serb = new GARRETRA.EC.Directory.Model.ServerBinding(x_source.Attribute("Server").Value, dir.Broker);
                        try
                        {
                            var dataset = serb.GetUserDataset(x_source.Attribute("Name").Value);
                            var datainfo = new DataInfo(dataset, dataid, sourcepwd, datawhere, sortby);
                            var result = BuildJobRequest(JobRequestType.SGRender, requestid, datainfo, x_params);
                            foreach (NameValueCollection r in result)
                            {
                                jobRequests.Add(r);
                            }
                            continue;
                        }
                        finally
                        {
                            // Should call Dispose() on ServerBinding in order to release ServerBinding resources.
                            // Unlike in this case where GARRETRA.EC.xxx.Dispose() method explicitly calling Dispose method is necessary, 
                            // in the special case of disposable object declared in "using (disposable-obj) {...}" there is no need 
                            // of explicit calling of the target object's Dispose() method, the using statement is expanded by the compiler
                            // to an invocation of Dispose inside a finally block
                            if (serb != null)
                            {
                                ((IDisposable)serb).Dispose();
                            }
                        }
                    }

                    // Standard dataset
                    var ds = DataUtilities.GetDataset(x_source);
                    var di = new DataInfo(ds, dataid, sourcepwd, datawhere, sortby);
                    var res = BuildJobRequest(JobRequestType.SGRender, requestid, di, x_params);
                    foreach (NameValueCollection r in res)
                    {
                        jobRequests.Add(r);
                    }
                }

            }
            catch (Exception ex)
            {
                s_Logger.Error("BarChartMatrix", ex);
                throw;
            }
            finally
            {
                s_Logger.Debug("BarChartMatrix Exited");
            }
            return jobRequests;
        }

        /// <summary>
        /// Builds exactly one job request for a dataset. The generator is chosen by requestType.
        /// Only the SGPlot generator fills ResponseVar, MainVar and GroupVar; the other two leave
        /// them empty.
        /// </summary>
        private static IEnumerable<NameValueCollection> BuildJobRequest(JobRequestType requestType, string requestid, DataInfo datainfo, XElement xparams)
        {
            // Code Login
            string usrLibRef = datainfo.dataset.Server.UserLibrary.Name;
            string outputDataId = "DR" + Util.GetUniqueKey(10, true).ToUpper();
            string dataLibRef = datainfo.dataset.Library.Name;
            TaskUtilities.GetOutputDataSource(datainfo.dataset, datainfo.dataid, dataLibRef, usrLibRef, outputDataId);

            string responseVar = ""; string mainVar = ""; string groupVar = "";
            string code = "";
            // No default branch exists, so code stays empty for any value outside the three enum
            // members.
            switch (requestType)
            {
                case JobRequestType.SGPlot:
                    code = GetSGPlotCode(datainfo, xparams, out responseVar, out mainVar, out groupVar);
                    break;
                case JobRequestType.SGRender:
                    code = GetSGRenderCode(datainfo, xparams);
                    break;
                case JobRequestType.V92M3:
                    code = GetV92M3Code(datainfo, xparams);
                    break;
            }

            // Params must contain a ChartType element with a Type attribute; otherwise this throws
            // after code generation has already run.
            XElement x_visParams = xparams.Element("ChartType");
            string x_chartType = x_visParams.Attribute("Type").Value;

            // AddToInvoice names the four keys below it that describe the chart variables. Server
            // and Libraries come from the dataset's binding, and ReturnData carries the request
            // Id.
            NameValueCollection[] jobRequests =
            {
                new NameValueCollection ()
                {
                    {"Jobname", string.Format("Automatic_Chart_Request")},
                    {"Server", datainfo.dataset.Server.Name},
                    {"Libraries", datainfo.dataset.Library.Name},
                    {"Code",code},			
                    {"ReturnData", requestid},
                    {"KeepCodeLog", bool.TrueString},
                    {"ChartType", x_chartType},
                    {"ResponseVar", responseVar},
                    {"MainVar", mainVar},
                    {"GroupVar", groupVar},
                    {"AddToInvoice", "ChartType,ResponseVar,MainVar,GroupVar" }
                }
            };

            // Returned as a one-element array so callers can treat every source's result as a
            // sequence and add each item.
            return jobRequests;
        }

        /// <summary>
        /// Generates a complete SGPLOT program for one chart type and reports, through the out
        /// parameters, which columns served as main, response and group variables. Unknown chart
        /// types produce a program with setup and teardown but no PROC statement. The SortedColumns
        /// and Measures elements are needed by every chart case even though the validation loops
        /// below allow them to be absent.
        /// </summary>
        private static string GetSGPlotCode(DataInfo datainfo, XElement xparams, out string ResponseVar, out string MainVar, out string GroupVar)
        {
            // The out values start empty so chart types that never set them still return defined
            // strings.
            MainVar = "";
            GroupVar = "";
            ResponseVar = "";

            // Get the library and dataset names.
            string libref = datainfo.dataset.Library.Libref;
            // The dataset name goes through GARRETRAValidLiteral before use; if prepare code is
            // generated later, this name is replaced.
            string datasetName = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);

            XElement x_sortColumns = xparams.Element("SortedColumns");
            // Validate column names and textual parameters
            if (x_sortColumns != null)
            {
                foreach (XElement x_col in x_sortColumns.Elements())
                {
                    // Each colName attribute is overwritten in place. The same Params element is
                    // passed for every Source of a request, so later sources see names already
                    // passed once through GARRETRAValidLiteral.
                    x_col.Attribute("colName").Value = UtilityFunctions.GARRETRAValidLiteral(x_col.Attribute("colName").Value);
                }
            }

            XElement x_measures = xparams.Element("Measures");
            if (x_measures != null)
            {
                foreach (XElement x_col in x_measures.Elements())
                {
                    x_col.Attribute("colName").Value = UtilityFunctions.GARRETRAValidLiteral(x_col.Attribute("colName").Value);
                }
            }

            // ChartType/Type and ChartStatistic/Statistic are required; a missing element or
            // attribute throws here.
            XElement x_chartType = xparams.Element("ChartType");
            XElement x_chartstat = xparams.Element("ChartStatistic");
            string chartType = x_chartType.Attribute("Type").Value;
            string chartStatistic = x_chartstat.Attribute("Statistic").Value;

            XElement x_timeVar = xparams.Element("TimeVar");
            string timeVar = "";
            if (x_timeVar != null)
            {
                timeVar = UtilityFunctions.GARRETRAValidLiteral(x_timeVar.Attribute("colName").Value);
            }

            // An empty includeTitle means no title statements are emitted in any chart case below.
            XElement x_includetitle = xparams.Element("IncludeTitle");
            string includeTitle = "";
            if (x_includetitle != null)
            {
                includeTitle = x_includetitle.Attribute("includeTitle").Value;
            }
            chartStatistic = UtilityFunctions.GARRETRAValidLiteral(chartStatistic);
            // The password is only validated when present; an empty or null password leaves no pw=
            // option in the generated statements.
            if (!string.IsNullOrEmpty(datainfo.password))
            {
                datainfo.password = UtilityFunctions.GARRETRAValidLiteral(datainfo.password);
            }
            // Output Code Building
            StringBuilder b = new StringBuilder();
            // Prologue and ODS graphics setup come first, so every later statement runs under that
            // output setup.
            b.AppendLine(TaskUtilities.GetPrologueCode());
            b.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.ODSGRAPH, eODSOptions.GTitle|eODSOptions.GFootnote));
            // Code Login
            string lineLib = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(lineLib))
            {
                b.AppendLine(lineLib);
            }
            string tmplibRef = null;
            string tmpdatasetName = null;
            // Code Login
            string linePrepareCode = datainfo.GetDataPrepareCode(out tmplibRef, out tmpdatasetName, true);
            if (!string.IsNullOrEmpty(linePrepareCode))
            {
                libref = tmplibRef;
                datasetName = tmpdatasetName;
                b.AppendLine();
                b.AppendLine(linePrepareCode);
                b.AppendLine();
                datainfo.password = string.Empty;
            }


            //Building printing code
            string line = "";
            // Each case appends optional title, sort and PROC SGPLOT statements to b, and leaves
            // its plot statement and any BY line in line for appending after the switch.
            switch (chartType)
            {
                case "BAR_SIMPLE":
                case "BAR_STACK":
                case "BAR_BYGROUP":

                    //create sorted GARRETRA dataset
                    string analysisVar = "", st = "", byvar = "";
                    int i = 0;
                    // With more than two sort columns, columns from index 2 on become BY
                    // variables, each followed by a space. For example, columns A, B, C, D give "C
                    // D ". The data is first sorted into WORK.tempSorted.
                    if (x_sortColumns.Elements().Count() > 2)
                    {
                        for (i = 0; i < x_sortColumns.Elements().Count(); i++)
                        {
                            if (i >= 2)
                                byvar += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar, libref, datasetName, datainfo.password);
                        // The sorted copy in WORK is read without a password, so it is cleared
                        // once the sort step has used it.
                        datainfo.password = "";
                        st = string.Format("PROC SGPLOT Data=WORK.tempSorted;\n");
                    }
                    else
                    {
                        // With two or fewer sort columns no sort step is generated, and the chart
                        // reads the source dataset directly, adding the (pw=...) dataset option
                        // when a password is set.
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st = string.Format("PROC SGPLOT Data={0}.{1};\n", libref, tmpText);
                        }
                        else
                        {
                            st = string.Format("PROC SGPLOT Data={0}.{1};\n", libref, datasetName);
                        }
                    }

                    // Titles are written before the sort code and the PROC line, so they apply to
                    // the chart output.
                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st);


                    //use group set to 1st column for subraoup var
                    string subgs;
                    subgs = "";
                    // The second sort column, when present, becomes the group variable. The first
                    // sort column is the category axis.
                    if (x_sortColumns.Elements().Count() > 1)
                    {
                        subgs = string.Format(" group={0}", x_sortColumns.Elements().ElementAt(1).Attribute("colName").Value);
                        GroupVar = x_sortColumns.Elements().ElementAt(1).Attribute("colName").Value;
                    }


                    //if only one measure, most bar charts
                    if (x_measures.Elements().Count() == 1)
                    {
                        // A single measure gives one VBar statement. For example, Region, Product
                        // and Sales with statistic SUM give "VBar Region / Response=Sales
                        // group=Product STAT=SUM;".
                        MainVar = x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value;
                        ResponseVar = x_measures.Elements().ElementAt(0).Attribute("colName").Value;
                        line = string.Format("VBar {0} / Response={1}{2} STAT={3};\n", MainVar, ResponseVar, subgs, chartStatistic);
                    }
                    else //multiple measures, so make discrete bar chart
                    {
                        // With several measures, each gets its own VBar of width .2, shifted by
                        // discreteoffset. Four measures give offsets -0.3, -0.1, 0.1 and 0.3, so
                        // the bars sit side by side. Invariant culture keeps the decimal point
                        // regardless of locale.
                        double barcenter = -0.3;
                        for (i = 0; i < x_measures.Elements().Count(); i++)
                        {
                            double barlocation = barcenter + i * 0.2;
                            string barloc = barlocation.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            line += string.Format("VBar {0} / Response={1} discreteoffset={2} barwidth=.2 STAT={3};\n", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(i).Attribute("colName").Value, barloc, chartStatistic);
                        }
                    }

                    // The BY line follows the plot statements and is only present when the sort
                    // step above produced BY variables.
                    if (!byvar.Equals(""))
                    {
                        line = line + string.Format("BY {0};\n", byvar);
                    }

                    break;
                case "SCATTER_SIMPLE":
                case "SCATTER_GROUP":
                case "SCATTER_BYGROUP":

                    // byvar collects every sort column, and byvar2 collects the columns from index
                    // 1 on. For example, Region and Year give byvar "Region Year " and byvar2
                    // "Year ".
                    string byvar2;
                    byvar2 = "";
                    int j;
                    byvar = "";
                    if (x_sortColumns.Elements().Count() > 0)
                    {
                        for (j = 0; j < x_sortColumns.Elements().Count(); j++)
                        {
                            if (j >= 1)
                                byvar2 += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";

                            byvar += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                        }
                    }


                    // With no sort columns at all, the measures become the sort keys, each
                    // preceded by a space.
                    if (byvar.Equals("") && byvar2.Equals(""))
                    {
                        for (i = 0; i < x_measures.Elements().Count(); i++)
                        {
                            byvar = byvar + " " + x_measures.Elements().ElementAt(i).Attribute("colName").Value;
                        }
                    }

                    // When there is a second or later sort column, only those columns are sort
                    // keys. Otherwise all sort columns (or the measures) are used.
                    if (!byvar2.Equals(""))
                    {
                        byvar = byvar2;
                    }

                    // Scatter charts always sort into WORK.tempSorted, whatever the number of sort
                    // columns.
                    analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar, libref, datasetName, datainfo.password);
                    st = string.Format("PROC SGPLOT Data=WORK.tempSorted;\n");

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st);

                    string scatterdata = "";
                    // The first sort column, when present, groups the points.
                    if (x_sortColumns.Elements().Count() > 0)
                    {
                        GroupVar = x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value;
                        scatterdata = string.Format(" / group={0}", GroupVar);
                    }

                    // Scatter charts need at least two measures: the first is X, the second is Y.
                    // With fewer, ElementAt throws ArgumentOutOfRangeException.
                    MainVar = x_measures.Elements().ElementAt(0).Attribute("colName").Value;
                    ResponseVar = x_measures.Elements().ElementAt(1).Attribute("colName").Value;
                    line = string.Format("Scatter X={0} Y={1}{2};\n", MainVar, ResponseVar, scatterdata);

                    // BY processing is added only when there are two or more sort columns. For
                    // Region and Year, the program ends with "BY Year ;" after the Scatter
                    // statement.
                    if (!byvar2.Equals(""))
                    {
                        line = line + string.Format("BY {0};\n", byvar2);
                    }

                    break;
                case "LINE_SIMPLE":
                case "LINE_GROUP":
                case "LINE_BYGROUP":

                    string byvaro = "";
                    analysisVar = "";

                    // A sort step is generated only with two or more sort columns. It sorts by the
                    // columns from index 1 on and puts timeVar first in the KEEP list.
                    if (x_sortColumns.Elements().Count() > 1)
                    {
                        for (i = 0; i < x_sortColumns.Elements().Count(); i++)
                        {
                            if (i >= 1)
                                byvaro += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode(timeVar, x_sortColumns, x_measures, byvaro, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st = string.Format("PROC SGPLOT Data=WORK.tempSorted;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st = string.Format("PROC SGPLOT Data={0}.{1};\n", libref, tmpText);
                        }
                        else
                        {
                            st = string.Format("PROC SGPLOT Data={0}.{1};\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st);

                    string newsplotvar = "";
                    if (x_sortColumns.Elements().Count() > 0)
                    {
                        GroupVar = x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value;
                        newsplotvar = string.Format(" group={0}", GroupVar);
                    }

                    // The time variable is the x-axis of the line chart, so an absent TimeVar
                    // element leaves an empty category in the VLine statement.
                    MainVar = timeVar;
                    ResponseVar = x_measures.Elements().ElementAt(0).Attribute("colName").Value;
                    line = string.Format("VLine {0} / response={1}{2} STAT={3};\n", timeVar, ResponseVar, newsplotvar, chartStatistic);
                    if (!byvaro.Equals(""))
                    {
                        line = line + string.Format("BY {0};\n", byvaro);
                    }
                    break;
                case "BUBBLE_SIMPLE":
                case "BUBBLE_BYGROUP":

                    // Bubble charts sort when there are at least two sort columns, using the
                    // columns from index 1 on as BY variables.
                    string byvard = "";
                    analysisVar = "";
                    j = 0;
                    if (x_sortColumns.Elements().Count() > 1)
                    {
                        for (j = 0; j < x_sortColumns.Elements().Count(); j++)
                        {
                            if (j >= 1)
                                byvard += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvard, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st = string.Format("PROC SGPLOT Data=WORK.tempSorted;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st = string.Format("PROC SGPLOT Data={0}.{1};\n", libref, tmpText);
                        }
                        else
                        {
                            st = string.Format("PROC SGPLOT Data={0}.{1};\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st);

                    string bub = "";
                    if (x_sortColumns.Elements().Count() > 0)
                    {
                        bub = string.Format(" / group={0}", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value);
                    }
                    // Bubble charts need three measures, taken in order as X, Y and bubble size.
                    // The first sort column, if any, groups the bubbles.
                    line = string.Format("Bubble X={0} Y={1} Size={2}{3};\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(1).Attribute("colName").Value, x_measures.Elements().ElementAt(2).Attribute("colName").Value, bub);

                    if (!byvard.Equals(""))
                    {
                        line = line + string.Format("BY {0};\n", byvard);
                    }
                    break;
            }
            // For a chart type matched by no case, line is still empty, so the program has setup,
            // the closing statements and cleanup, but no PROC.
            b.Append(line);
            b.Append("QUIT; RUN;\n");
            // Cleanup code comes after the chart procedure has run and before the epilogue, so any
            // data produced by the prepare step is still available while the chart runs.
            string lineCleanCode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(lineCleanCode))
            {
                b.AppendLine();
                b.AppendLine(lineCleanCode);
                b.AppendLine();
            }
            b.AppendLine(TaskUtilities.GetEpilogCode());

            return b.ToString();
        }

        /// <summary>
        /// Generates GChart or GPLOT programs for the ActiveX device. It has the same validation
        /// and setup stages as GetSGPlotCode and adds pie charts and separate ActiveX line
        /// variants. Unknown chart types produce a program with no chart procedure.
        /// </summary>
        private static string GetV92M3Code(DataInfo datainfo, XElement xparams)
        {
            // Get the library and dataset names.
            string libref = datainfo.dataset.Library.Libref;
            string datasetName = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);

            XElement x_sortColumns = xparams.Element("SortedColumns");
            // Validate column names and textual parameters
            if (x_sortColumns != null)
            {
                foreach (XElement x_col in x_sortColumns.Elements())
                {
                    x_col.Attribute("colName").Value = UtilityFunctions.GARRETRAValidLiteral(x_col.Attribute("colName").Value);
                }
            }

            XElement x_measures = xparams.Element("Measures");
            if (x_measures != null)
            {
                foreach (XElement x_col in x_measures.Elements())
                {
                    x_col.Attribute("colName").Value = UtilityFunctions.GARRETRAValidLiteral(x_col.Attribute("colName").Value);
                }
            }

            XElement x_chartType = xparams.Element("ChartType");
            string chartType = x_chartType.Attribute("Type").Value;
            XElement x_chartstat = xparams.Element("ChartStatistic");
            string chartStatistic = x_chartstat.Attribute("Statistic").Value;

            XElement x_includetitle = xparams.Element("IncludeTitle");
            string includeTitle = "";
            if (x_includetitle != null) includeTitle = x_includetitle.Attribute("includeTitle").Value;

            XElement x_timeVar = xparams.Element("TimeVar");
            string timeVar = "";
            if (x_timeVar != null)
            {
                timeVar = UtilityFunctions.GARRETRAValidLiteral(x_timeVar.Attribute("colName").Value);
            }

            chartStatistic = UtilityFunctions.GARRETRAValidLiteral(chartStatistic);
            if (!string.IsNullOrEmpty(datainfo.password))
            {
                datainfo.password = UtilityFunctions.GARRETRAValidLiteral(datainfo.password);
            }

            // Output Code Building
            StringBuilder b = new StringBuilder();
            b.AppendLine(TaskUtilities.GetPrologueCode());
            // The device option is written before ODS and library setup, so every later graphics
            // procedure uses it.
            b.AppendLine(string.Format("OPTIONS DEV=ActiveX;")); //set chart device

            // Output goes to the Report ODS destination, not the ODS graphics destination used by
            // the other two generators.
            b.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.Report, eODSOptions.GTitle|eODSOptions.GFootnote));
            // Code Login
            string lineLib = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(lineLib))
            {
                b.AppendLine(lineLib);
            }
            string tmplibRef = null;
            string tmpdatasetName = null;
            // Code Login
            string linePrepareCode = datainfo.GetDataPrepareCode(out tmplibRef, out tmpdatasetName, true);
            if (!string.IsNullOrEmpty(linePrepareCode))
            {
                libref = tmplibRef;
                datasetName = tmpdatasetName;
                b.AppendLine();
                b.AppendLine(linePrepareCode);
                b.AppendLine();
                datainfo.password = string.Empty;
            }

            //Building printing code
            string line = "";
            // As in GetSGPlotCode, each case writes title, sort and PROC lines into b, and leaves
            // the plot statement and BY line in line.
            switch (chartType)
            {
                case "BAR_SIMPLE":
                case "BAR_STACK":
                case "BAR_BYGROUP":

                    //create sorted GARRETRA dataset
                    string analysisVar = "", st2 = "", byvar = "";
                    int i = 0;
                    // As in the SGPLOT bar case, more than two sort columns trigger a sort, with
                    // the columns from index 2 on as BY variables. The password is cleared after
                    // the sort step has consumed it.
                    if (x_sortColumns.Elements().Count() > 2)
                    {
                        for (i = 0; i < x_sortColumns.Elements().Count(); i++)
                        {
                            if (i >= 2)
                                byvar += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st2 = string.Format("PROC GChart Data=WORK.tempSorted;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st2 = string.Format("PROC GChart Data={0}.{1};\n", libref, tmpText);
                        }
                        else
                        {
                            st2 = string.Format("PROC GChart Data={0}.{1};\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st2);

                    //use group set to 1st column for subraoup var
                    string subgs = "";
                    if (x_sortColumns.Elements().Count() > 1)
                    {
                        subgs = string.Format(" SUBGROUP={0}", x_sortColumns.Elements().ElementAt(1).Attribute("colName").Value);
                    }

                    //use measures when multiple measures, set for sum statistics 
                    string sumVar;
                    // GChart takes the measure through SUMVAR=, and the statistic goes into TYPE=
                    // rather than STAT=.
                    sumVar = "SUMVAR=";

                    //if only one measure, most bar charts
                    if (x_measures.Elements().Count() == 1)
                    {
                        // For example, Region, Product and Sales with statistic SUM give "VBar
                        // Region / SUMVAR=Sales SUBGROUP=Product TYPE=SUM;".
                        line = string.Format("VBar {0} / {1}{2}{3} TYPE={4};\n", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value, sumVar, x_measures.Elements().ElementAt(0).Attribute("colName").Value, subgs, chartStatistic);
                    }
                    else //multiple measures, one bar chart per measure
                    {
                        // Each measure gets its own full VBar statement with the same category and
                        // subgroup, so one chart is drawn per measure and no offsets are computed.
                        for (i = 0; i < x_measures.Elements().Count(); i++)
                        {
                            line += string.Format("VBar {0} / {1}{2}{3} TYPE={4};\n", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value, sumVar, x_measures.Elements().ElementAt(i).Attribute("colName").Value, subgs, chartStatistic);
                        }
                    }

                    if (!byvar.Equals(""))
                    {
                        line = line + string.Format("BY {0};\n", byvar);
                    }
                    break;
                case "SCATTER_SIMPLE":
                case "SCATTER_GROUP":
                case "SCATTER_BYGROUP":

                    //sorted column headings
                    string byvar2 = "", byvar3 = "";
                    int j = 0;
                    byvar = "";
                    // byvar keeps only the first sort column, while byvar2 and byvar3 collect the
                    // columns from index 1 on.
                    if (x_sortColumns.Elements().Count() > 0)
                    {

                        for (j = 0; j < x_sortColumns.Elements().Count(); j++)
                        {
                            if (j >= 1)
                            {
                                byvar2 += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                                byvar3 += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                            }
                            if (j == 0) byvar = x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value;
                        }

                    }

                    // With no sort columns, the measures become the sort keys, each preceded by a
                    // space.
                    if (byvar.Equals("") && byvar2.Equals(""))
                    {
                        for (i = 0; i < x_measures.Elements().Count(); i++)
                        {
                            byvar3 = byvar3 + " " + x_measures.Elements().ElementAt(i).Attribute("colName").Value;
                        }
                    }

                    // The first sort column is moved to the end of the sort key. For example,
                    // columns A, B, C give "B C  A", so the sort runs by B and C first, then A.
                    byvar3 = string.Format("{0} {1}", byvar3, byvar);
                    analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar3, libref, datasetName, datainfo.password);
                    st2 = string.Format("PROC GPLOT Data=WORK.tempSorted;\n");

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st2);

                    //plot based on type
                    if (chartType.Equals("SCATTER_SIMPLE"))
                    {
                        // SCATTER_SIMPLE plots the first measure against the second. The group
                        // variants add "=" and the first sort column to split the points by that
                        // column.
                        line = string.Format("Plot {0} * {1} / legend;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(1).Attribute("colName").Value);
                    }
                    else if (chartType.Equals("SCATTER_GROUP") || chartType.Equals("SCATTER_BYGROUP"))
                    {
                        line = string.Format("Plot {0} * {1} ={2} / legend;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(1).Attribute("colName").Value, x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value);
                    }

                    // Only SCATTER_BYGROUP adds a BY line, using the columns from index 1 on. With
                    // a single sort column this gives an empty "BY ;" list.
                    if (chartType.Equals("SCATTER_BYGROUP"))
                    {
                        line = line + string.Format("BY {0};\n", byvar2);
                    }

                    break;
                case "LINE_SIMPLE_ACTIVEX":
                case "LINE_GROUP_ACTIVEX":
                case "LINE_BYGROUP_ACTIVEX":

                    // symbolcounter is 1, so the loop writes exactly one SYMBOL1 definition
                    // joining the points with a plain line.
                    int symbolcounter = 1;
                    byvar = "";
                    string byvar31 = "";
                    string st = "";

                    StringBuilder sy = new StringBuilder();
                    for (j = 1; j <= symbolcounter; j++)
                    {
                        sy.AppendLine("SYMBOL" + j);
                        sy.AppendLine("INTERPOL=JOIN");
                        sy.AppendLine("HEIGHT=10pt");
                        sy.AppendLine("VALUE=NONE");
                        sy.AppendLine("LINE=1");
                        sy.AppendLine("WIDTH=2");
                        sy.AppendLine("CV = _STYLE_;");
                        sy.AppendLine();
                    }
                    // AXIS1 and AXIS2 are defined here because the Plot statements below refer to
                    // them as VAXIS and HAXIS.
                    sy.AppendLine("Axis1");
                    sy.AppendLine("STYLE=1");
                    sy.AppendLine("WIDTH=1");
                    sy.AppendLine("MINOR=NONE;");
                    sy.AppendLine("Axis2");
                    sy.AppendLine("STYLE=1");
                    sy.AppendLine("WIDTH=1");
                    sy.AppendLine("MINOR=NONE;");

                    //Creating BY var from columns and detaget group
                    if (x_sortColumns.Elements().Count() > 0)
                    {

                        // byvar and byvar31 both receive every sort column. byvar later feeds the
                        // BY line, while byvar31 also receives the time variable.
                        for (i = 0; i < x_sortColumns.Elements().Count(); i++)
                        {
                            byvar += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                            byvar31 += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                        }
                    }

                    //get by var from time var, probably needed because multiple lines required
                    byvar31 = string.Format("{0} {1}", byvar31, timeVar);

                    // The time variable is appended after the sort columns. For example, columns
                    // A, B and time T give "A B  T", so each group's points are in time order
                    // before they are joined into lines.
                    analysisVar = GetProcSortCode(timeVar, x_sortColumns, x_measures, byvar31, libref, datasetName, datainfo.password);
                    st = string.Format("PROC GPLOT Data=WORK.tempSorted;\n");

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    // Order matters: the sort step runs first, then the SYMBOL and AXIS
                    // definitions, then PROC GPLOT, which uses the definitions.
                    b.Append(analysisVar);
                    b.Append(sy);
                    b.AppendLine();
                    b.Append(st);

                    // The first measure is the vertical value and the time variable the horizontal
                    // one. The group variants split the lines by the first sort column.
                    if (chartType.Equals("LINE_SIMPLE_ACTIVEX"))
                    {
                        line = string.Format("Plot {0} * {1} / VAXIS=AXIS1\n HAXIS=AXIS2\nlegend;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, timeVar);
                    }
                    else if (chartType.Equals("LINE_GROUP_ACTIVEX") || chartType.Equals("LINE_BYGROUP_ACTIVEX"))
                    {
                        line = string.Format("Plot {0} * {1} ={2} / VAXIS=AXIS1\n HAXIS=AXIS2\nlegend;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, timeVar, x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value);
                    }
                    // LINE_BYGROUP_ACTIVEX adds BY over all sort columns, including the one
                    // already used for grouping.
                    if (chartType.Equals("LINE_BYGROUP_ACTIVEX"))
                    {
                        line = line + string.Format("BY {0};\n", byvar);
                    }
                    break;
                case "LINE_SIMPLE":
                case "LINE_GROUP":
                case "LINE_BYGROUP":

                    byvar = "";
                    string byvar1 = "";
                    // Unlike the ActiveX variant, no SYMBOL or AXIS definitions are written. Every
                    // sort column plus the time variable forms the sort key, and a sort step is
                    // always generated.
                    for (j = 0; j < x_sortColumns.Elements().Count(); j++)
                    {
                        byvar += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                        byvar1 += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                    }

                    byvar1 = string.Format("{0} {1}", byvar1, timeVar);
                    analysisVar = GetProcSortCode(timeVar, x_sortColumns, x_measures, byvar1, libref, datasetName, datainfo.password);
                    st = string.Format("PROC GPLOT Data=WORK.tempSorted;\n");

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st);

                    //plot based on type
                    if (chartType.Equals("LINE_SIMPLE"))
                    {
                        line = string.Format("Plot {0} * {1} / legend;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, timeVar);
                    }
                    else if (chartType.Equals("LINE_GROUP") || chartType.Equals("LINE_BYGROUP"))
                    {
                        // The group form uses the first sort column after "=". For example,
                        // measure Sales, time Month and column Region give "Plot Sales * Month =
                        // Region / legend;".
                        line = string.Format("Plot {0} * {1} = {2} / legend;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value, timeVar, x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value);
                    }

                    if (chartType.Equals("LINE_BYGROUP"))
                    {
                        line = line + string.Format("BY {0};\n", byvar);
                    }
                    break;
                case "BUBBLE_SIMPLE":
                case "BUBBLE_BYGROUP":

                    string byvar4 = "";
                    analysisVar = "";
                    j = 0;
                    // With at least one sort column, the data is sorted by all of them and the
                    // password is cleared. Otherwise the source dataset is read directly, with the
                    // (pw=...) option if a password is set.
                    if (x_sortColumns.Elements().Count() > 0)
                    {

                        for (j = 0; j < x_sortColumns.Elements().Count(); j++)
                        {
                            byvar4 += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                        }

                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar4, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st2 = string.Format("PROC GPLOT Data=WORK.tempSorted;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st2 = string.Format("PROC GPLOT Data={0}.{1};\n", libref, tmpText);
                        }
                        else
                        {
                            st2 = string.Format("PROC GPLOT Data={0}.{1};\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st2);

                    // Needs three measures, used in order as vertical, horizontal and size values.
                    // The AXIS1 and AXIS2 references rely on axis definitions made elsewhere in
                    // the program.
                    line = string.Format("Bubble {0} * {1} = {2} / VAXIS=AXIS1 HAXIS=AXIS2 FRAME;\n", x_measures.Elements().ElementAt(0).Attribute("colName").Value,x_measures.Elements().ElementAt(1).Attribute("colName").Value, x_measures.Elements().ElementAt(2).Attribute("colName").Value);

                    // The BY line repeats every sort column whenever there is one, for both
                    // BUBBLE_SIMPLE and BUBBLE_BYGROUP.
                    if (!byvar4.Equals(""))
                    {
                        line = line + string.Format("BY {0};\n", byvar4);
                    }
                    break;
                case "PIE_SIMPLE":
                case "PIE_BYGROUP":

                    string byvar5 = "";
                    analysisVar = "";
                    // Pie charts sort only with two or more sort columns, using the columns from
                    // index 1 on as BY variables. Each BY value then gets its own pie.
                    if (x_sortColumns.Elements().Count() > 1)
                    {
                        for (j = 0; j < x_sortColumns.Elements().Count(); j++)
                        {
                            if (j >= 1)
                                byvar5 += x_sortColumns.Elements().ElementAt(j).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar5, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st2 = string.Format("PROC GChart Data=WORK.tempSorted;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st2 = string.Format("PROC GChart Data={0}.{1};\n", libref, tmpText);
                        }
                        else
                        {
                            st2 = string.Format("PROC GChart Data={0}.{1};\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    b.Append(st2);

                    // Slices come from the first sort column and are sized by the sum of the first
                    // measure. Any further measures are ignored for pie charts.
                    line = string.Format("Pie {0} / SUMVAR={1} TYPE=SUM NOLEGEND SLICE=OUTSIDE VALUE=OUTSIDE COUTLINE=BLACK NOHEADING;\n", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(0).Attribute("colName").Value);

                    if (!byvar5.Equals(""))
                    {
                        line += string.Format("BY {0};\n", byvar5);
                    }
                    break;
            }

            // The closing order here is "RUN; QUIT;", while the SGPLOT and SGRender generators end
            // with "QUIT; RUN;".
            b.Append(line);
            b.Append("RUN; QUIT;\n");
            string lineCleanCode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(lineCleanCode))
            {
                b.AppendLine();
                b.AppendLine(lineCleanCode);
                b.AppendLine();
            }
            b.AppendLine(TaskUtilities.GetEpilogCode());

            return b.ToString();
        }

        /// <summary>
        /// Generates programs that first define a statgraph template with PROC TEMPLATE and then
        /// render it with PROC SGRender. Only bar and pie chart types are handled; any other type
        /// yields setup, closing statements and cleanup only.
        /// </summary>
        private static string GetSGRenderCode(DataInfo datainfo, XElement xparams)
        {
            // Get the library and dataset names.
            string libref = datainfo.dataset.Library.Libref;
            // As in the other generators, this name is replaced if prepare code reports a
            // different dataset.
            string datasetName = UtilityFunctions.GARRETRAValidLiteral(datainfo.dataset.Name);

            XElement x_sortColumns = xparams.Element("SortedColumns");
            // Validate column names and textual parameters
            if (x_sortColumns != null)
            {
                foreach (XElement x_col in x_sortColumns.Elements())
                {
                    // These are the same in-place attribute rewrites as in the other generators,
                    // so Params stays modified after this call returns.
                    x_col.Attribute("colName").Value = UtilityFunctions.GARRETRAValidLiteral(x_col.Attribute("colName").Value);
                }
            }

            XElement x_measures = xparams.Element("Measures");
            if (x_measures != null)
            {
                foreach (XElement x_col in x_measures.Elements())
                {
                    x_col.Attribute("colName").Value = UtilityFunctions.GARRETRAValidLiteral(x_col.Attribute("colName").Value);
                }
            }

            XElement x_chartType = xparams.Element("ChartType");
            XElement x_chartstat = xparams.Element("ChartStatistic");
            string chartType = x_chartType.Attribute("Type").Value;
            string chartStatistic = x_chartstat.Attribute("Statistic").Value;

            XElement x_timeVar = xparams.Element("TimeVar");
            string timeVar = "";
            if (x_timeVar != null)
            {
                timeVar = UtilityFunctions.GARRETRAValidLiteral(x_timeVar.Attribute("colName").Value);
            }

            XElement x_includetitle = xparams.Element("IncludeTitle");
            string includeTitle = "";
            if (x_includetitle != null)
            {
                includeTitle = x_includetitle.Attribute("includeTitle").Value;
            }

            chartStatistic = UtilityFunctions.GARRETRAValidLiteral(chartStatistic);
            if (!string.IsNullOrEmpty(datainfo.password))
            {
                datainfo.password = UtilityFunctions.GARRETRAValidLiteral(datainfo.password);
            }

            // Build the Code
            StringBuilder b = new StringBuilder();
            b.AppendLine(TaskUtilities.GetPrologueCode());
            b.AppendLine(TaskUtilities.GetODSCode(eODSDestinations.ODSGRAPH, eODSOptions.GTitle|eODSOptions.GFootnote));
            // Code Login
            string lineLib = TaskUtilities.GetLibraryAssignement(datainfo.dataset);
            if (!string.IsNullOrEmpty(lineLib))
            {
                b.AppendLine(lineLib);
            }
            string tmplibRef = null;
            string tmpdatasetName = null;
            // Code Login
            string linePrepareCode = datainfo.GetDataPrepareCode(out tmplibRef, out tmpdatasetName, true);
            if (!string.IsNullOrEmpty(linePrepareCode))
            {
                libref = tmplibRef;
                datasetName = tmpdatasetName;
                b.AppendLine();
                b.AppendLine(linePrepareCode);
                b.AppendLine();
                datainfo.password = string.Empty;
            }


            // These are declared outside the switch because both cases assign them. In each case,
            // st holds the PROC SGRender statement and st2 the template header.
            string line = "", st, st2, analysisVar = "", byvar;

            switch (chartType)
            {
                case "BAR_SIMPLE":
                case "BAR_STACK":
                case "BAR_BYGROUP":
                    //create sorted GARRETRA dataset
                    byvar = "";
                    int i = 0;
                    // More than two sort columns trigger a sort step, with the columns from index
                    // 2 on as BY variables, exactly as in the SGPLOT bar case.
                    if (x_sortColumns.Elements().Count() > 2)
                    {
                        for (i = 0; i < x_sortColumns.Elements().Count(); i++)
                        {
                            if (i >= 2)
                                byvar += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st = string.Format("PROC SGRender Data=WORK.tempSorted template=barchart;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st = string.Format("PROC SGRender Data={0}.{1} template=barchart;\n", libref, tmpText);
                        }
                        else
                        {
                            st = string.Format("PROC SGRender Data={0}.{1} template=barchart;\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    // The template is defined after any sort step and before PROC SGRender, which
                    // names it with template=barchart.
                    st2 = string.Format("proc template;\ndefine statgraph barchart;\nbegingraph;\nlayout overlay /cycleattrs=true;\n");
                    b.Append(st2);

                    // The bar layout depends on the number of measures. For 4 measures, bars start
                    // at -0.3 in steps of 0.2. For 5, they start at -0.2 in steps of 0.1. For 6,
                    // they start at -0.3 in steps of 0.1. Any other count starts at -0.5 in steps
                    // of 0.1.
                    double barwidth = 0.1, discreteoffset = 0.2;
                    double barcenter = -0.3;

                    if (x_measures.Elements().Count() == 4)
                    {
                        barcenter = -0.3; barwidth = 0.2; discreteoffset = 0.2;
                    }
                    else if (x_measures.Elements().Count() == 5)
                    {
                        barcenter = -0.2; discreteoffset = 0.1;
                    }
                    else if (x_measures.Elements().Count() == 6)
                    {
                        barcenter = -0.3; discreteoffset = 0.1;
                    }
                    else
                    {
                        barcenter = -0.5; discreteoffset = 0.1;
                    }


                    string primaryval = "";
                    string discreteLegend = "DiscreteLegend ";
                    // Each measure gets one BarChart statement. Only the first is marked
                    // primary=true, so it defines the axes that the other bars overlay.
                    for (i = 0; i < x_measures.Elements().Count(); i++)
                    {
                        if (i == 0)
                        {
                            primaryval = "primary=true";
                        }
                        else
                        {
                            primaryval = "";
                        }

                        // The position grows by barwidth for each bar. For example, 4 measures
                        // give -0.3, -0.1, 0.1 and 0.3. The value goes into discreteoffset=, while
                        // the variable named discreteoffset is written as barwidth=.
                        double barlocation = barcenter + barwidth * i;
                        string barloc = barlocation.ToString(System.Globalization.CultureInfo.InvariantCulture);

                        string subgs = "";
                        if (x_sortColumns.Elements().Count() > 1)
                        {
                            subgs = string.Format(" group={0}", x_sortColumns.Elements().ElementAt(1).Attribute("colName").Value);
                        }

                        // Every bar shares the first sort column as X, and uses the second sort
                        // column as group when present. Each bar is named VBar0, VBar1 and so on
                        // so the legend can refer to it.
                        line += string.Format("BarChart X={0} Y={1} / {2} discreteoffset={3} barwidth={4} STAT={5}{6} name='VBar{7}';\n", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(i).Attribute("colName").Value, primaryval, barloc, discreteoffset.ToString(System.Globalization.CultureInfo.InvariantCulture), chartStatistic, subgs, i.ToString());
                        // The legend lists every named bar. For example, three measures give
                        // "DiscreteLegend 'VBar0' 'VBar1' 'VBar2' ;".
                        discreteLegend += string.Format("'VBar{0}' ", i.ToString());
                    }

                    discreteLegend += ";";

                    // Order matters: plot statements and legend, then the closing template
                    // statements, then PROC SGRender, which uses the template just defined.
                    b.Append(line);
                    b.Append(discreteLegend);
                    b.Append(string.Format("endlayout;\nendgraph;\nend;\n"));
                    b.Append(st);
                    if (!byvar.Equals(""))
                    {
                        b.Append(string.Format("BY {0};\n", byvar));
                    }
                    break;
                case "PIE_SIMPLE":
                case "PIE_BYGROUP":

                    byvar = "";
                    // The pie case uses the same rule as the bar case: more than two sort columns
                    // mean a sort step with the columns from index 2 on as BY variables.
                    if (x_sortColumns.Elements().Count() > 2)
                    {
                        for (i = 0; i < x_sortColumns.Elements().Count(); i++)
                        {
                            if (i >= 2)
                                byvar += x_sortColumns.Elements().ElementAt(i).Attribute("colName").Value + " ";
                        }
                        analysisVar = GetProcSortCode("", x_sortColumns, x_measures, byvar, libref, datasetName, datainfo.password);
                        datainfo.password = "";
                        st = string.Format("PROC SGRender Data=WORK.tempSorted template=piechart;\n");
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(datainfo.password))
                        {
                            string tmpText = string.Format("{0}(pw={1})", datasetName, datainfo.password);
                            st = string.Format("PROC SGRender Data={0}.{1} template=piechart;\n", libref, tmpText);
                        }
                        else
                        {
                            st = string.Format("PROC SGRender Data={0}.{1} template=piechart;\n", libref, datasetName);
                        }
                    }

                    if (!includeTitle.Equals(""))
                    {
                        StringBuilder tb = new StringBuilder();
                        TaskUtilities.GetTitlesOrFootnotes(includeTitle, ref tb);
                        b.AppendLine(tb.ToString());
                    }

                    b.Append(analysisVar);
                    // The piechart template uses a region layout, which holds the pie statements
                    // below.
                    st2 = string.Format("proc template;\ndefine statgraph piechart;\nbegingraph;\nlayout region;\n");
                    b.Append(st2);
                    // Each measure adds a PieChart statement with the first sort column as
                    // category and the second, if present, as group, all inside the same template.
                    for (i = 0; i < x_measures.Elements().Count(); i++)
                    {
                        string gpsplot = "";
                        if (x_sortColumns.Elements().Count() > 1)
                        {
                            gpsplot = string.Format(" group={0}", x_sortColumns.Elements().ElementAt(1).Attribute("colName").Value);
                        }
                        line += string.Format("PieChart category={0} response={1} / STAT={2}{3};\n", x_sortColumns.Elements().ElementAt(0).Attribute("colName").Value, x_measures.Elements().ElementAt(i).Attribute("colName").Value, chartStatistic, gpsplot);
                    }

                    b.Append(line);
                    b.Append(string.Format("endlayout;\nendgraph;\nend;\n"));
                    b.Append(st);

                    if (!byvar.Equals(""))
                    {
                        b.Append(string.Format("BY {0};\n", byvar));
                    }
                    break;
            }

            // Closes the procedure for both cases. For unknown chart types this is the only
            // statement between setup and cleanup.
            b.Append("QUIT; RUN;\n");
            string lineCleanCode = datainfo.GetDataCleanupCode(true);
            if (!string.IsNullOrEmpty(lineCleanCode))
            {
                b.AppendLine();
                b.AppendLine(lineCleanCode);
                b.AppendLine();
            }
            b.AppendLine(TaskUtilities.GetEpilogCode());

            return b.ToString();
        }

        /// <summary>
        /// Builds the PROC SORT step that writes WORK.tempSorted. The step keeps the time variable,
        /// every sorted column and every measure, and sorts by byList. All callers then read
        /// WORK.tempSorted, so it must come before their chart procedure in the program.
        /// </summary>
        private static string GetProcSortCode(string timeVar, XElement xsortedcolumns, XElement xmeasures, string byList, string libref, string datasetName, string password)
        {
            // The KEEP list starts with timeVar and adds each column after a space. For example,
            // time Date, columns Region and Year, and measure Sales give "Date Region Year Sales".
            // An empty timeVar leaves a leading space.
            string sortvars = timeVar;
            string sorting="";

            for(int i=0;i<xsortedcolumns.Elements().Count();i++)
            {
                sortvars+=" ";
                sortvars+=xsortedcolumns.Elements().ElementAt(i).Attribute("colName").Value;
            }

            for(int i=0;i<xmeasures.Elements().Count();i++)
            {
                sortvars=sortvars + " " + xmeasures.Elements().ElementAt(i).Attribute("colName").Value;
            }

            // The password becomes a pw= option placed before KEEP= inside the same dataset option
            // parentheses. With no password, only KEEP= appears.
            string pwdvalue = "";
            if (!String.IsNullOrEmpty(password))
            {
                pwdvalue = string.Format("pw={0} ", password);
            }

            // For example, library LIB, dataset SALES, no password, keep " Region Sales" and
            // byList "Region " give "PROC SORT Data=LIB.SALES (KEEP=  Region Sales)
            // OUT=WORK.tempSorted;" followed by "BY Region ;".
            sorting = string.Format("PROC SORT Data={0}.{1} ({2}KEEP= {3}) OUT=WORK.tempSorted;\nBY {4};\n", libref,datasetName, pwdvalue, sortvars,byList);            

            return sorting;
        }
    }
}
