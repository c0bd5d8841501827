/*
 * Drives the task layer by reflection, as the execution service does: SAS code fragments and
 * templates, the SQL and data-analysis producers that turn a request into job collections, the
 * post methods that turn ODS XML into result XML, the HTML-to-XML converters, and the file
 * responders. Producers and responders are private static methods, found by class and method name
 * through Util.ClassLoader and InvokeMember, so a renamed or re-typed method fails only when its
 * test runs. Both test classes belong to one xUnit collection, so they run one after another. That
 * matters because they change process-wide settings: the system folder variable, the user's data
 * folder and the repository setting. Each test instance builds its own temporary folder or
 * repository file and deletes it in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Session;
using GARRETRA.EC.Utilities;
using Xunit;
using System.Collections.Generic;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Task.Producers;
using File = System.IO.File;
using Util = GARRETRA.EC.Utilities.Util;
using Directory = System.IO.Directory;

namespace Tests.Task
{
    /// <summary>
    /// SAS code fragments and templates, the producers generating code from requests, the post methods turning
    /// ODS output into result XML, and the file responders, each called by name as the execution service calls them.
    /// </summary>
    [Collection("Metadata repository")] // the responders' folder setting and the user's data folder are process-wide
    public class ProducerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own folder. The
        /// GUID in "N" form (32 hex digits, no dashes) keeps runs that overlap or leave files
        /// behind apart.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "task-" + Guid.NewGuid().ToString("N"));

        public ProducerTests()
        {
            // The folder must exist before any responder writes under it. The tests below create
            // only the subfolders they need inside it.
            Directory.CreateDirectory(m_Folder);
            // Every responder path checked below, such as users/student1/programs.xml or
            // DefaultProcXML/ProcGCHART, is built under m_Folder, so this variable has to point
            // there before the first call.
            Environment.SetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER", m_Folder);
        }

        public void Dispose()
        {
            // The variable is cleared before the folder is removed, so the next test in the
            // collection does not find a setting that points at a deleted folder.
            Environment.SetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER", null);
            // The recursive delete removes every file and subfolder the responders wrote during
            // the test.
            Directory.Delete(m_Folder, true);
        }

        /// <summary>Calls a private static method of a Task class by name, as ProcessFlow and the execution service do.</summary>
        private static object Call(string cls, string method, params object[] args)
        {
            // The type is resolved from the module name "Task" and the full class name, with null
            // as the third argument. The class name has to be fully qualified, for example
            // GARRETRA.EC.Task.Producers.DataAnalysis.
            Type type = Util.ClassLoader("Task", cls, null);
            // The NonPublic and Static flags reach private static members. args has to match one
            // overload in count, and in types the binder can convert. InvariantCulture is the
            // culture the binder uses for any argument conversion, and a mismatch raises a
            // MissingMethodException when the test runs.
            return type.InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic,
                                     null, null, args, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// spec has the "module,class,method" form that job collections carry, as in
        /// "Task,GARRETRA.EC.Task.Producers.SQLProcess,Execute". parts[0] is read but never used,
        /// because Call always loads from the "Task" module.
        /// </summary>
        private static Collection<NameValueCollection> Produce(string spec, string request)
        {
            string[] parts = spec.Split(',');
            // Producers return one NameValueCollection per job, so the SQL tests call Single() on
            // the result to assert that exactly one job was produced.
            return (Collection<NameValueCollection>)Call(parts[1], parts[2], request);
        }

        // ---- code fragments and templates ----

        [Fact]
        public void CodeFragmentsWrapTaskCode()
        {
            // The prologue defines the sasworkfolder macro variable. Every ODS destination
            // asserted below writes through PATH=&sasworkfolder.
            string prologue = TaskUtilities.GetPrologueCode();
            Assert.StartsWith(";*';*\";*/;QUIT;RUN;", prologue);
            Assert.Contains("%let sasworkfolder = %sysfunc(quote(%sysfunc(getoption(work))));", prologue);
            // The epilogue repeats the prologue's first line and then closes all ODS destinations,
            // so any destination opened by GetODSCode is closed after the task code.
            Assert.Equal(";*';*\";*/;QUIT;RUN;" + Environment.NewLine + "ODS _ALL_ CLOSE;" + Environment.NewLine, TaskUtilities.GetEpilogCode());

            // each requested output opens its destination once; CHART and REPORT share the report destination
            string ods = TaskUtilities.GetODSCode(XElement.Parse("<Outputs><Output>html</Output><Output>Chart</Output><Output>REPORT</Output><Output>csv</Output></Outputs>"));
            // File names are a prefix, eight word characters and an extension, for example htm_
            // followed by eight characters and .htm. The characters differ from call to call, so
            // only their shape is checked.
            Assert.Matches(@"^ODS HTML FILE='htm_\w{8}\.htm' PATH=&sasworkfolder", ods);
            // Splitting on the tagset keyword and skipping the first piece counts how often it
            // occurs. Exactly one remaining piece means CHART and REPORT together opened the
            // report destination once.
            Assert.Single(ods.Split(new[] { "ODS TAGSETS.SASREPORT12" }, StringSplitOptions.None).Skip(1));
            Assert.Contains("  NOGTITLE NOGFOOTNOTE ENCODING=UTF8", ods);
            // PDF was not among the requested outputs, so no PDF statement may appear.
            Assert.DoesNotContain("PDF", ods);
            // csv opens no ODS destination, so a request with only csv gives an empty string, not
            // null.
            Assert.Equal(string.Empty, TaskUtilities.GetODSCode(XElement.Parse("<Outputs><Output>csv</Output></Outputs>")));
            // The PDF overload builds its path from sasworkfolder with the quotes removed and a
            // backslash before the pdf_ file name.
            Assert.Contains("ODS PDF(ID=ECPDF) FILE=%sysfunc(quote(%sysfunc(dequote(&sasworkfolder))\\pdf_", TaskUtilities.GetODSCode(eODSDestinations.PDF));
            // graph titles kept when asked for
            Assert.Contains("    ENCODING=UTF8", TaskUtilities.GetODSCode(eODSDestinations.ODSGRAPH, eODSOptions.GTitle | eODSOptions.GFootnote));
        }

        [Fact]
        public void TitlesAreQuotedAndCappedAtTen()
        {
            var sb = new StringBuilder();
            string text = string.Join("\n", Enumerable.Range(1, 12).Select(i => i == 2 ? "" : "Line \"" + i + "\""));
            // The builder is passed by ref and the statements are appended to it. Clearing it
            // later lets the footnote call reuse the same builder.
            TaskUtilities.GetTitlesOrFootnotes(text, ref sb);
            string code = sb.ToString();
            // A bare TITLE; comes first to clear earlier titles. Each line then becomes TITLEn
            // with its inner quotes doubled: Line "1" becomes "Line ""1""".
            Assert.StartsWith("\nTITLE;\nTITLE1 \"Line \"\"1\"\"\";\n", code);
            Assert.DoesNotContain("TITLE2", code);              // empty line skipped, its number kept
            Assert.Contains("TITLE10 \"Line \"\"10\"\"\";", code);
            Assert.DoesNotContain("TITLE11", code);

            sb.Clear();
            // With false and true as the extra arguments, the same method writes footnote
            // statements instead of titles, in lower case.
            TaskUtilities.GetTitlesOrFootnotes("Note", ref sb, false, true);
            Assert.Equal("\nfootnote;\nfootnote1 \"Note\";\n", sb.ToString());
        }

        [Fact]
        public void RoleVariablesBecomeSasNames()
        {
            // The role holds a percent-encoded name, a plain name and a Var without a name
            // attribute. This covers decoding, quoting and skipping in one element.
            XElement role = XElement.Parse("<Role><Var name='Body%20Weight'/><Var name='Height'/><Var/></Role>");
            // %20 decodes to a space, and a name containing a space becomes the SAS name literal
            // 'Body Weight'n. The single-variable form takes the first Var.
            Assert.Equal("'Body Weight'n", TaskUtilities.GetSingleAssignedVariable(role));
            Assert.Equal("'Body Weight'n", TaskUtilities.GetVarNameFromVarElement(role.Element("Var")));
            // The keys are sorted because the test does not depend on the collection's order. Only
            // two keys are expected, so the Var without a name contributes none.
            Assert.Equal(new[] { "'Body Weight'n", "Height" }, TaskUtilities.GetMultipleAssignedVariables(role).Keys.Cast<string>().OrderBy(k => k));
            // A role with no Var gives an empty string, not null, so callers can concatenate it
            // directly.
            Assert.Equal(string.Empty, TaskUtilities.GetSingleAssignedVariable(XElement.Parse("<Role/>")));
            // JoinWith puts "t." before each item and "" after it, then joins with ", ". For
            // example 'Body Weight'n and Height become t.'Body Weight'n, t.Height.
            Assert.Equal("t.'Body Weight'n, t.Height;", TaskUtilities.JoinWith(new[] { "'Body Weight'n", "Height" }, ", ", "t.", "") + ";");
        }

        [Fact]
        public void TempDatasetsGetUniqueNamesInTheTempLibrary()
        {
            // {TDS1} appears twice and {TDS2} once. {TDS3} is absent, so {TDS4} comes after a gap
            // in the numbering.
            string code = TaskUtilities.ReplaceTempDatasets("data {TDS1}; set {TDS2}; run; proc print data={TDS1}; run; {TDS4}", "WORK");
            // A generated name is the library, a dot, DS and six word characters.
            var names = System.Text.RegularExpressions.Regex.Matches(code, @"WORK\.DS\w{6}").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToList();
            // Three names are expected, for {TDS1}, {TDS2} and {TDS1} again, in that order.
            Assert.Equal(3, names.Count);
            // The first and third matches both come from {TDS1}, so the same placeholder must map
            // to the same name wherever it appears.
            Assert.Equal(names[0], names[2]);
            Assert.NotEqual(names[0], names[1]);
            Assert.EndsWith("{TDS4}", code);                    // numbering stops at the first gap
        }

        /// <summary>
        /// slots is the number of positional format items the template must take. Each expected
        /// fragment shows where a slot lands. For Frequencies, "TABLES A2 / MISSING OUT=A3.A4;"
        /// puts the variable in slot 2 and the output library and member in slots 3 and 4.
        /// </summary>
        [Theory]
        [InlineData(eGARRETRATaskCodeTypes.ConditionalDropDataset, 0, "%macro _eg_conditional_dropds")]
        [InlineData(eGARRETRATaskCodeTypes.ConditionalCreateIndex, 0, "index create")]
        [InlineData(eGARRETRATaskCodeTypes.ConditionalDropIndex, 0, "index delete")]
        [InlineData(eGARRETRATaskCodeTypes.Frequencies, 5, "TABLES A2 / MISSING OUT=A3.A4;")]
        [InlineData(eGARRETRATaskCodeTypes.DistinctValues, 5, "CREATE TABLE A3.A4 AS")]
        [InlineData(eGARRETRATaskCodeTypes.Top25DistinctValues, 8, "TITLE A3;")]
        [InlineData(eGARRETRATaskCodeTypes.Frequency, 5, "VBAR A2 / STAT=FREQ;A4")]
        [InlineData(eGARRETRATaskCodeTypes.FrequencySVG, 5, "OUTPUTFMT=SVG")]
        [InlineData(eGARRETRATaskCodeTypes.Distribution, 4, "HISTOGRAM A2;")]
        [InlineData(eGARRETRATaskCodeTypes.DistributionSVG, 4, "IMAGENAME=\"A3\" OUTPUTFMT=SVG")]
        [InlineData(eGARRETRATaskCodeTypes.ScatterMatrix, 6, "MATRIX A2 / DIAGONAL=(HISTOGRAM);A5")]
        [InlineData(eGARRETRATaskCodeTypes.ScatterMatrixSVG, 6, "PROC SGSCATTER DATA=A0.A1;")]
        [InlineData(eGARRETRATaskCodeTypes.ScatterMatrixPre93Workaround, 1, "IF coltypes{i} = '1' THEN")]
        [InlineData(eGARRETRATaskCodeTypes.Summary, 6, "FORMAT MIN MAX MEAN STD MEDIAN SUM A5;")]
        public void EachTemplateTakesExactlyItsCallersSlots(eGARRETRATaskCodeTypes type, int slots, string expected)
        {
            string template = TaskUtilities.GetGARRETRACode(type);
            Assert.False(string.IsNullOrEmpty(template));
            // The arguments are the strings A0 to A(slots-1). The highest slot used is 8, so no
            // name such as A1 can be mistaken for A10.
            object[] args = Enumerable.Range(0, slots).Select(i => (object)("A" + i)).ToArray();
            // With zero slots this still parses the template as a format string, so a template
            // without slots must contain no unescaped brace, or the call throws.
            string code = string.Format(template, args);
            Assert.Contains(expected, code);
            // Every argument must appear in the output, so a template may not leave any of its
            // slots unused.
            for (int i = 0; i < slots; i++)
                Assert.Contains("A" + i, code);
            // Leaving out the last argument must throw. That proves the template refers to index
            // slots-1, so the caller may not pass fewer arguments than this.
            if (slots > 0)
                Assert.Throws<FormatException>(() => string.Format(template, args.Take(slots - 1).ToArray()));
        }

        // ---- the SQL query job ----

        private const string c_Query = @"<Query Id='7' Type='Select'>
  <Data><Source Id='a' Server='GARRETRAApp' Library='Sales Lib' Libref='SALES' Name='CLASS'/>
        <Source Id='b' Server='GARRETRAApp' Library='HR Lib' Libref='HR' Name='staff list'/></Data>
  <Columns><Column Source='a' Name='Sex'/><Column Source='b' Name='Height' Function='AVG' Alias='Avg Height'/></Columns>
  <Where>a.Name = b.Name</Where>
  <GroupBy><Column Source='a' Name='Sex'/></GroupBy>
  <OrderBy><Column Source='a' Name='Sex' Direction='DESC'/></OrderBy>
