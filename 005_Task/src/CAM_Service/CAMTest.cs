/*
 * Builds job descriptions for a task runner, one collection of NameValueCollection entries per
 * request, where each entry names a processor (HTTP download, file upload or code run) and its
 * settings. BuoyData parses a Request XML and builds a whole chain of jobs at once, wiring later
 * jobs to earlier ones through "Dependencies" values that hold zero-based positions in the same
 * collection. The methods in the Buoys region each build a single step, taking paths from
 * Inputs/Input and Outputs/Output and generating a name when the output begins with "$". Code
 * templates are read from the "EG Projects" folder under the user's Documents and filled in by
 * string.Format, with prologue, ODS and epilog code added around the user code.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;

using GARRETRA.EC.Utilities;
using GARRETRA.EC.Task;
using System.Xml.Linq;

namespace GARRETRA.EC.Task.Producers
{
    /// <summary>
    /// Holds no fields or state: each method builds and returns a new collection on each call.
    /// </summary>
    static class CAMTest
    {
        /// <summary>
        /// Builds twelve jobs in a fixed order: 0 download, 1 upload, 2 import, 3–8 the six line
        /// plots, 9 wind direction, 10 wind and wave, 11 summary. Unlike the Buoys methods, the
        /// input is parsed directly, without Util.UnescapeXML.
        /// </summary>
        private static Collection<NameValueCollection> BuoyData(string inData)
        {
            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(inData));
            // The root must be named Request and have ID, Interval and Delay children; a missing
            // element makes Element return null, so the following .Value throws
            // NullReferenceException.
            XElement request = xdoc.Element("Request");

            string buoyId = request.Element("ID").Value;
            string interval = request.Element("Interval").Value;
            string delay = request.Element("Delay").Value;

            Collection<NameValueCollection> processInvocations = new Collection<NameValueCollection>();

            // Path.GetFileName keeps only the last path segment of the ID, so the file lands in
            // the session temp folder; ID "41001" gives BuoyData_41001.txt.
            string fileExportPath = Path.Combine(Util.CurrentSession.TempFolderPath, string.Format("BuoyData_{0}.txt", Path.GetFileName(buoyId)));

            TaskAPI api = new TaskAPI("GARRETRAApp");

            // Uses the same file name as the local export so the uploaded copy can be found by the
            // import step.
            string filePathAtServer = api.MakeServerPath(string.Format("BuoyData_{0}.txt", Path.GetFileName(buoyId)));

            NameValueCollection processArgs = new NameValueCollection();

            processArgs["Jobname"] = string.Format("{0} Data Acquisition", buoyId);
            processArgs["Processor"] = "HTTPGet";
            processArgs["QueueType"] = "Net";
            // The URL pattern comes from the CAMTEST_BUOYDATA_URL environment variable with {0}
            // replaced by the buoy ID; if the variable is unset, string.Format receives a null
            // format and throws ArgumentNullException.
            processArgs["URL"] = string.Format(Environment.GetEnvironmentVariable("CAMTEST_BUOYDATA_URL"), buoyId);
            processArgs["FilePath"] = fileExportPath;
            processArgs["Delay"] = delay;

            processInvocations.Add(processArgs);

            processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("{0} Data Upload", buoyId);
            processArgs["Processor"] = "GARRETRAFileUpload";
            processArgs["QueueType"] = "Net";
            // "0" is the index of the download entry above, so the upload waits for the local file
            // to exist.
            processArgs["Dependencies"] = "0";
            processArgs["LocalPath"] = fileExportPath;
            processArgs["RemotePath"] = filePathAtServer;
            processArgs["Server"] = "GARRETRAApp";
            processArgs["Mode"] = "text";
            processArgs["Delay"] = delay;

            processInvocations.Add(processArgs);

            // Import data into GARRETRA
            string libName = api.UserLibraryName;

            // Buoydata.garretra is filled as {0} library name, {1} server file path, {2} interval,
            // {3} delay; any literal braces in the template must be doubled or string.Format
            // throws FormatException.
            string code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "Buoydata.garretra"));
            string code2 = string.Format(code, libName, filePathAtServer, interval, delay);

            // Wrap code
            code2 = string.Format("{0}{1}{2}{3}", TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None),
                code2, TaskUtilities.GetEpilogCode());

            processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("{0} Data Import", buoyId);
            processArgs["Processor"] = "GARRETRACode";
            processArgs["QueueType"] = "Net";
            // Depends on index 1, the upload, so the import reads the file only after it is on the
            // server.
            processArgs["Dependencies"] = "1";
            processArgs["Server"] = "GARRETRAApp";
            processArgs["Code"] = code2;

            processInvocations.Add(processArgs);

            // Produce plots
            string[] vars = new string[] { "WindSpeed", "WindGust", "WaveHeight", "WavePeriod", "AirTemp", "WaterTemp" };
            // Parallel to vars and indexed by the same i, so both arrays must keep the same length
            // and order.
            string[] titles = new string[] { "Wind Speed", "Wind Gust", "Wave Height", "Wave Period", "Air Temperature", "Water Temperature" };
            // The template is read once and formatted once per variable, giving six jobs at
            // indices 3 through 8.
            code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "LinePlot.garretra"));
            for (int i = 0; i < vars.Length; i++)
            {
                // LinePlot.garretra placeholders: {0} prologue, {1} HTML ODS, {2} library, {3}
                // image name, {4} epilog, {5} variable, {6} title, {7} delay.
                code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                    libName, TaskUtilities.GetImageName(), TaskUtilities.GetEpilogCode(), vars[i], titles[i], delay);

                processArgs = new NameValueCollection();
                processArgs["Jobname"] = string.Format("{0} {1} Plot", buoyId, titles[i]);
                processArgs["Processor"] = "GARRETRACode";
                processArgs["QueueType"] = "Net";
                // Every plot depends only on the import at index 2, not on the other plots.
                processArgs["Dependencies"] = "2";
                processArgs["Server"] = "GARRETRAApp";
                processArgs["Code"] = code2;

                processInvocations.Add(processArgs);
            }

            // Other plots
            code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "Radar.garretra"));
            // Radar.garretra takes the same first five placeholders as LinePlot.garretra, with the
            // delay at {5}.
            code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                libName, TaskUtilities.GetImageName(), TaskUtilities.GetEpilogCode(), delay);

            processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("{0} Wind Direction", buoyId);
            processArgs["Processor"] = "GARRETRACode";
            processArgs["QueueType"] = "Net";
            // Placed at index 9, after the six line plots.
            processArgs["Dependencies"] = "2";
            processArgs["Server"] = "GARRETRAApp";
            processArgs["Code"] = code2;

            processInvocations.Add(processArgs);

            code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "LinePlot2.garretra"));
            code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                libName, TaskUtilities.GetImageName(), TaskUtilities.GetEpilogCode(), delay);

            processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("{0} Wind and Wave", buoyId);
            processArgs["Processor"] = "GARRETRACode";
            processArgs["QueueType"] = "Net";
            // Placed at index 10.
            processArgs["Dependencies"] = "2";
            processArgs["Server"] = "GARRETRAApp";
            processArgs["Code"] = code2;

            processInvocations.Add(processArgs);

            // Summary production
            code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "SummaryStats.garretra"));
            // SummaryStats.garretra has no image placeholder: {0} prologue, {1} HTML ODS, {2}
            // library, {3} epilog, {4} delay.
            code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                libName, TaskUtilities.GetEpilogCode(), delay);

            processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("{0} Summary", buoyId);
            processArgs["Processor"] = "GARRETRACode";
            processArgs["QueueType"] = "Net";
            // Lists indices 3 to 10, the eight plot jobs, so the summary runs after all of them;
            // adding or removing a job before this one shifts these indices and this list must be
            // changed to match.
            processArgs["Dependencies"] = "3,4,5,6,7,8,9,10";
            processArgs["Server"] = "GARRETRAApp";
            processArgs["Code"] = code2;

            processInvocations.Add(processArgs);

            return processInvocations;
        }

        /// <summary>
        /// Runs the code in the Request's Code element, wrapped with prologue, HTML ODS and epilog
        /// code. Input is passed through Util.UnescapeXML before parsing.
        /// </summary>
        private static Collection<NameValueCollection> FranTest(string inData)
        {
            inData = Util.UnescapeXML(inData);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(inData));
            XElement request = xdoc.Element("Request");

            string code = request.Element("Code").Value;
            code = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None) +
                code + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> processInvocations = new Collection<NameValueCollection>();

            // Create GARRETRA process to run code
            NameValueCollection processArgs;
            // The loop body runs once, so the collection holds a single entry; a higher bound
            // would add identical entries with the same job name.
            for (int i = 0; i < 1; i++)
            {
                processArgs = new NameValueCollection();
                processArgs["Jobname"] = "Fran's Sort";
                processArgs["Processor"] = "GARRETRACode";
                processArgs["Code"] = code;
                // Unlike the other jobs, this one is sent to the "GARRETRAPool" server and sets no
                // QueueType.
                processArgs["Server"] = "GARRETRAPool";
                processInvocations.Add(processArgs);
            }

            return processInvocations;
        }

        /// <summary>
        /// Treats inData as the code itself, not as XML, and applies no unescaping before wrapping
        /// it with prologue, HTML ODS and epilog code.
        /// </summary>
        private static Collection<NameValueCollection> RunGARRETRACodeTest(string inData)
        {
            string code = inData;

            code = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None) +
                code + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> processInvocations = new Collection<NameValueCollection>();

            // Create GARRETRA process to run code
            NameValueCollection processArgs;
                processArgs = new NameValueCollection();
                processArgs["Jobname"] = "RunGARRETRACode";
                processArgs["Processor"] = "GARRETRACode";
                processArgs["Code"] = code;
                // bool.TrueString gives the string "True", since NameValueCollection holds only
                // strings.
                processArgs["KeepCodeLog"] = bool.TrueString;
                processArgs["Server"] = "GARRETRAApp";
                processInvocations.Add(processArgs);

            return processInvocations;
        }

        #region Buoys

        /// <summary>
        /// Builds one download job from a Request with ID, Outputs/Output and Server elements. The
        /// output value is the local file path the download writes to.
        /// </summary>
        private static Collection<NameValueCollection> BuoyFetch(string xml)
        {
            xml = Util.UnescapeXML(xml);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(xml));
            XElement request = xdoc.Element("Request");

            string buoyId = request.Element("ID").Value;
            string datasetVar = request.Element("Outputs").Element("Output").Value;
            string server = request.Element("Server").Value;

            // An output beginning with "$" asks for a generated path, here BuoyData_<8-character
            // key>.txt in the session temp folder; any other value is used as the path as given.
            if (datasetVar.StartsWith("$", StringComparison.OrdinalIgnoreCase))
            {
                datasetVar = Path.Combine(Util.CurrentSession.TempFolderPath,
                string.Format("BuoyData_{0}.txt", Util.GetUniqueKey(8, false)));
            }

            NameValueCollection processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("Buoy {0} Data Acquisition", buoyId);
            processArgs["Processor"] = "HTTPGet";
            processArgs["URL"] = string.Format(Environment.GetEnvironmentVariable("CAMTEST_BUOYDATA_URL"), buoyId);
            processArgs["FilePath"] = datasetVar;
            
            return new Collection<NameValueCollection>() { processArgs };
        }

        /// <summary>
        /// Builds one upload job that copies the local file named in Inputs/Input to the named
        /// server in text mode.
        /// </summary>
        private static Collection<NameValueCollection> BuoyUpload(string xml)
        {
            xml = Util.UnescapeXML(xml);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(xml));
            XElement request = xdoc.Element("Request");

            string inFilePath = request.Element("Inputs").Element("Input").Value;
            string server = request.Element("Server").Value;
            string datasetVar = request.Element("Outputs").Element("Output").Value;

            // For a "$" output the remote path is generated by MakeServerPath on the requested
            // server, using the same BuoyData_<key>.txt pattern as BuoyFetch.
            if (datasetVar.StartsWith("$", StringComparison.OrdinalIgnoreCase))
            {
                TaskAPI api = new TaskAPI(server);
                datasetVar = api.MakeServerPath(string.Format("BuoyData_{0}.txt", Util.GetUniqueKey(8, false)));
            }

            NameValueCollection processArgs = new NameValueCollection();
            processArgs["Jobname"] = "Buoy Data Upload";
            processArgs["Processor"] = "GARRETRAFileUpload";
            processArgs["LocalPath"] = inFilePath;
            processArgs["RemotePath"] = datasetVar;
            processArgs["Server"] = server;
            processArgs["Mode"] = "text";

            return new Collection<NameValueCollection>() { processArgs };
        }

        /// <summary>
        /// Builds one import job from the uploaded file in Inputs/Input, using the Interval
        /// element; the template is wrapped with prologue, XML ODS and epilog code, as in BuoyData.
        /// </summary>
        private static Collection<NameValueCollection> BuoyImport(string xml)
        {
            xml = Util.UnescapeXML(xml);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(xml));
            XElement request = xdoc.Element("Request");

            string inFile = request.Element("Inputs").Element("Input").Value;
            string datasetVar = request.Element("Outputs").Element("Output").Value;
            string server = request.Element("Server").Value;
            string interval = request.Element("Interval").Value;

            TaskAPI api = new TaskAPI(server);

            // If output is electing to have a temp file name, provide one
            if (datasetVar.StartsWith("$", StringComparison.OrdinalIgnoreCase))
            {
                // A "$" output becomes a dataset named BuoyData in the user's library, e.g.
                // "<library>.BuoyData".
                datasetVar = string.Format("{0}.BuoyData", api.UserLibraryName);
            }

            string code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "Buoydata2.garretra"));
            // Buoydata2.garretra is filled as {0} library name, {1} input file, {2} interval, {3}
            // output dataset.
            string code2 = string.Format(code, api.UserLibraryName, inFile, interval, datasetVar);

            // Wrap code
            code2 = string.Format("{0}{1}{2}{3}", TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None),
                code2, TaskUtilities.GetEpilogCode());

            NameValueCollection processArgs = new NameValueCollection();
            processArgs["Jobname"] = "Data Import";
            processArgs["Processor"] = "GARRETRACode";
            processArgs["Server"] = server;
            processArgs["Code"] = code2;
            // The resolved dataset name is returned in its own key as well as embedded in the
            // code, and AddToInvoice names that key.
            processArgs["Dataset"] = datasetVar;
            processArgs["AddToInvoice"] = "Dataset";

            return new Collection<NameValueCollection>() { processArgs };
        }

        /// <summary>
        /// Builds one line-plot job for a single variable of the dataset in Inputs/Input, titled by
        /// the Title element.
        /// </summary>
        private static Collection<NameValueCollection> BuoyGraph(string xml)
        {
            xml = Util.UnescapeXML(xml);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(xml));
            XElement request = xdoc.Element("Request");

            string dataset = request.Element("Inputs").Element("Input").Value;
            string server = request.Element("Server").Value;
            string varname = request.Element("VariableName").Value;
            string title = request.Element("Title").Value;

            TaskAPI api = new TaskAPI(server);

            string code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "LinePlot3.garretra"));
            // LinePlot3.garretra gets {2} dataset, {3} image name, {5} variable name passed
            // through GARRETRAValidLiteral and {6} title with each double quote doubled, so a
            // title such as Wave "Hs" becomes Wave ""Hs"". The job name below uses the raw title.
            string code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                dataset, TaskUtilities.GetImageName(), TaskUtilities.GetEpilogCode(), varname.GARRETRAValidLiteral(), title.Replace("\"", "\"\""));

            NameValueCollection processArgs = new NameValueCollection();
            processArgs["Jobname"] = string.Format("{0} Plot", title);
            processArgs["Processor"] = "GARRETRACode";
            processArgs["Server"] = server;
            processArgs["Code"] = code2;

            return new Collection<NameValueCollection>() { processArgs };
        }

        /// <summary>
        /// Builds one radar plot job for the dataset in Inputs/Input; unlike BuoyGraph it takes no
        /// variable name.
        /// </summary>
        private static Collection<NameValueCollection> BuoyRadar(string xml)
        {
            xml = Util.UnescapeXML(xml);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(xml));
            XElement request = xdoc.Element("Request");

            string dataset = request.Element("Inputs").Element("Input").Value;
            string server = request.Element("Server").Value;
            string title = request.Element("Title").Value;

            TaskAPI api = new TaskAPI(server);

            string code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "Radar2.garretra"));
            // Radar2.garretra placeholders: {0} prologue, {1} HTML ODS, {2} dataset, {3} image
            // name, {4} epilog, {5} title with double quotes doubled.
            string code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                dataset, TaskUtilities.GetImageName(), TaskUtilities.GetEpilogCode(), title.Replace("\"", "\"\""));

            NameValueCollection processArgs = new NameValueCollection();
            processArgs["Jobname"] = "Radar Plot";
            processArgs["Processor"] = "GARRETRACode";
            processArgs["Server"] = server;
            processArgs["Code"] = code2;

            return new Collection<NameValueCollection>() { processArgs };
        }

        /// <summary>
        /// Builds one summary statistics job for the dataset in Inputs/Input.
        /// </summary>
        private static Collection<NameValueCollection> BuoySummaryStats(string xml)
        {
            xml = Util.UnescapeXML(xml);

            // Parse buoy ID into XML
            XDocument xdoc = XDocument.Load(new StringReader(xml));
            XElement request = xdoc.Element("Request");

            string dataset = request.Element("Inputs").Element("Input").Value;
            string server = request.Element("Server").Value;
            string title = request.Element("Title").Value;

            TaskAPI api = new TaskAPI(server);

            string code = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects", "SummaryStats2.garretra"));
            // SummaryStats2.garretra takes only four values: {0} prologue, {1} HTML ODS, {2}
            // dataset, {3} epilog; the title is not passed to the template.
            string code2 = string.Format(code, TaskUtilities.GetPrologueCode(), TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None),
                dataset, TaskUtilities.GetEpilogCode());

            NameValueCollection processArgs = new NameValueCollection();
            processArgs["Jobname"] = "Summary Statistics";
            processArgs["Processor"] = "GARRETRACode";
            processArgs["Server"] = server;
            processArgs["Code"] = code2;

            return new Collection<NameValueCollection>() { processArgs };
        }

        #endregion
    }
}
