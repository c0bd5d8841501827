/*
 * Answers dataset queries written as XML strings with XML replies, in two styles. GetModelExt and
 * GetValuesExt read server and source names, join them as "server.source", and wrap a payload from
 * GetModelPayload or GetValuesPayload in a directRequest element. Those payloads catch their own
 * exceptions and report them as status, exception and stacktrace elements. GetColumns, GetData and
 * GetValues find a Dataset from either an Sbip element or a Source element whose Type attribute
 * picks the lookup. They then build or load a result element and copy request identifiers such as
 * Id, State and RequestId onto it. Every method here is private and static, and the only shared
 * state is the logger.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities;
using Newtonsoft;
using Newtonsoft.Json;
using log4net;
using GARRETRA.EC.Data;
using GARRETRA.EC.Data.Model;
using System.Collections.Generic;
using System.Text;
using System.Linq;


namespace GARRETRA.EC.Task.Responders
{
	/// <summary>
	/// Provides methods for obtaining information on GARRETRA Data
	/// </summary>
	static class GARRETRAData
	{
		/// <summary>
		/// One logger for the whole class, used for Debug entry and exit traces and one Info
		/// message when a column lookup misses.
		/// </summary>
		private static readonly ILog s_Logger = LogManager.GetLogger("GARRETRA.EC.Task.Responders.GARRETRAData");

        /// <summary>
        /// Defaults used only by GetValues(string) when the request leaves out the Rows or Columns
        /// Index and Limit attributes. Both indexes start at 1.
        /// </summary>
        private const int DEFAULT_INDEX = 1;
        private const int DEFAULT_LIMIT = 100;
        private const int DEFAULT_COLUMN_INDEX = 1;
        private const int DEFAULT_COLUMN_LIMIT = 10;


		#region	Private Methods

        /// <summary>
        /// Builds the model request. A missing server or source element leaves that part empty, so
        /// server "S1" with no source gives the source string "S1." and neither gives ".". Parse or
        /// unescape failures are not caught here and reach the caller.
        /// </summary>
        private static string GetModelExt(string request)
        {
            s_Logger.DebugFormat("GetModelExt Entered. request =\r\n{0}", request);

            // Only the two Ext methods pass the request through Util.UnescapeXML before parsing.
            // GetColumns, GetData and GetValues parse the raw string directly.
            request = Util.UnescapeXML(request);
            // parse request
            XElement xRequest = XElement.Load(new StringReader(request));
            string server = string.Empty;
            string source = string.Empty;
            XElement xServer = xRequest.Element("server");
            if (xServer != null)
            {
                server = xServer.Value;
            }
            XElement xSource = xRequest.Element("source");
            if (xSource != null)
            {
                source = xSource.Value;
            }

            // build directRequest document          
            XElement xDirectRequest = new XElement("directRequest");
            // The functionName element is added before the payload, so it is always the first
            // child of directRequest.
            XElement xFunctionName = new XElement("functionName", "GetModelExt");

            // get values to populate payload 
            XElement xPayload = GetModelPayload(String.Format("{0}.{1}", server, source));

            // add payload children
            xDirectRequest.Add(xFunctionName);
            xDirectRequest.Add(xPayload);

            s_Logger.Debug("GetValuesExt Exited");
            return xDirectRequest.ToString();
        }

        /// <summary>
        /// Same flow as GetModelExt, with three extra numeric fields. index is not used for lookup
        /// and is only echoed into the payload. start and end set the row window. A non-numeric
        /// value makes Convert.ToInt32 throw a FormatException, which this method does not catch.
        /// </summary>
        private static string GetValuesExt(string request)
        {
            s_Logger.DebugFormat("GetValuesExt Entered. request =\r\n{0}", request);

            request = Util.UnescapeXML(request);
            // parse request
            XElement xRequest = XElement.Load(new StringReader(request));
            int index = 0;
            string server = string.Empty;
            string source = string.Empty;
            int start = 0;
            int end = 0;
            XElement xIndex = xRequest.Element("index");
            if (xIndex != null)
            {
                index = Convert.ToInt32(xIndex.Value);
            }
            XElement xServer = xRequest.Element("server");
            if (xServer != null)
            {
                server = xServer.Value;
            }
            XElement xSource = xRequest.Element("source");
            if (xSource != null)
            {
                source = xSource.Value;
            }
            XElement xStart = xRequest.Element("start");
            if (xStart != null)
            {
                // The incoming start counts from 1, and DataReader.Read takes an offset counting
                // from 0. For example, start 1 and end 10 become offset 0 and a count of 10 (end -
                // start) in GetValuesPayload. A missing start stays 0 and is not shifted.
                start = Convert.ToInt32(xStart.Value) - 1; // adapt start index
            }
            XElement xEnd = xRequest.Element("end");
            if (xEnd != null)
            {
                end = Convert.ToInt32(xEnd.Value);
            }
            
            // build directRequest document          
            XElement xDirectRequest = new XElement("directRequest");
            XElement xFunctionName = new XElement("functionName", "GetValuesExt");

            // get values to populate payload 
            XElement xPayload = GetValuesPayload(index, start, end, String.Format("{0}.{1}", server, source));

            // add payload children
            xDirectRequest.Add(xFunctionName);
            xDirectRequest.Add(xPayload);

            s_Logger.Debug("GetValuesExt Exited");
            return xDirectRequest.ToString();
        }

        /// <summary>
        /// Always returns a payload. It holds index first, then either status "success" and a page
        /// of JSON text, or status "error" with the exception message and stack trace. Exceptions
        /// from DataReader are never rethrown.
        /// </summary>
        private static XElement GetValuesPayload(int index, int start, int end, string source)
        {
            // Retrieve Rows
            XElement xPayload = new XElement("payload");
            XElement xIndex = new XElement("index", index);
            xPayload.Add(xIndex);

            // The reader is created outside both try blocks, so a failing constructor propagates
            // out of this method. Once it exists, the outer finally closes it on both the success
            // path and the error path.
            DataReader dr = new DataReader(source);
            try
            {
                try
                {
                    dr.Open();
                    // The second argument is a row count, not an end position. With start 4 and
                    // end 9 it reads 5 rows starting at offset 4.
                    dr.Read(start, end - start);

                    StringWriter sw = new StringWriter();
                    JsonTextWriter jw = new JsonTextWriter(sw);

                    // The page is an array of rows, each an array of cell texts in Items order,
                    // such as [["a","b"],["c","d"]]. If there are no rows the page is "[]".
                    IList<IDataRow> rows = dr.GetValues();
                    jw.WriteStartArray();
                    foreach (IDataRow row in rows)
                    {
                        jw.WriteStartArray();
                        foreach (IDataCell cell in row.Items)
                        {
                            jw.WriteValue(cell.Text);
                        }
                        jw.WriteEndArray();
                    }
                    jw.WriteEndArray();
                    jw.Flush();

                    // The JSON is stored as the text content of the page element, so XML escapes
                    // any markup characters in it. The receiver reads it back as a string.
                    string rowsAsJson = sw.GetStringBuilder().ToString();
                    XElement xStatus = new XElement("status", "success");
                    xPayload.Add(xStatus);
                    XElement xPage = new XElement("page", rowsAsJson);
                    xPayload.Add(xPage);
                }
                catch (Exception ex)
                {
                    // Errors go in the payload with no status "success", so the caller still
                    // returns a normal directRequest and the receiver must check status.
                    XElement xStatus = new XElement("status", "error");
                    XElement xException = new XElement("exception", ex.Message);
                    XElement xStacktrace = new XElement("stacktrace", ex.StackTrace);
                    xPayload.Add(xStatus);
                    xPayload.Add(xException);
                    xPayload.Add(xStacktrace);
                }
            }
            finally
            {
                dr.Close();
            }
            return xPayload;
        }

        /// <summary>
        /// Opens a DataProvider on the joined "server.source" name and reads the row count from
        /// Properties.Nlobs. After Populate it builds two array literals over dp.Columns: fields,
        /// giving each name and type, and columns, giving a grid column description. Failures
        /// become status "error" elements in the same way as in GetValuesPayload.
        /// </summary>
        private static XElement GetModelPayload(string source)
        {
            // Retrieve DataSource
            XElement xPayload = new XElement("payload");
            
            DataSource dataSource = null;
            DataProvider dp = null;
            
            try
            {
                dataSource = new DataSource(source);
                // The provider must be opened before Properties is read, and populated before
                // Columns is walked.
                dp = new DataProvider(dataSource,1000000,1000);
                dp.Open();

                // The count element is created here but added after status, so the success payload
                // order is status, count, fields, columns.
                XElement xCount = new XElement("count", dp.Properties.Nlobs);

                // Retrieve columns
                dp.Populate();

                StringBuilder sbFields = new StringBuilder();
                StringBuilder sbColumns = new StringBuilder();

                sbFields.Append("[");
                sbColumns.Append("[");

                foreach (IDataColumn column in dp.Columns)
                {
                    // Every field is declared as "string", whatever the column's actual type.
                    string dataType = "string";
                    sbFields.Append("{");
                    sbColumns.Append("{");

                    // Keys are written unquoted, so the fields and columns text is JavaScript
                    // literal syntax and not strict JSON. A consumer needs a lenient parser.
                    sbFields.AppendFormat("name: \"{0}\", type: \"{1}\"", column.Name, dataType);
                    // The column with Index 0 gets flex 1 and minWidth 100 so it stretches. All
                    // other columns get a fixed width of 100. The header text is the Label, or the
                    // Name when the Label is null or empty.
                    if (column.Index == 0)
                    {
                        sbColumns.AppendFormat("text: \"{0}\", dataIndex: \"{1}\", minWidth: 100, flex: 1, sortable: true", !String.IsNullOrEmpty(column.Label) ? column.Label : column.Name, column.Name);
                    }
                    else
                    {
                        sbColumns.AppendFormat("text: \"{0}\", dataIndex: \"{1}\", width: 100, sortable: true", !String.IsNullOrEmpty(column.Label) ? column.Label : column.Name, column.Name);
                    }
                    sbFields.Append("}");
                    sbColumns.Append("}");

                    // A comma is written after every column except the one whose Index equals
                    // Count - 1. With three columns at Index 0, 1 and 2, only the first two are
                    // followed by a comma. This relies on Index matching the column's position.
                    if (column.Index < dp.Columns.Count - 1)
                    {
                        sbFields.Append(",");
                        sbColumns.Append(",");
                    }
                }

                sbFields.Append("]");
                sbColumns.Append("]");

                XElement xFields = new XElement("fields", sbFields.ToString());
                XElement xColumns = new XElement("columns", sbColumns.ToString());

                XElement xStatus = new XElement("status", "success");
                xPayload.Add(xStatus);

                xPayload.Add(xCount);
                xPayload.Add(xFields);
                xPayload.Add(xColumns);
            }
            catch (Exception ex)
            {
                // The stack trace is sent to the receiver along with the message.
                XElement xStatus = new XElement("status", "error");
                XElement xException = new XElement("exception", ex.Message);
                XElement xStacktrace = new XElement("stacktrace", ex.StackTrace);
                xPayload.Add(xStatus);
                xPayload.Add(xException);
                xPayload.Add(xStacktrace);
            }
            finally
            {
                // dp is still null if the DataSource or DataProvider constructor threw, so Close
                // is only called on a provider that was created.
                if (dp != null)
                    dp.Close();
            }

            return xPayload;
        }

        /// <summary>
        /// Reads the optional Id attribute as RequestId, finds the dataset, and adds the
        /// GetColumns(Dataset) element as the document root with echoed attributes. If the request
        /// has neither Sbip nor Source, or its Source Type is "procedure" or unknown, the document
        /// gets no root. Because XDocument.ToString leaves out the declaration, the result is then
        /// an empty string.
        /// </summary>
        private static string GetColumns(string request)
        {
            s_Logger.DebugFormat("GetColumns Entered. request =\r\n{0}", request);

            XElement xRequest = XElement.Load(new StringReader(request));
            string directoryName = null;
            string serverName = null;
            string libraryName = null;
            string datasetName = null;
            string id = null;
            string state = null;
            bool userLibrary = false;
            Dataset dataset = null;
            // A new declaration is created here, but ToString never writes it out.
            XDocument xResponse = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));

            string requestId = null;
            XAttribute prmRequestId = xRequest.Attribute("Id");
            if (prmRequestId != null)
            {
                requestId = prmRequestId.Value;
            }

            // get the dataset for the directory (WorkspaceServer) id/name provided
            if (xRequest.Element("Sbip") != null)
            {
                // An Sbip element takes precedence. The Source element is only read when Sbip is
                // absent.
                directoryName = xRequest.Element("Sbip").Value;
                dataset = DataUtilities.GetDataset(directoryName);
                XElement xColumns = GetColumns(dataset);

                if (requestId != null)
                    xColumns.Add(new XAttribute("RequestId", requestId));
                // userLibrary is always false on the Sbip path.
                xColumns.Add(new XAttribute("UserLibrary", userLibrary));
                if (!String.IsNullOrEmpty(directoryName))
                    xColumns.Add(new XAttribute("Sbip", directoryName));
                xResponse.Add(xColumns);
            }
            // or by the server (WorkspaceServerName) and dataset (library/dataset) name provided
            else if (xRequest.Element("Source") != null)
            {
                XElement xSource = xRequest.Element("Source");

                // The Type attribute is required. If it is missing, Attribute returns null and
                // reading Value throws a NullReferenceException.
                switch (xRequest.Element("Source").Attribute("Type").Value)
                {
                    case "sbip":
                        if (xSource.Attribute("Id") != null)
                            id = xSource.Attribute("Id").Value;
                        if (xSource.Attribute("State") != null)
                            state = xSource.Attribute("State").Value;
                        // Location is required for the "sbip" type, and Id and State are optional.
                        directoryName = xSource.Attribute("Location").Value;
                        dataset = DataUtilities.GetDataset(directoryName);

                        XElement xColumns = GetColumns(dataset);

                        if (requestId != null)
                            xColumns.Add(new XAttribute("RequestId", requestId));
                        if (id != null)
                            xColumns.Add(new XAttribute("Id", id));
                        if (state != null)
                            xColumns.Add(new XAttribute("State", state));
                        xColumns.Add(new XAttribute("UserLibrary", userLibrary));
                        if (!String.IsNullOrEmpty(directoryName))
                            xColumns.Add(new XAttribute("Sbip", directoryName));
                        xResponse.Add(xColumns);
                        break;
                    case "table":
                    case "view":
                    case "index":
                        // Server, Library and Name are required for all three types, even when
                        // UserLibrary is true and Library then goes unused.
                        serverName = xSource.Attribute("Server").Value;
                        libraryName = xSource.Attribute("Library").Value;
                        datasetName = xSource.Attribute("Name").Value;
                        if (xSource.Attribute("Id") != null)
                            id = xSource.Attribute("Id").Value;
                        if (xSource.Attribute("State") != null)
                            state = xSource.Attribute("State").Value;
                        if (xSource.Attribute("UserLibrary") != null)
                            userLibrary = Convert.ToBoolean(xSource.Attribute("UserLibrary").Value);

                        if(userLibrary)
                        {
                            // if the UserLibrary flag is set get the dataset from the remote server, using that users pooled connection
                            DirectoryService dsDirectory = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                            // The binding uses the broker from the session's DirectoryService. If
                            // that service is missing or of another type, the as cast yields null
                            // and Broker throws. The finally block disposes the binding whether or
                            // not the lookup succeeds.
                            ServerBinding binding = new ServerBinding(serverName, dsDirectory.Broker);
                            try
                            {
                                dataset =  binding.GetUserDataset(datasetName);
                                XElement xColumnsA = GetColumns(dataset);
                                if (requestId != null)
                                    xColumnsA.Add(new XAttribute("RequestId", requestId));
                                if (id != null)
                                    xColumnsA.Add(new XAttribute("Id", id));
                                if (state != null)
                                    xColumnsA.Add(new XAttribute("State", state));
                                xColumnsA.Add(new XAttribute("UserLibrary", userLibrary));
                                // directoryName is still null in the table, view and index branch,
                                // so no Sbip attribute is written here.
                                if (!String.IsNullOrEmpty(directoryName))
                                    xColumnsA.Add(new XAttribute("Sbip", directoryName));
                                xResponse.Add(xColumnsA);
                            }
                            finally
                            {
                                if (binding != null)
                                    binding.Dispose();
                            }
                        }
                        else
                        {
                            // Looks up the dataset by server, library and dataset name, without
                            // the user binding.
                            dataset = DataUtilities.GetDataset(serverName, libraryName, datasetName);

                            XElement xColumnsB = GetColumns(dataset);

                            if (id != null)
                                xColumnsB.Add(new XAttribute("Id", id));
                            if (state != null)
                                xColumnsB.Add(new XAttribute("State", state));
                            xColumnsB.Add(new XAttribute("UserLibrary", userLibrary));
                            if (!String.IsNullOrEmpty(directoryName))
                                xColumnsB.Add(new XAttribute("Sbip", directoryName));
                            xResponse.Add(xColumnsB);
                        }
                        break;
                    // "procedure" and any unknown type add nothing, which gives the empty result
                    // described above.
                    case "procedure":
                    default:
                        break;
                }
            }

            s_Logger.Debug("GetColumns Exited");
            return xResponse.ToString();
        }

        /// <summary>
        /// Describes one dataset. It writes Type ("table" for eType.Data, otherwise "view"), Name,
        /// Server, Libref and Library, plus a Columns element with one Column child per dataset
        /// column. Dataset, Server and Library must be non-null, or the property reads throw.
        /// </summary>
        private static XElement GetColumns(Dataset dataset)
        {
            string name = dataset.Name;
            string serverName = dataset.Server.Name;
            string libraryName = dataset.Library.Name;
            string libraryRef = dataset.Library.Libref;
            string type = (dataset.Type == Dataset.eType.Data ? "table" : "view");

            // Update the column information if no columns exist
            if (dataset.Columns.Count == 0)
                dataset.Update();
            s_Logger.DebugFormat(
                "GetColumns: {0}.{1} Columns={2}",
                dataset.Library.Libref, dataset.Name, dataset.Columns.Count
            );
            XElement xColumnsResponse =
                new XElement("GetColumns",
                    new XAttribute("Type", type),
                    new XAttribute("Name", name),
                    new XAttribute("Server", serverName),
                    new XAttribute("Libref", libraryRef),
                    new XAttribute("Library", libraryName),
                new XElement("Columns",
                    (from col in dataset.Columns.Cast<Column>()
                     select new XElement("Column",
                        new XAttribute("Name", ((Base)col).Name),
                        new XAttribute("Label", col.Label),
                        new XAttribute("DataType", col.DataType),
                        new XAttribute("Informat", col.Informat),
                        new XAttribute("Format", col.Format),
                        new XAttribute("Length", col.Length),
                        new XAttribute("VarNum", col.VarNum),
                        new XAttribute("SortedBy", col.SortedBy)
                    )
                ))
            );
            return xColumnsResponse;
        }

        /// <summary>
        /// Finds the dataset the same way as GetColumns(string). It fetches rows with
        /// DataUtilities.GetValues and the Rows count, parses the returned XML, and adds echo
        /// attributes to its GetData root. Unlike GetColumns(string), a request with neither Sbip
        /// nor Source throws an ArgumentException. A "procedure" or unknown Source type returns an
        /// empty string.
        /// </summary>
        private static string GetData(string request)
        {
            s_Logger.DebugFormat("GetData Entered. request={0}", request);
            XDocument xResponse = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            // The same fixed value, -1, is passed as the third argument of every
            // DataUtilities.GetValues call in this method.
            int count = -1;

            // Parse request           
            XElement xRequest = XElement.Load(new StringReader(request));
            bool userLibrary = false;
            string id = null;
            string state = null;
            string requestId = null;

            XAttribute prmRequestId = xRequest.Attribute("Id");
            if (prmRequestId != null)
            {
                requestId = prmRequestId.Value;
            }

            // Get the dataset for the directory (WorkspaceServer) id/name provided
            if (xRequest.Element("Sbip") != null)
            {
                string directoryName = xRequest.Element("Sbip").Value;
                Dataset dataset = DataUtilities.GetDataset(directoryName);

                // The Rows element's text is read as an integer by the explicit XElement
                // conversion. A missing Rows element throws an ArgumentNullException, and
                // non-numeric text throws a FormatException. GetValues(string), by contrast, reads
                // Index and Limit attributes from Rows.
                xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(dataset, (int)xRequest.Element("Rows"), count, null)));
                // The XML returned by DataUtilities.GetValues must have a GetData root, or xData
                // is null and the Add calls throw.
                XElement xData = xResponse.Element("GetData");
                if (requestId != null)
                    xData.Add(new XAttribute("RequestId", requestId));
                xData.Add(new XAttribute("Type", (dataset.Type == Dataset.eType.Data ? "table" : "view")));
                xData.Add(new XAttribute("Sbip", directoryName));
                xData.Add(new XAttribute("UserLibrary", userLibrary));
            }
            // Or by the server (WorkspaceServerName) and dataset (library/dataset) name provided
            else if (xRequest.Element("Source") != null)
            {
                XElement xSource = xRequest.Element("Source");

                // Source Type follows the same rules as in GetColumns(string): it is required, and
                // "procedure" or unknown values yield an empty result.
                switch (xRequest.Element("Source").Attribute("Type").Value)
                {
                    case "sbip":
                        string directoryName = xSource.Attribute("Location").Value;
                        if (xSource.Attribute("Id") != null)
                            id = xSource.Attribute("Id").Value;
                        if (xSource.Attribute("State") != null)
                            state = xSource.Attribute("State").Value;

                        Dataset datasetA = DataUtilities.GetDataset(directoryName);
                        xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(datasetA, (int)xRequest.Element("Rows"), count, null)));
                        XElement xDataA = xResponse.Element("GetData");
                        if (requestId != null)
                            xDataA.Add(new XAttribute("RequestId", requestId));
                        xDataA.Add(new XAttribute("Type", (datasetA.Type == Dataset.eType.Data ? "table" : "view")));
                        if (id != null)
                            xDataA.Add(new XAttribute("Id", id));
                        if (state != null)
                            xDataA.Add(new XAttribute("State", state));
                        xDataA.Add(new XAttribute("UserLibrary", userLibrary));
                        xDataA.Add(new XAttribute("Sbip", directoryName));
                        break;
                    case "table":
                    case "view":
                    case "index":
                        if (xSource.Attribute("Id") != null)
                            id = xSource.Attribute("Id").Value;
                        if (xSource.Attribute("State") != null)
                            state = xSource.Attribute("State").Value;
                        if (xSource.Attribute("UserLibrary") != null)
                            userLibrary = Convert.ToBoolean(xSource.Attribute("UserLibrary").Value);

                        if(userLibrary)
                        {
                            DirectoryService dsDirectory = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                            // Server and Name are required, and Library is not read in the user
                            // library path. The binding is disposed in finally even if
                            // GetUserDataset or parsing throws.
                            ServerBinding binding = new ServerBinding(xSource.Attribute("Server").Value, dsDirectory.Broker);
                            try
                            {
                                Dataset datasetB = binding.GetUserDataset(xSource.Attribute("Name").Value);
                                xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(datasetB, (int)xRequest.Element("Rows"), count, null)));
                                XElement xDataB = xResponse.Element("GetData");
                                if (requestId != null)
                                    xDataB.Add(new XAttribute("RequestId", requestId));
                                if (id != null)
                                    xDataB.Add(new XAttribute("Id", id));
                                if (state != null)
                                    xDataB.Add(new XAttribute("State", state));
                                // Neither user library nor plain table results carry an Sbip
                                // attribute. Only the two sbip paths add one.
                                xDataB.Add(new XAttribute("UserLibrary", userLibrary));
                                xDataB.Add(new XAttribute("Type", (datasetB.Type == Dataset.eType.Data ? "table" : "view")));
                            }
                            finally
                            {
                                if (binding != null)
                                    binding.Dispose();
                            }
                        }
                        else
                        {
                            // Server, Library and Name attributes are all required. A missing one
                            // throws a NullReferenceException on .Value.
                            Dataset datasetC = DataUtilities.GetDataset(xSource.Attribute("Server").Value, xSource.Attribute("Library").Value, xSource.Attribute("Name").Value);
                            xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(datasetC, (int)xRequest.Element("Rows"), count, null)));
                            XElement xDataC = xResponse.Element("GetData");
                            if (requestId != null)
                                xDataC.Add(new XAttribute("RequestId", requestId));
                            if (id != null)
                                xDataC.Add(new XAttribute("Id", id));
                            if (state != null)
                                xDataC.Add(new XAttribute("State", state));
                            xDataC.Add(new XAttribute("UserLibrary", userLibrary));
                            xDataC.Add(new XAttribute("Type", (datasetC.Type == Dataset.eType.Data ? "table" : "view")));
                        }
                        break;
                    case "procedure":
                    default:
                        break;
                }
            }
            else
            {
                // Thrown only when the request has neither an Sbip nor a Source element.
                string exceptionMessage = "Invalid data request";
                throw new ArgumentException(exceptionMessage, "request");
            }
 
            s_Logger.Debug("GetData Exited");
            return xResponse.ToString();
        }

        /// <summary>
        /// Chooses a window of column names by VarNum, from index up to index + limit - 1, capped
        /// at the number of columns. With 25 columns, index 11 and limit 10 give VarNums 11 to 20,
        /// and index 21 gives 21 to 25. A limit of 0 returns null, so the caller passes null
        /// columns on to DataUtilities.GetValues.
        /// </summary>
        private static ICollection GetColumns(Dataset dataset, int index, int limit)
        {
            ArrayList columns = new ArrayList();

            if (limit == 0)
                return null;

            // Retrieve the dictionary of column names keyed by varnum
            Collection propColumns = dataset.Columns;
            Dictionary<int, string> colNames = new Dictionary<int, string>();
            foreach (Column column in propColumns)
            {
                // Two columns with the same VarNum make Dictionary.Add throw an ArgumentException.
                colNames.Add(column.VarNum, column.Name);
            }

            // The cap is the column count, not the highest VarNum. If VarNums are not 1 to Count,
            // keys above Count are never reached and gaps are only logged.
            int maxIndex = Math.Min(colNames.Count, limit + index - 1);
            for (int i = index; i <= maxIndex; i++)
            {
                if (colNames.ContainsKey(i))
                {
                    string s = colNames[i];
                    // A missing key or a null name is skipped, so the list can be shorter than
                    // limit.
                    if (s != null) columns.Add(s);
                }
                else
                {
                    s_Logger.Info("GetColumns does not contain specified key");
                }
            }

            return columns;
        }

        /// <summary>
        /// Reads a row window and a column window from the request, then finds the dataset as
        /// GetData does. It calls DataUtilities.GetValues with the row index, row limit and column
        /// list, and adds the windows back as attributes on the GetValues root. Rows Index and
        /// Limit default to 1 and 100, and Columns Index and Limit default to 1 and 10. Non-numeric
        /// values throw a FormatException.
        /// </summary>
        private static string GetValues(string request)
        {
            s_Logger.DebugFormat("GetValues Entered. request={0}", request);

            XDocument xResponse = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));

            // Parse request
            XElement xRequest = XElement.Load(new StringReader(request));
            bool userLibrary = false;
            string id = null;
            string state = null;
            int index = DEFAULT_INDEX; // 1 default index
            int limit = DEFAULT_LIMIT; // 100 default limit
            int columnIndex = DEFAULT_COLUMN_INDEX; // 1 default column index
            int columnLimit = DEFAULT_COLUMN_LIMIT; // 10 default column limit
            string requestId = null;
            XAttribute prmRequestId = xRequest.Attribute("Id");
            if (prmRequestId != null)
            {
                requestId = prmRequestId.Value;
            }

            // Get the rows count to retrieve
            if (xRequest.Element("Rows") != null)
            {
                XAttribute prmIndex = xRequest.Element("Rows").Attribute("Index");
                if (prmIndex != null) index = Convert.ToInt32(prmIndex.Value);
                XAttribute prmLimit = xRequest.Element("Rows").Attribute("Limit");
                if (prmLimit != null) limit = Convert.ToInt32(prmLimit.Value);
            }

            // Build a list of column names
            ICollection columns = null;
            if (xRequest.Element("Columns") != null)
            {
                XAttribute colIndex = xRequest.Element("Columns").Attribute("Index");
                if (colIndex != null)
                    columnIndex = Convert.ToInt32(colIndex.Value);

                XAttribute colLimit = xRequest.Element("Columns").Attribute("Limit");
                if (colLimit != null)
                    columnLimit = Convert.ToInt32(colLimit.Value);

                // Explicit Column names override the column window. ColumnIndex and ColumnLimit
                // are still echoed with their parsed or default values even though they were not
                // used.
                IEnumerable xCols = xRequest.Element("Columns").Elements("Column");
                ArrayList ar = new ArrayList();
                foreach (XElement xCol in xCols)
                {
                    ar.Add(xCol.Value);
                }

                // An empty Columns element, or one with only Index and Limit, leaves columns null
                // so the window decides later.
                if (ar.Count > 0)
                {
                    columns = ar;
                }
            }

            // Get the dataset the values are to be retrieved from
            // by the directory (WorkspaceServer) id/name provided
            if (xRequest.Element("Sbip") != null)
            {
                string directoryName = xRequest.Element("Sbip").Value;
                Dataset dataset = DataUtilities.GetDataset(directoryName);

                // The window is applied only when the request named no columns. For example, if no
                // Columns element is sent, the defaults select VarNums 1 to 10.
                if (columns == null)
                    columns = GetColumns(dataset, columnIndex, columnLimit);

                xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(dataset, index, limit, columns)));
                // The XML from DataUtilities.GetValues must have a GetValues root, or the Add
                // calls below throw.
                XElement xData = xResponse.Element("GetValues");
                if (requestId != null)
                    xData.Add(new XAttribute("RequestId", requestId));
                xData.Add(new XAttribute("Type", (dataset.Type == Dataset.eType.Data ? "table" : "view")));
                xData.Add(new XAttribute("Sbip", directoryName));
                xData.Add(new XAttribute("UserLibrary", userLibrary));
                xData.Add(new XAttribute("RowIndex", index));
                xData.Add(new XAttribute("RowLimit", limit));
                xData.Add(new XAttribute("ColumnIndex", columnIndex));
                xData.Add(new XAttribute("ColumnLimit", columnLimit));
            }
            // Or by the server (WorkspaceServerName) and dataset (library/dataset) name provided
            else if (xRequest.Element("Source") != null)
            {
                XElement xSource = xRequest.Element("Source");
                // Stays empty outside the "sbip" case and is only written as an attribute in that
                // case.
                string directoryName = String.Empty;

                // As in the other lookups, Type is required, and "procedure" or unknown values
                // leave the document without a root, so the result is an empty string.
                switch (xSource.Attribute("Type").Value)
                {
                    case "sbip":
                        directoryName = xSource.Attribute("Location").Value;

                        if (xSource.Attribute("Id") != null)
                            id = xSource.Attribute("Id").Value;
                        if (xSource.Attribute("State") != null)
                            state = xSource.Attribute("State").Value;

                        Dataset datasetA = DataUtilities.GetDataset(directoryName);

                        if (columns == null)
                            columns = GetColumns(datasetA, columnIndex, columnLimit);

                        xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(datasetA, index, limit, columns)));
                        XElement xDataA = xResponse.Element("GetValues");
                        if (requestId != null)
                            xDataA.Add(new XAttribute("RequestId", requestId));
                        xDataA.Add(new XAttribute("Type", (datasetA.Type == Dataset.eType.Data ? "table" : "view")));
                        if (id != null)
                            xDataA.Add(new XAttribute("Id", id));
                        if (state != null)
                            xDataA.Add(new XAttribute("State", state));
                        xDataA.Add(new XAttribute("UserLibrary", userLibrary));
                        xDataA.Add(new XAttribute("Sbip", directoryName));
                        xDataA.Add(new XAttribute("RowIndex", index));
                        xDataA.Add(new XAttribute("RowLimit", limit));
                        xDataA.Add(new XAttribute("ColumnIndex", columnIndex));
                        xDataA.Add(new XAttribute("ColumnLimit", columnLimit));
                        break;
                    case "table":
                    case "view":
                    case "index":
                        if (xSource.Attribute("Id") != null)
                            id = xSource.Attribute("Id").Value;
                        if (xSource.Attribute("State") != null)
                            state = xSource.Attribute("State").Value;
                        if (xSource.Attribute("UserLibrary") != null)
                            userLibrary = Convert.ToBoolean(xSource.Attribute("UserLibrary").Value);

                        if(userLibrary)
                        {
                            DirectoryService dsDirectory = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
                            // The binding is disposed in finally. The column window is computed
                            // against the user dataset because it depends on that dataset's
                            // VarNums.
                            ServerBinding binding = new ServerBinding(xSource.Attribute("Server").Value, dsDirectory.Broker);
                            try
                            {
                                Dataset datasetB = binding.GetUserDataset(xSource.Attribute("Name").Value);

                                if (columns == null)
                                    columns = GetColumns(datasetB, columnIndex, columnLimit);

                                xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(datasetB, index, limit, columns)));
                                XElement xDataB = xResponse.Element("GetValues");
                                if (requestId != null)
                                    xDataB.Add(new XAttribute("RequestId", requestId));
                                if (id != null)
                                    xDataB.Add(new XAttribute("Id", id));
                                if (state != null)
                                    xDataB.Add(new XAttribute("State", state));
                                xDataB.Add(new XAttribute("UserLibrary", userLibrary));
                                xDataB.Add(new XAttribute("Type", (datasetB.Type == Dataset.eType.Data ? "table" : "view")));
                                xDataB.Add(new XAttribute("RowIndex", index));
                                xDataB.Add(new XAttribute("RowLimit", limit));
                                xDataB.Add(new XAttribute("ColumnIndex", columnIndex));
                                xDataB.Add(new XAttribute("ColumnLimit", columnLimit));
                            }
                            finally
                            {
                                if (binding != null)
                                    binding.Dispose();
                            }
                        }
                        else
                        {
                            // Server, Library and Name attributes must all be present for this
                            // lookup.
                            Dataset datasetC = DataUtilities.GetDataset(xSource.Attribute("Server").Value, xSource.Attribute("Library").Value, xSource.Attribute("Name").Value);

                            if (columns == null)
                                columns = GetColumns(datasetC, columnIndex, columnLimit);

                            xResponse = XDocument.Load(new StringReader(DataUtilities.GetValues(datasetC, index, limit, columns)));
                            XElement xDataC = xResponse.Element("GetValues");
                            if (requestId != null)
                                xDataC.Add(new XAttribute("RequestId", requestId));
                            if (id != null)
                                xDataC.Add(new XAttribute("Id", id));
                            if (state != null)
                                xDataC.Add(new XAttribute("State", state));
                            xDataC.Add(new XAttribute("UserLibrary", userLibrary));
                            xDataC.Add(new XAttribute("Type", (datasetC.Type == Dataset.eType.Data ? "table" : "view")));
                            xDataC.Add(new XAttribute("RowIndex", index));
                            xDataC.Add(new XAttribute("RowLimit", limit));
                            xDataC.Add(new XAttribute("ColumnIndex", columnIndex));
                            xDataC.Add(new XAttribute("ColumnLimit", columnLimit));
                        }
                        break;
                    case "procedure":
                    default:
                        break;
                }
            }
            else
            {
                // Thrown only when the request has neither an Sbip nor a Source element. Bad
                // values inside those elements fail earlier or later with other exception types.
                string exceptionMessage = "Invalid data request";
                throw new ArgumentException(exceptionMessage, "request");
            }

            s_Logger.Debug("GetValues Exited");
            return xResponse.ToString();
        }

		#endregion
	}
}