</Query>";

        /// <summary>
        /// The query joins two sources from different libraries, uses an aggregate with an alias,
        /// and groups and orders by the same column. One request exercises every clause the
        /// generator writes.
        /// </summary>
        [Fact]
        public void SqlQueryJobGeneratesProcSql()
        {
            NameValueCollection job = Produce("Task,GARRETRA.EC.Task.Producers.SQLProcess,Execute", c_Query).Single();

            // Jobname is the status text the execution service shows while the job runs.
            Assert.Equal("Processing query...", job["Jobname"]);
            Assert.Equal("GARRETRAApp", job["Server"]);
            // Libraries joins the sources' Library display names, not their librefs, with commas
            // in source order.
            Assert.Equal("Sales Lib,HR Lib", job["Libraries"]);
            // ReturnData carries the query's Id attribute, so the result can be matched to its
            // request.
            Assert.Equal("7", job["ReturnData"]);
            Assert.Equal("PostExecute", job["PostMethod"]);
            Assert.Null(job["data"]);                            // a select leaves its rows in the ODS XML output
            string code = job["Code"];
            Assert.Matches(@"ODS XML FILE='xml_\w{8}\.xml' PATH=&sasworkfolder ;", code);
            // A select creates no member, so the conditional-drop macro that the table query emits
            // is left out.
            Assert.DoesNotContain("_eg_conditional_dropds", code);
            // The source Ids become the table aliases a and b, and each Libref, not the Library,
            // qualifies the member. The name 'staff list' contains a space, so it becomes a name
            // literal. The Function attribute wraps its column, and the Alias becomes a name
            // literal after AS.
            Assert.Contains("PROC SQL;" + Environment.NewLine
                            + "   SELECT a.Sex, AVG(b.Height) AS 'Avg Height'n" + Environment.NewLine
                            + "   FROM SALES.CLASS AS a, HR.'staff list'n AS b" + Environment.NewLine
                            + "   WHERE a.Name = b.Name" + Environment.NewLine
                            + "   GROUP BY a.Sex" + Environment.NewLine
                            + "   ORDER BY a.Sex DESC" + Environment.NewLine
                            + "   ;" + Environment.NewLine + "QUIT;", code);
            // PROC SQL must follow the ODS XML open and come before the last ODS _ALL_ CLOSE from
            // the epilogue, so its output lands in the XML file.
            Assert.True(code.IndexOf("PROC SQL;") > code.IndexOf("ODS XML") && code.IndexOf("PROC SQL;") < code.LastIndexOf("ODS _ALL_ CLOSE;"));
        }

        [Fact]
        public void SqlQueryWithoutColumnsSelectsAll()
        {
            // a harmless mistake the query checks for: no column chosen
            string request = "<Query Id='8'><Data><Source Id='a' Server='GARRETRAApp' Library='Sales Lib' Libref='SALES' Name='CLASS'/></Data><Columns/></Query>";
            NameValueCollection job = Produce("Task,GARRETRA.EC.Task.Producers.SQLProcess,Execute", request).Single();
            // With no columns the select falls back to *. With no Where, GroupBy or OrderBy, the
            // line holding ";" follows FROM directly.
            Assert.Contains("   SELECT *" + Environment.NewLine + "   FROM SALES.CLASS AS a" + Environment.NewLine + "   ;", job["Code"]);
            // A single source gives a single library, with no trailing comma.
            Assert.Equal("Sales Lib", job["Libraries"]);
        }

        // ---- post methods: ODS XML output into result XML ----

        internal const string c_OdsXml = @"<?xml version='1.0' encoding='utf-8'?>
