/*
 * Tests that run project items on the workspace server of a metadata repository that each test
 * writes. The constructor writes the repository, profiles and credentials, sets the Application's
 * result options, drops the server connection and opens the sample. Tests run code, flows, an
 * ordered list, the whole project, a task, a query, a stored process and a publish action, then
 * read the submitted code, logs, results and output datasets through the proxies. Helpers drop
 * files into the workspace's WORK folder so that results and data sets exist to read, record the
 * order in which model elements start, and fetch an element's children. Dispose resets the
 * process-wide options and the connection, so the next test starts the same way.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Broker = GARRETRA.EC.Directory.Model.Broker;
using Server = GARRETRA.EC.Directory.Model.Server;
using File = System.IO.File;
using GARRETRA.EG.JobManagement;
using GARRETRA.EG.Options;
using GARRETRA.EG.Scripting;
using Xunit;

namespace Tests.Scripting
{
    /// <summary>
    /// Project items run as a script host runs them: Application started on a metadata profile of a repository each test
    /// writes, a project file opened, items run on the repository's workspace server (the SAS engine stand-in), and the
    /// logs, task code, results and output data the runs leave read through the proxies.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting, the user's settings folder, the session and the options are process-wide
    public class RunTests : IDisposable
    {
        /// <summary>
        /// Report comes before Sort in the file, but link l1 runs from Sort to Report, while the
        /// ordered list names them in the reverse order ('p2 p1'). The macro task t1 links to its
        /// code k1, the query links to the publish action, and the stored process text uses the
        /// region prompt.
        /// </summary>
        private const string c_Project = @"<EGProject Version='6.1'>
  <Elements>
    <Element Kind='Container' ID='f1' Label='Sales Flow'/>
    <Element Kind='Container' ID='f2' Label='Reporting'/>
    <Element Kind='CodeTask' ID='p2' Container='f1' Label='Report' Server='GARRETRAApp'><Text>proc report data=work.sorted; run;</Text></Element>
    <Element Kind='CodeTask' ID='p1' Container='f1' Label='Sort' Server='GARRETRAApp'><Text>proc sort data=sashelp.class out=work.sorted; by age; run;</Text></Element>
    <Element Kind='Query' ID='q1' Container='f2' Label='Big ones' Server='GARRETRAApp' Output='WORK.BIG' QueryType='QUERY_OP_TYPE_TABLE' InObsEnabled='true' InObs='100' OutObsEnabled='true' OutObs='5'><Text>select * from sashelp.class where height &gt; 60</Text></Element>
    <Element Kind='Task' ID='t1' Container='f2' Label='Macro program' Server='GARRETRAApp' TaskKind='MacroProgram' TaskClass='Macro'/>
    <Element Kind='Code' ID='k1' Container='f2' Label='Code for Macro'><Text>%macro m; %put hello; %mend; %m</Text></Element>
    <Element Kind='PublishAction' ID='a1' Container='f2' Label='Publish' Server='GARRETRAApp' Title='Big pupils' Abstract='Taller than 60' Channel='Sales'/>
    <Element Kind='StoredProcess' ID='s1' Container='f2' Label='Regional report' Server='GARRETRAApp' Prompt.region='West'><Text>proc print data=sales.&amp;region; run;</Text></Element>
    <Element Kind='OrderList' ID='ol1' Container='f2' Label='Run order' Items='p2 p1'/>
  </Elements>
  <Links>
    <Link ID='l1' From='p1' To='p2' Container='f1'/>
    <Link ID='l2' From='t1' To='k1' Container='f2'/>
    <Link ID='l3' From='q1' To='a1' Container='f2'/>
  </Links>
  <Parameters><Parameter Name='Year' Type='Integer' Default='2020'/><Parameter Name='Region' Type='String' Default='West'/></Parameters>
</EGProject>";

        private readonly UserSettings m_Settings = new UserSettings("egrun-");
        private readonly string m_Folder;
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so an 8-character suffix keeps each
        /// test's profile name distinct.
        /// </summary>
        private readonly string m_Profile = "Meta " + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Application m_App;
        private readonly ISASEGProject m_Project;

        public RunTests()
        {
            m_Folder = m_Settings.Folder;
            // The repository, profiles and credentials are written before the Application is
            // created and the project opened. The credentials also name a second server,
            // "Elsewhere", which the last test uses.
            m_Settings.WriteRepository();
            m_Settings.WriteProfiles(m_Profile, m_Profile);
            m_Settings.WriteCredentials("credentials.xml", m_Profile, "sasdemo", "pw", "Elsewhere", "nobody", "pw");

            m_App = new Application();
            m_App.PromptForCredentials = false;
            m_App.GenHTML = true; // the other results off, as they start
            m_App.GenRTF = m_App.GenPDF = false;
            AppServer.Disconnect(); // a new connection: the initialisation code runs on it
            File.WriteAllText(Path.Combine(m_Folder, "sales.egp"), c_Project);
            m_Project = m_App.Open(Path.Combine(m_Folder, "sales.egp"), "");
        }

        public void Dispose()
        {
            EGOptions options = EGOptions.Instance;
            // These options are process-wide and some tests change them through Application, so
            // Dispose sets them back, and GraphDevice returns to PNG after the test that selects
            // another image format.
            options.InsertGARRETRACodeBeforeCode = options.InsertGARRETRACodeAfterCode = options.ShowOutput = options.GarretraReportGenerate = false;
            options.GraphDevice = GarretraGraphDevice.PNG;
            AppServer.Disconnect();
            m_App.Quit();
            m_Settings.Dispose();
        }

        private static Server AppServer
        {
            // Looks the server up in the broker's root on each access rather than keeping it.
            get { return (Server)Broker.Instance.Root.Servers["GARRETRAApp"]; }
        }

        /// <summary>Puts a file where the workspace's ODS statements write (its WORK folder): the stand-in runs no SAS.</summary>
        private static void PutInWork(string name, string content)
        {
            // Assigns a temporary fileref with an empty name, reads its path, releases it, and
            // writes the file into the directory of that path, the workspace's WORK folder.
            GARRETRA.IWorkspace ws = AppServer.GARRETRAWorkspace();
            string fileref, path;
            ws.FileService.AssignFileref("", "TEMP", null, "", out fileref);
            ws.FileService.FindFileref(fileref, out path);
            ws.FileService.DeassignFileref(fileref);
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(path), name), content);
        }

        private static T Item<T>(System.Collections.IEnumerable items, string name) where T : class
        {
            // Returns the first item with the name. The hard cast throws InvalidCastException for
            // the wrong kind, and a missing name throws InvalidOperationException carrying that
            // name.
            foreach (ISASEGItem item in items)
                if (item.Name == name)
                    return (T)item;
            throw new InvalidOperationException(name);
        }

        private static int FirstLineNumber(string log)
        {
            // Parses the text before the first space: "12 proc sort" gives 12. A log with no space
            // makes Substring throw.
            return int.Parse(log.Substring(0, log.IndexOf(' ')));
        }

        [Fact]
        public void CodeRunsWithInitialisationAndCustomCodeAndBringsBackLogCodeAndResults()
        {
            // the connect and custom code come from the options file in the settings folder
            File.WriteAllText(Path.Combine(m_Settings.SettingsFolder, "Options.xml"), "<Options><OnServerConnect>options nodate;"
                + "</OnServerConnect><BeforeCode>%let before=1;</BeforeCode><AfterCode>%let after=1;</AfterCode></Options>");
            // The before and after code from Options.xml is added only when these switches are on.
            m_App.CodeCustomCodeBefore = m_App.CodeCustomCodeAfter = true;
            // The file name matches the FILE= name that the run's ODS HTML statement uses for p1,
            // so the run finds a result to report.
            PutInWork("html_p1.htm", "<html><body>sorted</body></html>");
            ISASEGCode code = Item<ISASEGCode>(m_Project.CodeCollection, "Sort");

            code.Run();

            // Line endings are normalised and the trailing newline dropped, so the first and last
            // lines are the custom before and after code around the task's own lines.
            string[] submitted = code.TaskCode.Text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            Assert.Equal("%let before=1;", submitted[0]);
            Assert.Contains(submitted, line => line.StartsWith("ODS HTML(ID=EGHTML) PATH=WORK FILE=\"html_p1.htm\" STYLE=", StringComparison.Ordinal));
            Assert.Contains("proc sort data=sashelp.class out=work.sorted; by age; run;", submitted);
            Assert.Equal("%let after=1;", submitted.Last());
            // the log lists the initialisation code of the new connection, then the job's lines
            string[] log = code.Log.Text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            // Each log line after the connect code carries an 11-character prefix; once it is cut
            // off, the lines equal the submitted lines one for one.
            Assert.EndsWith(" options nodate;", log[0]);
            Assert.Equal(submitted, log.Skip(1).Select(line => line.Substring(11)).ToArray());
            Assert.Equal(1, code.Results.Count);
            Assert.Equal(0, code.Results[0].Format); // HTML
            string saved = Path.Combine(m_Folder, "sorted.htm");
            // SaveAs copies the result file's content unchanged.
            code.Results[0].SaveAs(saved);
            Assert.Equal("<html><body>sorted</body></html>", File.ReadAllText(saved));

            // a second run on the same connection: no initialisation code, the result of the first run gone
            code.Run();
            // The connection is still open, so its initialisation code is not submitted again.
            Assert.DoesNotContain("options nodate;", code.Log.Text);
            Assert.Equal(0, code.Results.Count);
        }

        /// <summary>The order the model elements of items run in.</summary>
        private static System.Collections.Generic.List<string> RunOrder(params object[] items)
        {
            // Subscribes to each item's SubmitableElement and appends the label when the job
            // enters Running. The list it returns fills as runs happen, and the handlers stay
            // attached, so later runs append too. An item that is not an Element, or whose element
            // cannot be submitted, throws at the casts.
            var order = new System.Collections.Generic.List<string>();
            foreach (GARRETRA.EG.Scripting.Element item in items)
            {
                var se = (GARRETRA.EG.ProjectElements.SubmitableElement)item.element;
                se.JobStateChanged += (sender, e) => { if (e.State == GARRETRA.EG.ProjectElements.SubmitJobState.Running) order.Add(se.Label); };
            }
            return order;
        }

        [Fact]
        public void FlowRunsItsItemsAfterWhatLinksToThemAndAnOrderedListInItsOrder()
        {
            ISASEGCode sort = Item<ISASEGCode>(m_Project.CodeCollection, "Sort"), report = Item<ISASEGCode>(m_Project.CodeCollection, "Report");
            var order = RunOrder(sort, report);

            Item<ISASEGContainer>(m_Project.ContainerCollection, "Sales Flow").Run();
            Assert.Equal(new[] { "Sort", "Report" }, order); // Report is listed first, but Sort links to it
            Assert.Contains("proc sort data=sashelp.class out=work.sorted; by age; run;", sort.Log.Text);
            Assert.Contains("proc report data=work.sorted; run;", report.Log.Text);

            // The handlers from RunOrder are still attached, so the list is cleared before the
            // ordered list runs. It runs its items in its own order, even though a link says
            // otherwise.
            order.Clear();
            Item<ISASEGOrderedList>(Item<ISASEGContainer>(m_Project.ContainerCollection, "Reporting").Items, "Run order").Run();
            Assert.Equal(new[] { "Report", "Sort" }, order);
        }

        [Fact]
        public void ProjectRunsEveryFlow()
        {
            // Sort, in Sales Flow, starts before the query in Reporting, and the stored process
            // runs with its default prompt value.
            ISASEGQuery query = m_Project.QueryCollection[0];
            ISASEGCode sort = Item<ISASEGCode>(m_Project.CodeCollection, "Sort");
            var order = RunOrder(sort, query);

            m_Project.Run();

            Assert.Equal(new[] { "Sort", "Big ones" }, order);
            Assert.Contains("proc sort", sort.Log.Text);
            Assert.Contains("CREATE TABLE WORK.BIG AS", query.Log.Text);
            Assert.Contains("region=West", m_Project.StoredProcessCollection[0].Log.Text);
        }

        [Fact]
        public void TaskRunsTheCodeKeptForIt()
        {
            // The macro task submits the text of its linked Code element.
            ISASEGTask task = m_Project.Tasks[0];
            task.Run();
            string first = task.TaskCode.Text;
            Assert.Contains("%macro m; %put hello; %mend; %m", task.Log.Text);
            Assert.Contains("%macro m; %put hello; %mend; %m", first);
            // a second run submits the same code: the task's own code is kept as it was
            task.Run();
            // The second run submits the same code, and the Code child still holds only the
            // original macro text.
            Assert.Equal(first, task.TaskCode.Text);
            Assert.Equal("%macro m; %put hello; %mend; %m", Children<GARRETRA.EG.ProjectElements.Code>(task).First().Text);
        }

        [Fact]
        public void ProjectParametersAreSubmittedBeforeTheCode()
        {
            // Project parameters become %LET lines in file order, just before the code: Year with
            // the new value and Region with its default.
            m_Project.GetParamByName("Year").Value = "2024";
            ISASEGCode code = Item<ISASEGCode>(m_Project.CodeCollection, "Sort");
            code.Run();
            Assert.Contains("%LET Year=2024;\n%LET Region=West;\nproc sort", code.TaskCode.Text.Replace("\r\n", "\n"));
        }

        [Fact]
        public void ListingReportGraphAndFootnoteOptionsReachATaskRun()
        {
            // Each Application option shows up in the task's code. Listing adds ODS LISTING, the
            // report option adds a tagset whose file is named after t1, "activeximage" becomes
            // device ACTXIMG, and the quotes in the footnote are doubled, so By "me" becomes "By
            // ""me""".
            m_App.GenListing = m_App.GenGarretraReport = true;
            m_App.GraphImageFormat = "activeximage";
            m_App.TaskDefaultFootnote = "By \"me\"";
            ISASEGTask task = m_Project.Tasks[0];
            task.Run();
            string[] code = task.TaskCode.Text.Replace("\r\n", "\n").Split('\n');
            Assert.Contains("ODS LISTING;", code);
            Assert.Contains(code, line => line.StartsWith("ODS TAGSETS.SASREPORT12(ID=EGSR) PATH=WORK FILE=\"srx_t1.srx\" STYLE=", StringComparison.Ordinal));
            Assert.Contains("GOPTIONS DEVICE=ACTXIMG;", code);
            Assert.Contains("FOOTNOTE1 \"By \"\"me\"\"\";", code);
        }

        [Fact]
        public void OutputDataIsSavedAndMailedAsItsDataSetFileAndOtherFileTypesRefused()
        {
            ISASEGQuery query = m_Project.QueryCollection[0];
            query.Run();
            // The data set file is put into WORK after the run, named after the output table in
            // lower case, and SaveAs copies it. A target with another extension is refused with
            // EG_E_SAVEASFAILED.
            PutInWork("big.sas7bdat", "rows of BIG");
            ISASEGOutputData data = query.OutputDatasets[0];
            data.SaveAs(Path.Combine(m_Folder, "big.sas7bdat"));
            Assert.Equal("rows of BIG", File.ReadAllText(Path.Combine(m_Folder, "big.sas7bdat")));
            var refused = Assert.Throws<ScriptingException>(() => data.SaveAs(Path.Combine(m_Folder, "big.csv")));
            Assert.Equal((int)SASEGReturnCodes.EG_E_SAVEASFAILED, refused.HResult & 0xFFFF);

            // The outbox variable is set only around SendMail. The mailed attachment is written
            // below the folder under the data set's name, WORK.BIG.sas7bdat.
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, m_Folder);
            data.SendMail("", "", new object[] { "ann@example.com" }, new object[0], "Big ones", "");
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, null);
            Assert.Equal("rows of BIG", File.ReadAllText(Directory.GetFiles(m_Folder, "WORK.BIG.sas7bdat", SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void QueryRunsWithItsLimitsAndOutputTypeAndAnInvalidOneIsRefused()
        {
            ISASEGQuery query = m_Project.QueryCollection[0];
            query.Run();
            // INOBS and OUTOBS come from the enabled limits in the sample, and the Output
            // attribute produces CREATE TABLE.
            Assert.Contains("PROC SQL INOBS=100 OUTOBS=5;\n   CREATE TABLE WORK.BIG AS\n   select * from sashelp.class where height > 60;\nQUIT;",
                query.TaskCode.Text.Replace("\r\n", "\n"));
            Assert.Equal("WORK.BIG", query.OutputDatasets[0].Name);
            Assert.Equal("GARRETRAApp", query.OutputDatasets[0].Server);

            // With the VIEW type and OUTOBS turned off, only INOBS remains and the statement
            // becomes CREATE VIEW.
            query.QueryOutputTableType = "VIEW";
            query.QueryOutObsEnabled = false;
            query.Run();
            Assert.Contains("PROC SQL INOBS=100;\n   CREATE VIEW WORK.BIG AS", query.TaskCode.Text.Replace("\r\n", "\n"));
            // A REPORT query with its Output property cleared submits no CREATE statement and
            // leaves no output dataset.
            query.QueryOutputTableType = "REPORT";
            ((GARRETRA.EG.Scripting.Element)query).element.SetProperty("Output", null); // a report needs no output table
            query.Run();
            Assert.DoesNotContain("CREATE", query.TaskCode.Text);
            Assert.Equal(0, query.OutputDatasets.Count);

            // a zero row limit: the query is not valid, and is not run
            query.QueryInObs = 0;
            // Validate reports the zero limit in its log, and Run refuses with EG_E_RUNFAILED
            // carrying the same text.
            string log;
            Assert.False(query.Validate(out log));
            Assert.Equal("ERROR: The input row limit must be positive.", log);
            var refused = Assert.Throws<ScriptingException>(() => query.Run());
            Assert.Equal((int)SASEGReturnCodes.EG_E_RUNFAILED, refused.HResult & 0xFFFF);
            Assert.Contains("The input row limit must be positive.", refused.Message);
        }

        [Fact]
        public void StoredProcessRunsWithThePromptValuesAndItsLogIsRefreshed()
        {
            // A stored process has no log before its first run. Each run adds a %LET line for the
            // prompt with its current value, ahead of the stored process text.
            ISASEGStoredProcess sp = m_Project.StoredProcessCollection[0];
            Assert.Null(sp.Log);
            sp.Parameters[0].Value = "South";
            sp.Run();
            Assert.Equal(new[] { "%LET region=South;", "proc print data=sales.&region; run;" },
                sp.Log.Text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n').Select(line => line.Substring(11)).ToArray());

            // With sp.htm in WORK, the second run reports one result, and its log shows the new
            // prompt value.
            PutInWork("sp.htm", "<html>South</html>");
            sp.Parameters[0].Value = "North";
            sp.Run();
            Assert.Contains("%LET region=North;", sp.Log.Text);
            Assert.Equal(1, sp.Results.Count);
        }

        /// <summary>What the runs of item left under its model element, of kind T.</summary>
        private static System.Collections.Generic.IEnumerable<T> Children<T>(object item)
        {
            // Unwraps the proxy's model element and asks its project for that element's children,
            // keeping only those of type T.
            var element = ((GARRETRA.EG.Scripting.Element)item).element;
            return element.Project.GetChildren(element).OfType<T>();
        }

        [Fact]
        public void PublishActionPublishesTheResultsOfWhatItIsLinkedFrom()
        {
            // The query is set to REPORT so that its run leaves an ODS result, whose HTML file is
            // put into WORK before the run.
            ISASEGQuery query = m_Project.QueryCollection[0];
            query.QueryOutputTableType = "REPORT";
            PutInWork("html_q1.htm", "<html>big</html>");
            query.Run();
            ISASEGPublishAction publish = query.PublishActions[0];
            publish.Title = "Tall pupils";
            publish.Abstract = "Over 60 inches";
            publish.ExpirationDate = new DateTime(2030, 6, 1, 12, 0, 0);
            publish.GARRETRAServer = "GARRETRAApp";

            publish.Run();

            // The publish code carries the title and abstract, the expiration DateTime written as
            // day, upper-case month abbreviation, year and time, the query's result file with a
            // FILENAME: prefix, and the Channel attribute as the channel.
            string code = Children<GARRETRA.EG.ProjectElements.Code>(publish).Single().Text;
            string result = Children<GARRETRA.EG.ProjectElements.ODSResult>(query).Single().FileName;
            Assert.Contains("CALL PACKAGE_BEGIN(pid, \"Tall pupils\", \"Over 60 inches\", \"EXPIRATION_DATETIME=01JUN2030:12:00:00\", rc);", code);
            Assert.Contains("CALL INSERT_FILE(pid, \"FILENAME:" + result + "\", \"HTML\"", code);
            Assert.Contains("CALL PACKAGE_PUBLISH(pid, 'TO_CHANNEL', rc, '', \"Sales\");", code);
            Assert.Contains("PACKAGE_END", publish.Log.Text);
        }

        [Fact]
        public void RunOnAServerThatDoesNotExistIsRefusedAfterTheCredentialsAreAskedFor()
        {
            // A project whose only code task names a server that the credentials file lists but
            // that cannot be connected to.
            File.WriteAllText(Path.Combine(m_Folder, "elsewhere.egp"), @"<EGProject Version='6.1'><Elements>
    <Element Kind='Container' ID='f3' Label='Elsewhere flow'/>
    <Element Kind='CodeTask' ID='p8' Container='f3' Label='Elsewhere' Server='Elsewhere'><Text>data _null_; run;</Text></Element>
  </Elements></EGProject>");
            ISASEGProject project = m_App.Open(Path.Combine(m_Folder, "elsewhere.egp"), "");

            // the credentials file names the server: they are given, but no connection comes of them
            var refused = Assert.Throws<ScriptingException>(() => Item<ISASEGCode>(project.CodeCollection, "Elsewhere").Run());
            Assert.Equal((int)SASEGReturnCodes.EG_E_RUNFAILED, refused.HResult & 0xFFFF);
            Assert.Equal((int)SASEGReturnCodes.EG_E_SERVERCONNECTFAILED, refused.InnerException.HResult & 0xFFFF);
            Assert.Contains("Elsewhere", refused.InnerException.Message);
            refused = Assert.Throws<ScriptingException>(() => project.ContainerCollection[0].Run());
            Assert.Equal((int)SASEGReturnCodes.EG_E_SERVERCONNECTFAILED, refused.HResult & 0xFFFF);
            Assert.Null(project.CodeCollection[0].Log);
        }
    }
}
