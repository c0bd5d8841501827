/*
 * Tests what scripting exposes for a code task's outputs. Each test writes a small project into
 * the settings folder and opens it through Application. It then reads the task's log, results,
 * generated code and output data, sets styles, saves items to files, mails them into an outbox
 * folder, or reads and prompts for project parameters. The constructor places two style sheets and
 * the HTML result file before any Application starts. OpenSample starts the Application on first
 * use and rewrites the project file on every call. Mail lands in the folder named by the outbox
 * variable, which a test may set and Dispose restores.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GARRETRA.EG.Scripting;
using Xunit;
using File = System.IO.File;

namespace Tests.Scripting
{
    /// <summary>
    /// What a run leaves under an item (log, results, generated code, output data) read, styled, saved and mailed, and
    /// the project parameters set and prompted for, through Application on a project file each test writes.
    /// </summary>
    [Collection("Metadata repository")] // the application data folder, the repository setting and the session are process-wide
    public class OutputTests : IDisposable
    {
        /// <summary>
        /// One flow in which code task p1 links to a log, two results, generated code and an output
        /// data set, and these are what the tests reach from the task. The report, snapshot,
        /// document and file items are unlinked and are found among the container's items. {0} is
        /// the HTML result's file, also used by the File item; {1} is a listing file that nothing
        /// creates. Year is the only required parameter and the only one with a range.
        /// </summary>
        private const string c_Project = @"<EGProject Version='6.1'>
  <Elements>
    <Element Kind='Container' ID='f1' Label='Flow' ContainerType='0'/>
    <Element Kind='CodeTask' ID='p1' Container='f1' Label='Print class' Server='GARRETRAApp'><Text>proc print data=sashelp.class; run;</Text></Element>
    <Element Kind='Log' ID='g1' Container='f1' Label='Log'><Text>NOTE: PROCEDURE PRINT used</Text></Element>
    <Element Kind='Result' ID='r1' Container='f1' Label='HTML - Print' ResultType='HTML' FileName='{0}' Style='Harbour'/>
    <Element Kind='Result' ID='r2' Container='f1' Label='Listing - Print' ResultType='Listing' FileName='{1}'/>
    <Element Kind='Code' ID='k1' Container='f1' Label='Code for Print'><Text>ods html; proc print; run;</Text></Element>
    <Element Kind='Data' ID='o1' Container='f1' Label='WORK.OUT' Server='GARRETRAApp' FileName='/work/out.sas7bdat' Libref='WORK.OUT'/>
    <Element Kind='Report' ID='rp1' Container='f1' Label='Class report'><Text>&lt;Report/&gt;</Text></Element>
    <Element Kind='ReportSnapshot' ID='rs1' Container='f1' Label='Class snapshot'><Text>&lt;Report at='noon'/&gt;</Text></Element>
    <Element Kind='DocBuilder' ID='b1' Container='f1' Label='Class document'><Text>&lt;html&gt;class&lt;/html&gt;</Text></Element>
    <Element Kind='File' ID='x1' Container='f1' Label='print.html' Server='Local' FileName='{0}'/>
  </Elements>
  <Links>
    <Link ID='l1' From='p1' To='g1' Container='f1'/>
    <Link ID='l2' From='p1' To='r1' Container='f1'/>
    <Link ID='l3' From='p1' To='r2' Container='f1'/>
    <Link ID='l4' From='p1' To='k1' Container='f1'/>
    <Link ID='l5' From='p1' To='o1' Container='f1'/>
  </Links>
  <Parameters>
    <Parameter Name='Year' Type='Integer' Label='Which year?' Required='true' Default='2020'><Constraints IntegerRangeMin='2000' IntegerRangeMax='2040' IntegerIncrement='1'/></Parameter>
    <Parameter Name='Rate' Type='Numeric' Label='Rate' Default='0.25'/>
    <Parameter Name='Start' Type='Date' Label='Start date'/>
    <Parameter Name='At' Type='Time' Label='At' Default='08:30:00'/>
    <Parameter Name='Stamp' Type='DateTime' Label='Stamp' Default='2020-01-31T08:30:00'/>
  </Parameters>
</EGProject>";

        private readonly UserSettings m_Settings = new UserSettings("egout-");
        /// <summary>
        /// Set from m_Settings.Folder in the constructor; the project, the result file, saved
        /// copies and the outbox all go under it.
        /// </summary>
        private readonly string m_Folder;
        /// <summary>
        /// Read at construction so Dispose can put the outbox variable back, including null where
        /// it was unset.
        /// </summary>
        private readonly string m_OldOutbox = Environment.GetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting);
        /// <summary>
        /// Null until OpenSample or a test starts the Application; Dispose quits it only when set.
        /// </summary>
        private Application m_App;

        public OutputTests()
        {
            m_Folder = m_Settings.Folder;
            // a style sheet of the user's
            Directory.CreateDirectory(StylesFolder);
            // Harbour is the HTML result's style in the project and Meadow the one set by a test;
            // Sunset has no sheet, which makes it the refused name.
            File.WriteAllText(Path.Combine(StylesFolder, "Harbour.css"), ".body { color: navy; }");
            File.WriteAllText(Path.Combine(StylesFolder, "Meadow.css"), ".body { color: green; }");
            // the result files a run leaves in the workspace's folder
            File.WriteAllText(Path.Combine(m_Folder, "print.html"), "<html><body>Alfred</body></html>");
        }

        public void Dispose()
        {
            // Restoring the variable keeps later tests in the collection from mailing into this
            // test's folder.
            if (m_App != null)
                m_App.Quit();
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, m_OldOutbox);
            m_Settings.Dispose();
        }

        /// <summary>
        /// The same path ApplicationTests builds for its sheet, under m_Settings.AppData, where
        /// style lookup finds the sheets.
        /// </summary>
        private string StylesFolder
        {
            get { return Path.Combine(m_Settings.AppData, "SAS", "EnterpriseGuide", "6.1", "Styles"); }
        }

        /// <summary>
        /// Starts the Application only when a test has not already done so with its own settings,
        /// as the data set test does after writing profiles. The project is then written with
        /// print.html for {0} and missing.lst for {1}, both under m_Folder, and opened with an
        /// empty second argument.
        /// </summary>
        private ISASEGProject OpenSample()
        {
            if (m_App == null)
                m_App = new Application();
            string path = Path.Combine(m_Folder, "out.egp");
            File.WriteAllText(path, string.Format(c_Project, Path.Combine(m_Folder, "print.html"), Path.Combine(m_Folder, "missing.lst")));
            return m_App.Open(path, "");
        }

        /// <summary>
        /// Same HResult check as ApplicationTests.AssertRefused, but it returns the exception so
        /// callers can look at its message or inner exception.
        /// </summary>
        private static ScriptingException Refused(SASEGReturnCodes code, Action action)
        {
            ScriptingException e = Assert.Throws<ScriptingException>(action);
            Assert.Equal(unchecked((int)0x80040000) | (int)code, e.HResult);
            return e;
        }

        [Fact]
        public void ResultsAndReportsGiveTheirFormatStyleAndOutputData()
        {
            ISASEGProject project = OpenSample();
            ISASEGCode code = project.CodeCollection[0];
            ISASEGResult html = code.Results[0];
            // Format is a number per result type: the HTML result gives 0 and the Listing one 3.
            Assert.Equal(0, html.Format);
            Assert.Equal(3, code.Results[1].Format);
            Assert.Equal("Harbour", html.Style);
            // Lower-case "meadow" is matched to Meadow.css and reads back as "Meadow"; the refused
            // "Sunset" leaves it there.
            html.Style = "meadow";
            Assert.Equal("Meadow", html.Style);
            Refused(SASEGReturnCodes.EG_E_INVALID_STYLE, () => html.Style = "Sunset");
            Assert.Equal("Meadow", html.Style);

            // The report is not linked to the code task, so it is picked by name from the flow's
            // items.
            ISASEGReport report = (ISASEGReport)project.ContainerCollection[0].Items.Cast<ISASEGItem>().Single(i => i.Name == "Class report");
            Assert.Equal("", report.Style); // none set
            report.Style = "Harbour";
            Assert.Equal("Harbour", report.Style);
            Refused(SASEGReturnCodes.EG_E_INVALID_STYLE, () => report.Style = "Sunset");
            Assert.Equal("Harbour", report.Style);

            // The output data set's server and file come from the Data element's Server and
            // FileName attributes.
            ISASEGOutputData data = code.OutputDatasets[0];
            Assert.Equal("GARRETRAApp", data.Server);
            Assert.Equal("/work/out.sas7bdat", data.FileName);
        }

        [Fact]
        public void LogResultAndCodeAreSavedToFiles()
        {
            ISASEGCode code = OpenSample().CodeCollection[0];
            string log = Path.Combine(m_Folder, "saved.log"), result = Path.Combine(m_Folder, "saved.html"), program = Path.Combine(m_Folder, "saved.sas");
            // Each save writes the text of its source: the log and code from their Text elements,
            // the HTML result from the content of print.html.
            code.Log.SaveAs(log);
            code.Results[0].SaveAs(result);
            code.SaveAs(program);
            Assert.Equal("NOTE: PROCEDURE PRINT used", File.ReadAllText(log));
            Assert.Equal("<html><body>Alfred</body></html>", File.ReadAllText(result));
            Assert.Equal("proc print data=sashelp.class; run;", File.ReadAllText(program));

            // a result whose file is gone is refused, naming the file saved to
            string listing = Path.Combine(m_Folder, "saved.lst");
            // The listing result points at missing.lst, which does not exist. Saving it fails with
            // EG_E_SAVEASFAILED, the message names the target, and no target file is left.
            ScriptingException e = Refused(SASEGReturnCodes.EG_E_SAVEASFAILED, () => code.Results[1].SaveAs(listing));
            Assert.StartsWith("Could not save to \"" + listing + "\"", e.Message);
            Assert.False(File.Exists(listing));
        }

        [Fact]
        public void LogResultAndCodeAreMailedToTheOutbox()
        {
            string outbox = Path.Combine(m_Folder, "outbox");
            Directory.CreateDirectory(outbox);
            // Setting the variable gives the mail client somewhere to log on;
            // MailIsRefusedWithTheMapiCode shows that logon fails without it.
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, outbox);
            ISASEGCode code = OpenSample().CodeCollection[0];

            // The empty To entry is left out, so the message lists one To address.
            code.Log.SendMail("Outlook", "", new object[] { "ann@example.com", "" }, new object[] { "bob@example.com" }, "The log", "See attached.");
            code.Results[0].SendMail("Outlook", "", new object[] { "ann@example.com" }, new object[0], "The result", "");
            code.SendMail("Outlook", "", new object[] { "ann@example.com" }, new object[0], "The program", "");

            // Each mail becomes its own folder in the outbox holding message.txt and the
            // attachment. Sorting the folder names ordinally is expected to give the order of
            // sending, so the first folder holds the log.
            string[] messages = Directory.GetDirectories(outbox).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => File.ReadAllText(Path.Combine(d, "message.txt"))).ToArray();
            // Attachments are named by the item's label plus an extension for its kind: "Log.log",
            // "HTML - Print.html" and "Print class.sas".
            Assert.Equal(new[] {
                "Profile: Outlook\nTo: ann@example.com\nCc: bob@example.com\nSubject: The log\nAttachment: Log.log\n\nSee attached.",
                "Profile: Outlook\nTo: ann@example.com\nCc: \nSubject: The result\nAttachment: HTML - Print.html\n\n",
                "Profile: Outlook\nTo: ann@example.com\nCc: \nSubject: The program\nAttachment: Print class.sas\n\n" }, messages);
            string first = Directory.GetDirectories(outbox).OrderBy(d => d, StringComparer.Ordinal).First();
            Assert.Equal("NOTE: PROCEDURE PRINT used", File.ReadAllText(Path.Combine(first, "Log.log")));
            // The slash is replaced with an underscore in the attachment name, so "Print 1/2"
            // gives "Print 1_2.sas".
            code.Name = "Print 1/2";
            code.SendMail("Outlook", "", new object[] { "ann@example.com" }, new object[0], "The program", "");
            Assert.Single(Directory.GetFiles(outbox, "Print 1_2.sas", SearchOption.AllDirectories));
        }

        [Fact]
        public void ReportSnapshotAndDocumentAreSavedAndReportDocumentFileAndProjectMailed()
        {
            string outbox = Path.Combine(m_Folder, "outbox");
            Directory.CreateDirectory(outbox);
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, outbox);
            ISASEGProject project = OpenSample();
            // None of these items is linked to the code task, so each is found by its label among
            // the flow's items.
            ISASEGItem[] items = project.ContainerCollection[0].Items.Cast<ISASEGItem>().ToArray();
            var report = (ISASEGReport)items.Single(i => i.Name == "Class report");
            var document = (ISASEGDocumentBuilder)items.Single(i => i.Name == "Class document");
            // Each save writes the item's Text with its XML entities decoded, e.g.
            // "&lt;Report/&gt;" becomes "<Report/>".
            report.SaveAs(Path.Combine(m_Folder, "report.srx"));
            ((ISASEGReport)items.Single(i => i.Name == "Class snapshot")).SaveAs(Path.Combine(m_Folder, "snapshot.srx"));
            document.SaveAs(Path.Combine(m_Folder, "document.htm"));
            Assert.Equal(new[] { "<Report/>", "<Report at='noon'/>", "<html>class</html>" },
                new[] { "report.srx", "snapshot.srx", "document.htm" }.Select(f => File.ReadAllText(Path.Combine(m_Folder, f))));

            object[] to = { "ann@example.com" }, none = new object[0];
            // Profile and password are empty strings here. The report goes as .srx, the document
            // as .htm, the File item under its own name print.html, and the project as out.egp;
            // the snapshot is not mailed on its own.
            report.SendMail("", "", to, none, "s", "");
            document.SendMail("", "", to, none, "s", "");
            ((ISASEGFile)items.Single(i => i.Name == "print.html")).SendMail("", "", to, none, "s", "");
            project.SendMail("", "", to, none, "s", "");
            // Every file other than message.txt, across all mail folders, is keyed by file name;
            // ToDictionary throws if two share a name.
            var sent = Directory.GetFiles(outbox, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "message.txt")
                .ToDictionary(f => Path.GetFileName(f), f => File.ReadAllText(f));
            Assert.Equal(new[] { "Class document.htm", "Class report.srx", "out.egp", "print.html" }, sent.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal("<html><body>Alfred</body></html>", sent["print.html"]);
            // The project attachment holds the snapshot and is written anew: its attributes are
            // double-quoted where the file OpenSample wrote used single quotes.
            Assert.Contains("Label=\"Class snapshot\"", sent["out.egp"]);
        }

        [Fact]
        public void MailIsRefusedWithTheMapiCode()
        {
            // The log is taken while an outbox may still be set; only the mail call needs the
            // variable cleared.
            ISASEGLog log = OpenSample().CodeCollection[0].Log;
            // no outbox: the mail client cannot log on
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, null);
            // With no outbox the refusal is EG_E_MAPI_LOGIN_FAILURE.
            Refused(SASEGReturnCodes.EG_E_MAPI_LOGIN_FAILURE, () => log.SendMail("", "", new object[] { "ann@example.com" }, new object[0], "s", "t"));

            string outbox = Path.Combine(m_Folder, "outbox");
            Directory.CreateDirectory(outbox);
            Environment.SetEnvironmentVariable(Stubs.Mapi.SimpleMapi.OutboxSetting, outbox);
            // no recipient (empty names are left out), and an address that does not resolve
            Refused(SASEGReturnCodes.EG_E_MAPI_INVALID_RECIPS, () => log.SendMail("", "", new object[] { "" }, new object[0], "s", "t"));
            // A bare name without an address form is refused as unknown, while full addresses went
            // through in the other mail tests.
            Refused(SASEGReturnCodes.EG_E_MAPI_UNKNOWN_RECIPIENT, () => log.SendMail("", "", new object[] { "ann" }, new object[0], "s", "t"));
            // No refused attempt leaves a mail folder behind.
            Assert.Empty(Directory.GetDirectories(outbox));
        }

        [Fact]
        public void SaveAsDatasetLooksUpTheTargetLibraryThroughOleDb()
        {
            // Only this test needs the repository, a profile and credentials. It writes them and
            // starts the Application itself, and OpenSample then reuses that Application.
            m_Settings.WriteRepository();
            string profile = "Meta " + Guid.NewGuid().ToString("N").Substring(0, 8);
            m_Settings.WriteProfiles(profile, profile);
            // Credentials are given both for the profile and for the workspace server, so neither
            // lookup stops for lack of them.
            m_Settings.WriteCredentials("credentials.xml", profile, "sasdemo", "pw", "GARRETRAApp", "sasdemo", "pw");
            m_App = new Application();
            m_App.PromptForCredentials = false; // no credentials dialog
            ISASEGOutputData data = OpenSample().CodeCollection[0].OutputDatasets[0];

            // An unknown server is refused with EG_E_SAVEASDATASETFAILED, and the cause is kept as
            // the inner exception.
            ScriptingException unknown = Refused(SASEGReturnCodes.EG_E_SAVEASDATASETFAILED, () => data.SaveAsDataset("NoSuchApp", "SASUSER", "OUT"));
            Assert.Equal("There is no server \"NoSuchApp\".", unknown.InnerException.Message);
            // the server's libraries are read through OLE DB, which Mono does not have
            ScriptingException oleDb = Refused(SASEGReturnCodes.EG_E_SAVEASDATASETFAILED, () => data.SaveAsDataset("GARRETRAApp", "SASUSER", "OUT"));
            Assert.Equal("OleDb is not implemented.", oleDb.InnerException.Message);
        }

        [Fact]
        public void ParameterValuesAreTakenByTheirType()
        {
            ISASEGProject project = OpenSample();
            ISASEGProjectParameter rate = project.GetParamByName("Rate"), start = project.GetParamByName("Start");
            ISASEGProjectParameter at = project.GetParamByName("At"), stamp = project.GetParamByName("Stamp");
            // Values are strings; Start has no default, so it reads as empty.
            Assert.Equal(new[] { "0.25", "", "08:30:00", "2020-01-31T08:30:00" }, new[] { rate.Value, start.Value, at.Value, stamp.Value });
            Assert.Equal("", start.DefaultValue); // none given

            // Values are parsed by their type and read back normalised, so "0.50" comes back as
            // "0.5".
            rate.Value = "0.50";
            start.Value = "2024-02-29";
            at.Value = "17:05:00";
            stamp.Value = "2024-02-29T17:05:00";
            Assert.Equal(new[] { "0.5", "2024-02-29", "17:05:00", "2024-02-29T17:05:00" }, new[] { rate.Value, start.Value, at.Value, stamp.Value });

            // a value not of the parameter's type is refused and the value stays
            Assert.Throws<FormatException>(() => start.Value = "29.02.2024");
            // A day-first date and a word for an integer both throw FormatException.
            Assert.Throws<FormatException>(() => project.GetParamByName("Year").Value = "twenty");
            Assert.Equal("2024-02-29", start.Value);
            // Year keeps its default of 2020 after the failed set.
            Assert.Equal("2020", project.GetParamByName("Year").Value);
        }

        [Fact]
        public void PromptForValuesSetsWhatIsEnteredOnOkAndNothingOnCancel()
        {
            // OK stores the typed 2031 in the first parameter, Year. Cancel keeps 2031 even though
            // 1999 was typed.
            ISASEGProjectParameterList parameters = OpenSample().Parameters;
            Assert.True(AnswerPrompt(parameters, "2031", true));
            Assert.Equal("2031", parameters[0].Value);
            Assert.False(AnswerPrompt(parameters, "1999", false));
            Assert.Equal("2031", parameters[0].Value);
        }

        /// <summary>Shows the dialog; once it is up, types value into the first box and presses OK or Cancel.</summary>
        private static bool AnswerPrompt(ISASEGProjectParameterList parameters, string value, bool ok)
        {
            // Written by the answering thread and read after Join. It stays null if the dialog
            // never shows, and the Length check then throws.
            string[] shown = null;
            // PromptForValues blocks until the dialog closes, so the answer comes from another
            // thread. That thread polls every 100 ms, up to 300 times (about 30 seconds), for a
            // form titled "Project Parameters" whose handle exists.
            var answerer = new System.Threading.Thread(() =>
            {
                for (int i = 0; i < 300; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                        .FirstOrDefault(f => f.Text == "Project Parameters");
                    if (form == null || !form.IsHandleCreated)
                        continue;
                    // The controls are touched only through BeginInvoke, on the form's own thread.
                    // The texts are captured before the first box is overwritten, so shown holds
                    // what the dialog displayed.
                    form.BeginInvoke((Action)(() =>
                    {
                        var boxes = Boxes(form).ToArray();
                        shown = boxes.Select(b => b.Text).ToArray();
                        boxes[0].Text = value;
                        ((System.Windows.Forms.Button)(ok ? form.AcceptButton : form.CancelButton)).PerformClick();
                    }));
                    // Stops polling once the answer is queued; if no dialog appears within the
                    // tries, the thread ends with nothing clicked.
                    return;
                }
            });
            // A background thread, so one still polling cannot keep the process alive.
            answerer.IsBackground = true;
            answerer.Start();
            // The returned value is the dialog's outcome, true after OK and false after Cancel, as
            // the test checks.
            bool result = parameters.PromptForValues(IntPtr.Zero);
            // Join makes sure shown has been written before it is read.
            answerer.Join();
            Assert.Equal(parameters.Count, shown.Length); // a box per parameter, filled with its value
            // The second box shows the second parameter's value, Rate's 0.25 here.
            Assert.Equal(parameters[1].Value, shown[1]);
            return result;
        }

        /// <summary>
        /// Walks the control tree depth first in Controls order and yields each TextBox before any
        /// boxes nested in it, so boxes[0] is the first one met that way.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<System.Windows.Forms.TextBox> Boxes(System.Windows.Forms.Control control)
        {
            foreach (System.Windows.Forms.Control c in control.Controls)
            {
                if (c is System.Windows.Forms.TextBox)
                    yield return (System.Windows.Forms.TextBox)c;
                foreach (var b in Boxes(c))
                    yield return b;
            }
        }
    }
}