<odsxml><head><meta operator='sasdemo'/></head><body>
 <proc name='Freq'><label>The FREQ Procedure</label><output><output-head><title>Sex</title></output-head>
  <output-body><row><data name='Sex' type='string'>F</data><data name='Frequency' type='double'>9</data></row>
               <row><data name='Percent' type='double'>47.37</data></row></output-body></output></proc>
</body></odsxml>";

        /// <summary>
        /// Each row names a post method, the type it must set, and the Producer and Method
        /// attributes it must write on the result root.
        /// </summary>
        [Theory]
        [InlineData("PostFrequencies", "Frequencies", "DataAnalysis", "Frequencies")]
        [InlineData("PostDistinctValues", "DistinctValues", "DataAnalysis", "DistinctValues")]
        [InlineData("PostTop25DistinctValues", "Top25DistinctValues", "DataAnalysis", "Top25DistinctValues")]
        [InlineData("PostFrequencyTable", "FrequencyTable", "DataAnalysis", "FrequencyTable")]
        [InlineData("PostFrequency", "Frequency", "DataAnalysis", "Frequency")]
        [InlineData("PostDistribution", "Distribution", "DataAnalysis", "Distribution")]
        [InlineData("PostScatterMatrix", "ScatterMatrix", "DataAnalysis", "ScatterMatrix")]
        public void PostMethodsTurnOdsXmlIntoResults(string method, string type, string producer, string resultMethod)
        {
            // The file name must match the "xml" entry of the output collection, and "rootpath"
            // gives the folder to read it from.
            File.WriteAllText(Path.Combine(m_Folder, "xml_ABCDEFGH.xml"), c_OdsXml);
            // The collection is both input and output. The post method reads rootpath, xml and
            // png, then writes type and result and rewrites png in place.
            var output = new NameValueCollection { { "rootpath", m_Folder }, { "xml", "xml_ABCDEFGH.xml" }, { "png", "img_1.png,img_2.png" } };

            Call("GARRETRA.EC.Task.Producers.DataAnalysis", method, output);

            Assert.Equal(type, output["type"]);
            XElement result = XElement.Parse(output["result"]);
            Assert.Equal(producer, (string)result.Attribute("Producer"));
            Assert.Equal(resultMethod, (string)result.Attribute("Method"));
            // Each data cell becomes one child element, named by its name attribute, in document
            // order across rows. The two cells of the first row and the one cell of the second
            // give Sex=F, Frequency=9 and Percent=47.37.
            Assert.Equal(new[] { "Sex=F", "Frequency=9", "Percent=47.37" }, result.Elements().Select(e => e.Name + "=" + e.Value));
            // The comma-separated png list is cut down to its first entry. The Top25 post method
            // is not held to this.
            if (method != "PostTop25DistinctValues")
                Assert.Equal("img_1.png", output["png"]);        // the first image of the chart
        }

        // ---- output HTML tables into XML ----

        private const string c_Html = "<html><body><table><thead><tr><th>Name</th></tr></thead>"
            + "<tbody><tr><td>CLASS</td><td>19</td><td>5</td></tr><tr><td>SHOES</td><td>395</td><td>7</td></tr></tbody></table></body></html>";

        /// <summary>
        /// The same HTML table must become XML in three converters. The first row gives the class,
        /// the method, the output key it writes and the prefix placed before the derived file name.
        /// </summary>
        [Theory]
        [InlineData("GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities", "ProcessDataSet", "xmlDatasets", "XML_")]
        [InlineData("GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities", "ProcessLibraryList", "xmllibrarylist", "LL_XML_")]
        [InlineData("GARRETRA.EC.Task.Producers.SodaForEG", "ProcessDataSet", "xmlDatasets", "XML_")]
        public void HtmlTablesBecomeXml(string cls, string method, string key, string prefix)
        {
            // The session's TempFolderPath is the folder the converters read the htm file from and
            // write the xml file into. Disposing the session ends the test's use of it.
            using (var session = new RemoteSession("sasdemo"))
            {
                File.WriteAllText(Path.Combine(session.TempFolderPath, "htm_ABCDEFGH.htm"), c_Html);
                // The second collection is the manifest's Output. Its htm entry names the file to
                // convert, and the converter adds its own key to the same collection.
                var manifest = new Manifest(new NameValueCollection(), new NameValueCollection { { "htm", "htm_ABCDEFGH.htm" } });
                // The converters find the session through Helpers["Session"], so it must be set
                // before the call.
                manifest.Helpers["Session"] = session;

                Call(cls, method, manifest);

                // The output name is built from the input name: htm_ABCDEFGH.htm becomes the
                // prefix followed by xml_ABCDEFGH.xml.
                Assert.Equal(prefix + "xml_ABCDEFGH.xml", manifest.Output[key]);
                XElement xml = XElement.Load(Path.Combine(session.TempFolderPath, manifest.Output[key]));
                // In the library list every cell becomes a LibraryName. In the data set list the
                // first three cells become name, rows and columns. In both, the header row under
                // thead adds nothing.
                if (key == "xmllibrarylist")
                    Assert.Equal("<LibraryList><Library><LibraryName>CLASS</LibraryName><LibraryName>19</LibraryName><LibraryName>5</LibraryName></Library>"
                                 + "<Library><LibraryName>SHOES</LibraryName><LibraryName>395</LibraryName><LibraryName>7</LibraryName></Library></LibraryList>",
                                 xml.ToString(SaveOptions.DisableFormatting));
                else
                    Assert.Equal("<datasets><data><name>CLASS</name><rows>19</rows><columns>5</columns></data>"
                                 + "<data><name>SHOES</name><rows>395</rows><columns>7</columns></data></datasets>",
                                 xml.ToString(SaveOptions.DisableFormatting));

                // a job whose output has no table body: an empty list
                File.WriteAllText(Path.Combine(session.TempFolderPath, "htm_EMPTY.htm"), "<html><body></body></html>");
                // A fresh manifest is used so the output key left by the first conversion is not
                // read by mistake.
                manifest = new Manifest(new NameValueCollection(), new NameValueCollection { { "htm", "htm_EMPTY.htm" } });
                manifest.Helpers["Session"] = session;
                Call(cls, method, manifest);
                // A body without a table still writes a file, holding only the root element.
                Assert.False(XElement.Load(Path.Combine(session.TempFolderPath, manifest.Output[key])).HasElements);
            }
        }

        [Fact]
        public void ColumnListHtmlBecomesTheDesignersColumnList()
        {
            // ProcessColumns reads the same HTML table as above but writes the designer's column
            // list, not a file in the session folder.
            using (var session = new RemoteSession("sasdemo"))
            {
                File.WriteAllText(Path.Combine(session.TempFolderPath, "htm_ABCDEFGH.htm"), c_Html);
                var manifest = new Manifest(new NameValueCollection(), new NameValueCollection { { "htm", "htm_ABCDEFGH.htm" } });
                manifest.Helpers["Session"] = session;
                // The old value is kept so the finally block can restore it for the other tests in
                // the collection.
                string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_Folder);   // the user's data folder (Mono takes it from XDG_DATA_HOME)
                try
                {
                    // Util.SystemFolder is read only after XDG_DATA_HOME is changed, so the column
                    // list path falls under m_Folder.
                    string columnList = Path.Combine(Util.SystemFolder, "defaultProcs", "columnlist.xml");
                    Directory.CreateDirectory(Path.GetDirectoryName(columnList)); // the designer's folder, there on an installed server
                    Call("GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities", "ProcessColumns", manifest);
                    // Each table row becomes a Column element, and each cell becomes a ColumnName
                    // inside it, in cell order.
                    Assert.Equal(new[] { "CLASS|19|5", "SHOES|395|7" },
                                 XElement.Load(columnList).Elements("Column").Select(c => string.Join("|", c.Elements("ColumnName").Select(n => n.Value))));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                }
            }
        }

        // ---- responders ----

        private static string Respond(string cls, string method, string request)
        {
            // Responders take the request text and return an XML answer as a string. The tests
            // parse it and read its payload, Payload, Status or Message elements.
            return (string)Call(cls, method, request);
        }

        [Fact]
        public void ProgramFilesAreSavedListedAndLoaded()
        {
            // The test creates the student's folder first, so the responders are given a user
            // folder that already exists.
            const string cls = "GARRETRA.EC.Task.Responders.SodaForEG";
            Directory.CreateDirectory(Path.Combine(m_Folder, "users", "student1"));
            string saved = Respond(cls, "SaveProgram", "<SaveProgram><user>student1</user><program>week1</program><code>proc print data=sashelp.class; run;</code></SaveProgram>");
            // SaveProgram answers with the name of the program it saved.
            Assert.Equal("week1", XElement.Parse(saved).Element("payload").Value);

            // UpdateProgramsList takes only the user name. It echoes the name as its payload and
            // writes the list to programs.xml in that user's folder.
            XElement list = XElement.Parse(Respond(cls, "UpdateProgramsList", "student1"));
            Assert.Equal("student1", list.Element("payload").Value);
            Assert.Equal(new[] { "week1" }, XElement.Load(Path.Combine(m_Folder, "users", "student1", "programs.xml")).Elements("program").Select(p => p.Element("name").Value));

            // LoadProgram answers with the stored code itself as its payload.
            XElement loaded = XElement.Parse(Respond(cls, "LoadProgram", "<LoadProgram><user>student1</user><program>week1</program></LoadProgram>"));
            Assert.Equal("proc print data=sashelp.class; run;", loaded.Element("payload").Value);
        }

        [Fact]
        public void AssignmentsAreTurnedInAndListed()
        {
            const string cls = "GARRETRA.EC.Task.Responders.SodaForEG";
            string student = Path.Combine(m_Folder, "users", "student1");
            // The program is a .garretra file with a companion folder of the same name, and both
            // should be copied.
            Directory.CreateDirectory(Path.Combine(student, "week1"));
            File.WriteAllText(Path.Combine(student, "week1.garretra"), "proc print; run;");

            Respond(cls, "TurnInAssignment", "<TurnInAssignment><user>student1</user><program>week1</program><professor>prof1</professor></TurnInAssignment>");
            // The copy goes under the professor's folder, in a subfolder named after the student.
            Assert.True(File.Exists(Path.Combine(m_Folder, "users", "prof1", "student1", "week1.garretra")));
            Assert.True(Directory.Exists(Path.Combine(m_Folder, "users", "prof1", "student1", "week1")));
            // turned in again, with no companion folder this time: the new program takes the old one's place
            File.WriteAllText(Path.Combine(student, "week1.garretra"), "proc means; run;");
            Respond(cls, "TurnInAssignment", "<TurnInAssignment><user>student1</user><program>week1</program><professor>prof1</professor></TurnInAssignment>");
            // The second copy replaces the first file, even though no companion folder was sent
            // this time.
            Assert.Equal("proc means; run;", File.ReadAllText(Path.Combine(m_Folder, "users", "prof1", "student1", "week1.garretra")));

            // Unlike the program list, this payload is the path of the written list file, so it is
            // loaded, not parsed.
            string list = XElement.Parse(Respond(cls, "UpdateAssignmentsList", "prof1")).Element("payload").Value;
            Assert.Equal(new[] { "week1" }, XElement.Load(list).Elements("program").Select(p => p.Element("name").Value));
            // NewProgram is asked for a name for student1, and the expected answer is untitled1.
            Assert.Equal("untitled1", XElement.Parse(Respond(cls, "NewProgram", "student1")).Element("payload").Value);

            // An empty .garretra file placed directly in the users folder should be listed by its
            // name without the extension.
            File.WriteAllText(Path.Combine(m_Folder, "users", "shared.garretra"), "");
            Respond(cls, "SodaDirectRequest", "");
            // This list uses Program elements with a name attribute, unlike the program and name
            // elements of the per-user lists.
            Assert.Equal("shared", (string)XElement.Load(Path.Combine(m_Folder, "users", "programs.xml")).Element("Program").Attribute("name"));
        }

        [Fact]
        public void ProcedureModelsGetTheirSyntaxAndRoles()
        {
            // CreateModelXML works on the procedure files in sampleuser's CreateProcs folder, and
            // it reads the shared roles from CreateProcFiles. Both folders are created here.
            string procs = Path.Combine(m_Folder, "users", "sampleuser", "CreateProcs");
            Directory.CreateDirectory(procs);
            Directory.CreateDirectory(Path.Combine(m_Folder, "CreateProcFiles"));
            File.WriteAllText(Path.Combine(m_Folder, "CreateProcFiles", "RolesXElement.xml"), "<Roles><Role/></Roles>");
            // An option name such as "DATA=|input" holds the option text before the bar, so its
            // syntax is expected to become "DATA={0}", with a format slot for the value.
            File.WriteAllText(Path.Combine(procs, "gchart.xml"), "<Procedure><ProcedureOptions><Option><ProcedureOptionName>DATA=|input</ProcedureOptionName>"
                + "<ProcedureOptionType>DV</ProcedureOptionType></Option></ProcedureOptions><ProcedureStatements/></Procedure>");

            Respond("GARRETRA.EC.Task.Responders.ClientTaskUtilities", "CreateModelXML", "");

            // The rewritten file has a new root, with the original Procedure and the Roles element
            // as its children.
            XElement model = XElement.Load(Path.Combine(procs, "gchart.xml"));
            Assert.Equal("DATA={0}", model.Element("Procedure").Element("ProcedureOptions").Element("Option").Element("ProcedureOptionSyntax").Value);
            Assert.NotNull(model.Element("Roles").Element("Role"));
        }

        [Fact]
        public void NewTasksAreListed()
        {
            const string cls = "GARRETRA.EC.Task.Responders.ClientTaskUtilities";
            // CreateNewTask copies this default model into the user's Tasks folder.
            string defaults = Path.Combine(m_Folder, "DefaultProcXML", "ProcGCHART");
            Directory.CreateDirectory(defaults);
            File.WriteAllText(Path.Combine(defaults, "DefaultProc.xml"), "<ProcedureWrapper/>");

            XElement created = XElement.Parse(Respond(cls, "CreateNewTask", "<CreateNewTask><user>sasdemo</user></CreateNewTask>"));
            Assert.Equal("Success", created.Element("Status").Value);
            // The first task of a user with no Tasks folder is expected as Task0.xml. The payload
            // is an absolute path.
            Assert.Equal(Path.Combine(m_Folder, "users", "sasdemo", "Tasks", "Task0.xml"), created.Element("Payload").Value);
            Assert.Equal("<ProcedureWrapper/>", File.ReadAllText(created.Element("Payload").Value));

            // the list is of the user's Tasks folder, not of the Log folder where AddLogEntry writes; the answer is relative to the server's root
            Respond(cls, "AddLogEntry", "<AddLogEntry><user>sasdemo</user><sessionTimeStamp>10:00</sessionTimeStamp><logEntry>opened</logEntry><actionTimeStamp>10:01</actionTimeStamp></AddLogEntry>");
            // The colon of the session time stamp 10:00 becomes a dash in the log file name
            // LOG-10-00.txt.
            Assert.Equal("opened", XElement.Load(Path.Combine(m_Folder, "users", "sasdemo", "Log", "LOG-10-00.txt")).Element("LoggedAction").Element("Action").Value);
            XElement listed = XElement.Parse(Respond(cls, "GetTaskList", "<GetTaskList><user>sasdemo</user></GetTaskList>"));
            // The payload is relative to the server's root and starts with "system", unlike the
            // absolute path CreateNewTask returns.
            Assert.Equal(Path.Combine("system", "users", "sasdemo", "Tasks", "LOG.xml"), listed.Element("Payload").Value);
            Assert.Equal(new[] { "Task0.xml" }, XElement.Load(Path.Combine(m_Folder, "users", "sasdemo", "Tasks", "LOG.xml")).Elements("Task").Select(t => t.Element("TaskName").Value));

            // A user name that climbs out of the users folder is refused with a Failure status
            // instead of a created task.
            XElement outside = XElement.Parse(Respond(cls, "CreateNewTask", "<CreateNewTask><user>../../x</user></CreateNewTask>"));
            Assert.Equal("Failure", outside.Element("Status").Value);
            Assert.Equal("Invalid user name.", outside.Element("Message").Value);
        }

        private const string c_GChartModel = @"<ProcedureWrapper>
  <PreProcedureStatements><Goptions>GOPTIONS RESET=ALL;</Goptions></PreProcedureStatements>
  <Procedure><Name>GCHART DATA=SASHELP.CLASS</Name><ChartType>VBAR</ChartType>
    <ProcedureOptions>
      <ProcedureOption><ProcedureOptionName>ANNOTATE=</ProcedureOptionName><ProcedureOptionSyntax>ANNOTATE={0}</ProcedureOptionSyntax><ProcedureOptionCurrentValue></ProcedureOptionCurrentValue></ProcedureOption>
    </ProcedureOptions>
    <ProcedureStatements>
      <ProcedureStatement><StatementName>VBAR</StatementName><StatementOptions>
        <StatementOption><StatementOptionName>TYPE=</StatementOptionName><StatementOptionSyntax>TYPE={0}</StatementOptionSyntax><StatementOptionCurrentValue>MEAN</StatementOptionCurrentValue><StatementOptionDefaultValue>FREQ</StatementOptionDefaultValue></StatementOption>
        <StatementOption><StatementOptionName>SUMVAR=</StatementOptionName><StatementOptionSyntax>SUMVAR={0}</StatementOptionSyntax><StatementOptionCurrentValue></StatementOptionCurrentValue><StatementOptionDefaultValue></StatementOptionDefaultValue></StatementOption>
      </StatementOptions></ProcedureStatement>
    </ProcedureStatements>
  </Procedure>
  <Roles>
    <Role><RoleName>Chart Variable(s)</RoleName><RoleValues><RoleValue>Age</RoleValue></RoleValues></Role>
    <Role><RoleName>Sum of</RoleName><RoleValues><RoleValue/></RoleValues></Role>
    <Role><RoleName>'By' Grouping</RoleName><RoleValue>Sex</RoleValue></Role>
  </Roles>
  <CachedCode></CachedCode><CurrentLibrary>SASHELP</CurrentLibrary><CurrentDataSet>CLASS</CurrentDataSet>
</ProcedureWrapper>";

        /// <summary>
        /// The model holds one option with no value, two statement options (one set, one empty) and
        /// three roles, so the generated code shows which parts are written and which are skipped.
        /// </summary>
        [Fact]
        public void GChartCodeComesFromTheDesignerModel()
        {
            string defaults = Path.Combine(m_Folder, "DefaultProcXML", "ProcGCHART");
            Directory.CreateDirectory(defaults);
            File.WriteAllText(Path.Combine(defaults, "DefaultProc.xml"), c_GChartModel);

            XElement result = XElement.Parse(Respond("GARRETRA.EC.Task.Responders.ProcGCHART", "GenerateTaskGARRETRACode",
                "<GenerateTaskGARRETRACode><user>sasdemo</user><procName>GCHART</procName><statementName>VBAR</statementName></GenerateTaskGARRETRACode>"));

            Assert.Equal("Success", result.Element("Status").Value);
            string nl = Environment.NewLine;
            // Traced from the model: GOPTIONS, then PROC with the Name text and " ;", then VBAR,
            // the chart role's value Age, the slash, and only the option with a value, TYPE=MEAN.
            // The empty ANNOTATE= and SUMVAR= add nothing. The 'By' Grouping role adds BY Sex
            // before RUN.
            string expected = "GOPTIONS RESET=ALL;" + nl + "PROC GCHART DATA=SASHELP.CLASS ;" + nl + "VBAR" + nl + "Age" + nl + "/" + nl + "TYPE=MEAN" + nl + ";BY Sex; RUN;";
            Assert.Equal(expected, result.Element("Payload").Value);
            // the user's working copy of the model keeps the code
            string working = Path.Combine(m_Folder, "users", "sasdemo", "ProcGCHART", "GCHART.xml");
            // The working copy in the user's ProcGCHART folder takes the name of the procedure,
            // GCHART.xml, and keeps the generated code in CachedCode.
            Assert.Equal(expected, XElement.Load(working).Element("CachedCode").Value);
        }

        [Fact]
        public void GChartDesignerStateFollowsItsChanges()
        {
            string defaults = Path.Combine(m_Folder, "DefaultProcXML", "ProcGCHART");
            Directory.CreateDirectory(defaults);
            File.WriteAllText(Path.Combine(defaults, "DefaultProc.xml"), c_GChartModel);
            // The request's root element is named after the method, with the fixed user, procedure
            // and statement and any extra elements inserted. Only the payload text is returned.
            Func<string, string, string> respond = (method, more) => XElement.Parse(Respond("GARRETRA.EC.Task.Responders.ProcGCHART", method, string.Format(
                "<{0}><user>sasdemo</user><procName>GCHART</procName><statementName>VBAR</statementName>{1}</{0}>", method, more))).Element("Payload").Value;

            // The state answer is a path relative to the server root that uses forward slashes,
            // and it names the statement options file.
            Assert.Equal("system/users/sasdemo/ProcGCHART/GCHARTStatementOptions.xml", respond("GetPropertiesState", ""));
            Assert.Equal("system/users/sasdemo/ProcGCHART/GCHARTStatementOptions.xml",
                respond("UpdateProcProperty", "<propertyName>TYPE=</propertyName><propertyValue>Percentage</propertyValue>"));
            // Adding Weight to the "Sum of" role is expected to fill SUMVAR= and to change the
            // sort ahead of the chart, as checked below.
            respond("UpdateRoleProperty", "<roleName>Sum of</roleName><roleValue>Weight</roleValue><action>Add</action>");
            Assert.Equal("system/users/sasdemo/ProcGCHART/OptionDeltas.xml", respond("GetPropertiesStatementDeltas", ""));

            string working = Path.Combine(m_Folder, "users", "sasdemo", "ProcGCHART");
            // The statement options file holds one element for each statement option of VBAR in
            // the model, TYPE= and SUMVAR=.
            Assert.Equal(2, XElement.Load(Path.Combine(working, "GCHARTStatementOptions.xml")).Elements().Count());
            // the sort ahead of the chart keeps the variable just added
            Assert.StartsWith("PROC SORT DATA=SASHELP.CLASS(KEEP= Age Weight Sex)", XElement.Load(Path.Combine(working, "GCHART.xml")).Element("PreProcedureStatements").Element("ProcSort").Value);
            // The deltas list only the options that changed. The value Percentage given for TYPE=
            // is stored as PERCENT.
            Assert.Equal(new[] { "TYPE=PERCENT", "SUMVAR=Weight" }, XElement.Load(Path.Combine(working, "OptionDeltas.xml")).Elements()
                .Select(o => o.Element("StatementOptionName").Value + o.Element("StatementOptionCurrentValue").Value));
        }

        [Fact]
        public void GChartModelOutsideTheUsersFolderIsRefused()
        {
            // A user of ".." and a procedure name that climbs to /etc would resolve outside the
            // users folder, so the responder answers with a Failure status instead of reading or
            // writing there.
            XElement result = XElement.Parse(Respond("GARRETRA.EC.Task.Responders.ProcGCHART", "GenerateTaskGARRETRACode",
                "<GenerateTaskGARRETRACode><user>..</user><procName>/../../etc</procName><statementName>VBAR</statementName></GenerateTaskGARRETRACode>"));
            Assert.Equal("Failure", result.Element("Status").Value);
            Assert.Equal("The requested path is outside of its base folder.", result.Element("Message").Value);
        }

        // ---- import column information ----

        [Fact]
        public void ImportColumnInfoRoundTrips()
        {
            // The source is a comma-delimited file whose first row holds field names. Two columns
            // differ in type, format, label and inclusion, so each field is carried through the
            // round trip.
            var import = new GARRETRA.EC.Task.SodaForEG_ImportDataClass { srcPath = "/data/class.csv", srcType = "FILE", delimiter = ",", firstRowHasFieldNames = true };
            import.columnInfo.Add(new GARRETRA.EC.Task.ColumnInfo { inc = true, location = 1, name = "Name", srcName = "Name", label = "Student", type = "CHAR", len = 8, format = "$8.", informat = "$8." });
            import.columnInfo.Add(new GARRETRA.EC.Task.ColumnInfo { inc = false, location = 2, name = "Age", srcName = "Age", type = "NUM", len = 8, format = "BEST12.", informat = "BEST12." });

            var copy = new GARRETRA.EC.Task.SodaForEG_ImportDataClass();
            // FromXML fills an empty instance from another's ToXML, and a second ToXML must give
            // the same text.
            copy.FromXML(import.ToXML());

            Assert.Equal(import.ToXML(), copy.ToXML());
            // The missing label reads back as an empty string, as in "Age::NUM", and inc prints as
            // True or False.
            Assert.Equal(new[] { "Name:Student:CHAR:8:$8.:True", "Age::NUM:8:BEST12.:False" },
                         copy.columnInfo.Select(c => string.Join(":", c.name, c.label, c.type, c.len, c.format, c.inc)));
        }

        [Fact]
        public void ImportColumnInfoDropsNamelessEmptyAndRepeatedColumns()
        {
            // a harmless mistake the import checks for: a column given twice, one without a name, one of no length
            var import = new GARRETRA.EC.Task.SodaForEG_ImportDataClass();
            import.FromXML("<SodaForEG_ImportDataClass><columnInfo>"
                + "<column><name>Name</name><len>8</len><label>first</label></column>"
                + "<column><name>Name</name><len>12</len><label>second</label></column>"
                + "<column><name></name><len>8</len></column>"
                + "<column><name>Empty</name><len>0</len></column>"
                + "<column><name>Age</name><len>8</len></column>"
                + "</columnInfo></SodaForEG_ImportDataClass>");
            // Of the two columns named Name only the first is kept, since its label is "first".
            // The nameless column and the column of length 0 are dropped.
            Assert.Equal(new[] { "Name:first", "Age:" }, import.columnInfo.Select(c => c.name + ":" + c.label));
        }
    }

    /// <summary>
    /// The DataAnalysis and SmartAnalytics producers generating SAS code for a data set of a connected workspace
    /// server. Listing a server's libraries and data sets goes through OLE DB, which Mono lacks, so the data set is
    /// the one the producer's lookup would give: a member of a library of the server, built as the directory builds it.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting and the servers' workspace pools are process-wide
    public class DataAnalysisTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own repository file, which holds the metadata the provider reads.
        /// </summary>
        private readonly string m_Repository = Path.Combine(Path.GetTempPath(), "oms-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// This folder is the path of the SALES library, so the Library built in Sales points at a
        /// real directory.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "sales-" + Guid.NewGuid().ToString("N"));
        private readonly Broker m_Broker;
        private readonly Server m_Server;
        private readonly GARRETRAWorkspace m_Workspace;

        public DataAnalysisTests()
        {
            // The shared repository text of the execution tests is the metadata behind the
            // GARRETRAApp server and its libraries.
            File.WriteAllText(m_Repository, ExecutionTests.c_Repository);
            // The setting has to point at the file before the provider connects.
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, m_Repository);
            Directory.CreateDirectory(m_Folder);
            var provider = new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth");
            provider.Connect();
            m_Broker = new Broker(provider);
            // Root.Servers is looked up by server name, and the GARRETRAApp entry of the
            // repository is cast to Server.
            m_Server = (Server)m_Broker.Root.Servers["GARRETRAApp"];
            m_Workspace = m_Server.GetWorkspace();     // connected: the server has its user library
        }

        public void Dispose()
        {
            // The workspace goes back to the server before the server disconnects and the broker
            // is disposed. The files are deleted last, after nothing uses the repository.
            m_Server.ReturnWorkspace(m_Workspace);
            m_Server.Disconnect();
            m_Broker.Dispose();
            File.Delete(m_Repository);
            Directory.Delete(m_Folder, true);
        }

        private Dataset Sales(string member)
        {
            // The library has m_Server, the libref SALES, m_Folder as its path and null as its
            // last argument, which matches the Libref='SALES' sources of the requests.
            return new Dataset(member, new Library(m_Server, "SALES", m_Folder, null));
        }

        private static object Call(string cls, string method, params object[] args)
        {
            Type type = Util.ClassLoader("Task", cls, null);
            return type.InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic,
                                     null, null, args, CultureInfo.InvariantCulture);
        }

        private static NameValueCollection Prepare(string method, params object[] args)
        {
            // Prepare methods return an enumerable of jobs, and Single throws unless exactly one
            // job came back.
            return ((IEnumerable<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.DataAnalysis", method, args)).Single();
        }

        [Fact]
        public void DataAnalysisProducersGenerateTheirCode()
        {
            // The producers write their output members into the server's user library, so the
            // expected code is built around its libref.
            string user = m_Server.UserLibrary.Libref;
            // The fourth argument is a filter. It becomes the WHERE clause of a temporary view
            // that the generated steps read.
            var info = new DataInfo(Sales("CLASS"), "d1", null, "Age > 12");

            NameValueCollection summary = Prepare("PrepareSummary", "r1", info, "Height", "BEST12.");
            Assert.Equal("Task,GARRETRA.EC.Task.Producers.DataAnalysis,PostSummary", summary["PostExecGARRETRA"]);
            Assert.Equal("GARRETRAApp", summary["Server"]);
            Assert.Equal("SALES", summary["Libraries"]);
            string code = summary["Code"];
            // The filter is applied through the view WORK._TEMP_ plus the member name. PROC MEANS
            // reads that view, and the view is dropped afterwards.
            Assert.Contains("CREATE VIEW WORK._TEMP_CLASS AS" + Environment.NewLine + "SELECT * FROM SALES.CLASS" + Environment.NewLine + "WHERE Age > 12;", code);
            // The statistics go to a user-library member named DA plus ten word characters.
            Assert.Matches(@"PROC MEANS DATA=WORK\._TEMP_CLASS NOPRINT;\s+VAR Height;\s+OUTPUT OUT=" + user + @"\.DA\w{10}\(DROP", code);
            Assert.Contains("FORMAT MIN MAX MEAN STD MEDIAN SUM BEST12.;", code);
            Assert.Contains("DROP VIEW WORK._TEMP_CLASS;", code);
            XElement source = XElement.Parse(summary["Data"]).Element("Source");
            // The result data points at the output member, so Library and Libref are both the user
            // libref and LibraryType is UserContent.
            Assert.Equal(user + "|" + user + "|UserContent", string.Join("|", (string)source.Attribute("Library"), (string)source.Attribute("Libref"), (string)source.Attribute("LibraryType")));

            // a data set of the user library: its libname once
            NameValueCollection own = Prepare("PrepareSummary", "r1", new DataInfo(new Dataset("MINE", m_Server.UserLibrary), "d2"), "Height", "BEST12.");
            // Source and output are both in the user library, so its libname statement is written
            // once, not once for each.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(own["Code"], "libname " + user + " BASE '"));

            NameValueCollection counts = Prepare("PrepareCounts", "r2", new DataInfo(Sales("CLASS"), "d1"), "NMiss", "Height", "4");
            // The statistic name passed to PrepareCounts is the prefix of the job type: NMiss
            // gives NMissCounts.
            Assert.Equal("NMissCounts", counts["Type"]);
            Assert.Equal("Task,GARRETRA.EC.Task.Producers.DataAnalysis,PostCounts", counts["PostExecGARRETRA"]);

            NameValueCollection distinct = Prepare("PrepareDistinctValues", "r3", new DataInfo(Sales("CLASS"), "d1"), "Sex");
            Assert.Equal("PostDistinctValues", distinct["PostMethod"]);
            source = XElement.Parse(distinct["Data"]).Element("Source");     // the output member, in the user library
            Assert.Equal(user + "|" + user, (string)source.Attribute("Library") + "|" + (string)source.Attribute("Libref"));
            // Distinct values go to a user-library member named DR plus ten word characters.
            Assert.Matches(@"CREATE TABLE " + user + @"\.DR\w{10} AS", distinct["Code"]);
            Assert.Contains("SELECT DISTINCT Sex" + Environment.NewLine + "    FROM SALES.CLASS", distinct["Code"]);
            Assert.Matches(@"ODS TAGSETS.SASREPORT12 PATH=&sasworkfolder \(URL=''\) FILE='rpt_\w{8}\.srx'", distinct["Code"]);

            NameValueCollection frequencies = Prepare("PrepareFrequencies", "r4", new DataInfo(Sales("CLASS"), "d1"), "Sex");
            Assert.Matches(@"TABLES Sex / MISSING OUT=" + user + @"\.DR\w{10};", frequencies["Code"]);
            source = XElement.Parse(frequencies["Data"]).Element("Source");
            Assert.Equal(user + "|" + user, (string)source.Attribute("Library") + "|" + (string)source.Attribute("Libref"));

            NameValueCollection top25 = Prepare("PrepareTop25DistinctValues", "r5", new DataInfo(Sales("CLASS"), "d1"), "Home Town", "Home town");
            // A variable name containing a space becomes a name literal in the TABLES statement.
            // PERCENT is dropped from the output data set.
            Assert.Contains("TABLES 'Home Town'n / MISSING OUT=WORK._TOP25_(DROP=PERCENT);", top25["Code"]);
            Assert.Contains("TITLE \"Top_Distinct_Values_For_\";", top25["Code"]);
            Assert.Contains("T._RANK_ LABEL=\"Rank\"", top25["Code"]);

            // The last argument true asks for an SVG image. Its image name has the img_ prefix and
            // eight word characters.
            NameValueCollection frequency = Prepare("PrepareFrequency", "r6", new DataInfo(Sales("CLASS"), "d1"), "Sex", "", true);
            Assert.Matches("IMAGENAME=\"img_\\w{8}\" OUTPUTFMT=SVG", frequency["Code"]);
            // The LABEL statement sets the variable's label to the text passed as its label, which
            // here is the variable name.
            Assert.Contains("VBAR Sex / STAT=FREQ;\r\n    LABEL Sex=\"Sex\";", frequency["Code"]);
            Assert.Equal("PostFrequency", frequency["PostMethod"]);

            // With false, no SVG image is requested, and the histogram goes to the report
            // destination instead.
            NameValueCollection distribution = Prepare("PrepareDistribution", "r7", new DataInfo(Sales("CLASS"), "d1"), "Height", false);
            Assert.Contains("DENSITY Height / TYPE=NORMAL;", distribution["Code"]);
            Assert.Contains("ODS TAGSETS.SASREPORT12", distribution["Code"]);
        }

        /// <summary>
        /// Release 9.2 is expected to emit the workaround data step, and 9.4 is not.
        /// </summary>
        [Theory]
        [InlineData("9.2", true)]
        [InlineData("9.4", false)]
        public void ScatterMatrixWorksAroundReleasesBefore93(string release, bool workaround)
        {
            // the release comes from the server through OLE DB: here it is put where the server state keeps it
            object state = typeof(Server).GetField("m_ServerState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Server);
            // The release is written into the server state's private field, so the producer sees
            // it as the connected server's version.
            state.GetType().GetField("m_GARRETRAVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(state, release);

            // Two variables, one of them with a space, check both the name literal in MATRIX and
            // the quoted names in the workaround arrays.
            NameValueCollection job = Prepare("PrepareScatterMatrix", "r8", new DataInfo(Sales("CLASS"), "d1"), "Numeric", new[] { "Height", "Body Weight" });
            string code = job["Code"];
            Assert.Equal("PostScatterMatrix", job["PostMethod"]);
            Assert.Matches(@"ODS HTML FILE='htm_\w{8}\.htm'", code);
            Assert.Matches("IMAGENAME=\"img_\\w{8}\" OUTPUTFMT=PNG;", code);
            // The workaround lists each variable in the cols array and gives each a type in
            // coltypes, in the order the variables were passed.
            Assert.Equal(workaround, code.Contains("    col1 = 'Height';\r\n    col2 = 'Body Weight';\r\n    ARRAY cols {*} $ col1 col2;\r\n"
                                                   + "    coltype1 = 0;\r\n    coltype2 = 1;\r\n    ARRAY coltypes {*} $ coltype1 coltype2;"));
            // With the workaround, a &labelstmt line follows the MATRIX statement before RUN.
            // Without it, RUN follows directly.
            Assert.Contains("MATRIX Height 'Body Weight'n / DIAGONAL=(HISTOGRAM);" + (workaround ? "\r\n    &labelstmt" : "") + Environment.NewLine + "RUN;", code);
        }

        [Fact]
        public void SqlTableQueryCreatesItsMemberInTheUserLibrary()
        {
            // SQLProcess finds servers through the session's DirectoryService, so the service must
            // be logged in first. LoginWith returns the user name.
            var service = (DirectoryService)Util.CurrentSession.GetService("DirectoryService");
            Assert.Equal("sasdemo", service.LoginWith(new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth")));
            try
            {
                // A Table query with an Output element creates the named member instead of
                // returning rows.
                string request = @"<Query Id='9' Type='Table'>
  <Data><Source Id='a' Server='GARRETRAApp' Library='Sales Lib' Libref='SALES' Name='CLASS'/></Data>
  <Columns><Column Source='a' Name='Name'/><Column Source='a' Name='Height'/></Columns>
  <Output Name='TALL'/></Query>";
                var job = ((System.Collections.ObjectModel.Collection<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.SQLProcess", "Execute", request)).Single();

                string user = ((Server)service.Broker.Root.Servers["GARRETRAApp"]).UserLibrary.Libref;
                string code = job["Code"];
                // The output member goes into the user library, so its libname statement has to be
                // in the code.
                Assert.Contains("libname " + user + " BASE '", code);
                Assert.Contains("%macro _eg_conditional_dropds /parmbuff;", code);
                Assert.Contains("%_eg_conditional_dropds(" + user + ".TALL);", code);
                Assert.Contains("PROC SQL;" + Environment.NewLine + "   CREATE TABLE " + user + ".TALL AS" + Environment.NewLine
                                + "   SELECT a.Name, a.Height" + Environment.NewLine + "   FROM SALES.CLASS AS a", code);
                // The conditional drop is asserted to come before CREATE TABLE, so an existing
                // TALL member is dropped before the table is created.
                Assert.True(code.IndexOf("%_eg_conditional_dropds(") < code.IndexOf("CREATE TABLE"));
                // NameValueCollection keys are case-insensitive by default, so "data" and the
                // "Data" read in the other test name the same entry.
                XElement source = XElement.Parse(job["data"]).Element("Source");
                Assert.Equal("9", (string)XElement.Parse(job["data"]).Attribute("Id"));
                Assert.Equal("table|TALL|GARRETRAApp|" + user + "|UserContent", string.Join("|", source.Attributes("Type").Concat(source.Attributes("Name")).Concat(source.Attributes("Server"))
                             .Concat(source.Attributes("Libref")).Concat(source.Attributes("LibraryType")).Select(a => a.Value)));
                // AddToInvoice names the key whose XML describes the new member.
                Assert.Equal("data", job["AddToInvoice"]);
            }
            finally
            {
                // The service is disposed and its cached entry cleared, so a later test in the
                // collection does not pick up this logged-in service.
                service.Dispose();
                Util.CurrentSession.AddCachedObject(typeof(DirectoryService).FullName, null);
            }
        }

        [Fact]
        public void SmartAnalyticsChartsGenerateTheirCode()
        {
            var info = new DataInfo(Sales("CLASS"), "d1");
            XElement xparams = XElement.Parse(@"<Params><ChartType Type='BAR_SIMPLE'/><ChartStatistic Statistic='SUM'/>
                <SortedColumns><Column colName='Sex'/></SortedColumns><Measures><Column colName='Weight'/></Measures>
                <IncludeTitle includeTitle='Weight by sex'/></Params>");
            // BuildJobRequest takes the request type, a request id, the data and the chart
            // parameters. The SGPlot type produces a single job.
            var jobs = (IEnumerable<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.SmartAnalytics", "BuildJobRequest",
                                                               SmartAnalytics.JobRequestType.SGPlot, "r1", info, xparams);
            NameValueCollection job = jobs.Single();
            Assert.Equal("BAR_SIMPLE", job["ChartType"]);
            // ResponseVar comes from the first measure and MainVar from the first sorted column.
            Assert.Equal("Weight", job["ResponseVar"]);
            Assert.Equal("Sex", job["MainVar"]);
            // The IncludeTitle text becomes the TITLE1 statement.
            Assert.Contains("TITLE1 \"Weight by sex\";", job["Code"]);
            Assert.Contains("PROC SGPLOT Data=SALES.CLASS;", job["Code"]);
            Assert.Contains("VBar Sex / Response=Weight STAT=SUM;", job["Code"]);

            // the 9.2 GPLOT line chart, one line per region
            xparams = XElement.Parse(@"<Params><ChartType Type='LINE_GROUP'/><ChartStatistic Statistic='SUM'/><TimeVar colName='Month'/>
                <SortedColumns><Column colName='Region'/></SortedColumns><Measures><Column colName='Sales'/></Measures></Params>");
            job = ((IEnumerable<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.SmartAnalytics", "BuildJobRequest",
                   SmartAnalytics.JobRequestType.V92M3, "r2", new DataInfo(Sales("PRDSALE"), "d1"), xparams)).Single();
            // The V92M3 type is expected to set the ActiveX device before the plot.
            Assert.Contains("OPTIONS DEV=ActiveX;", job["Code"]);
            // The line chart reads the sorted work copy WORK.tempSorted. The measure is plotted
            // against the TimeVar, with one line for each sorted column value.
            Assert.Contains("PROC GPLOT Data=WORK.tempSorted;\nPlot Sales * Month = Region / legend;", job["Code"]);

            // the 9.2 GCHART bar chart of two measures, one bar chart each
            xparams = XElement.Parse(@"<Params><ChartType Type='BAR_SIMPLE'/><ChartStatistic Statistic='SUM'/>
                <SortedColumns><Column colName='Sex'/></SortedColumns><Measures><Column colName='Weight'/><Column colName='Height'/></Measures></Params>");
            job = ((IEnumerable<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.SmartAnalytics", "BuildJobRequest",
                   SmartAnalytics.JobRequestType.V92M3, "r3", info, xparams)).Single();
            // Each measure gets its own VBar statement with SUMVAR and TYPE from the statistic.
            // The statements are joined by bare newline characters.
            Assert.Contains("PROC GChart Data=SALES.CLASS;\nVBar Sex / SUMVAR=Weight TYPE=SUM;\nVBar Sex / SUMVAR=Height TYPE=SUM;\n", job["Code"]);
        }

        [Fact]
        public void BarOffsetsAreSasNumbersInAnyCulture()
        {
            // Two measures with MEAN as the statistic make the producer place the bars side by
            // side, so decimal offsets appear in the code.
            XElement xparams = XElement.Parse(@"<Params><ChartType Type='BAR_SIMPLE'/><ChartStatistic Statistic='MEAN'/>
                <SortedColumns><Column colName='Sex'/></SortedColumns><Measures><Column colName='Weight'/><Column colName='Height'/></Measures></Params>");
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture formats decimals with a comma, so this run shows whether the offsets
            // follow the current culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var job = ((IEnumerable<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.SmartAnalytics", "BuildJobRequest",
                           SmartAnalytics.JobRequestType.SGPlot, "r1", new DataInfo(Sales("CLASS"), "d1"), xparams)).Single();
                // With SGPlot and two measures, the first bar is shifted by -0.3 and the second by
                // -0.1, with width .2. Both use a decimal point despite the German culture.
                Assert.Contains("VBar Sex / Response=Weight discreteoffset=-0.3 barwidth=.2 STAT=MEAN;", job["Code"]);
                Assert.Contains("VBar Sex / Response=Height discreteoffset=-0.1 barwidth=.2 STAT=MEAN;", job["Code"]);

                job = ((IEnumerable<NameValueCollection>)Call("GARRETRA.EC.Task.Producers.SmartAnalytics", "BuildJobRequest",
                       SmartAnalytics.JobRequestType.SGRender, "r1", new DataInfo(Sales("CLASS"), "d1"), xparams)).Single();
                // With SGRender, the first BarChart is marked primary and shifted by -0.5 and the
                // second by -0.4, with width 0.1. They are named VBar0 and VBar1 in measure order.
                Assert.Contains("BarChart X=Sex Y=Weight / primary=true discreteoffset=-0.5 barwidth=0.1 STAT=MEAN name='VBar0';", job["Code"]);
                Assert.Contains("BarChart X=Sex Y=Height /  discreteoffset=-0.4 barwidth=0.1 STAT=MEAN name='VBar1';", job["Code"]);
            }
            finally
            {
                // The culture of the test thread is put back even when an assertion fails, so
                // later tests on the same thread keep the culture they started with.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
