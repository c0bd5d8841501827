/*
 * Drives the task execution path from start to finish. A producer is named by an
 * "assembly,class,method" spec, loaded with Util.ClassLoader and invoked by reflection to turn an
 * XML request into jobs. ExecutionService then runs those jobs on the application server that
 * c_Repository declares and returns one invoice per job. The constructor writes the repository to
 * a per-test temp folder, points the repository setting at it and logs the directory in before any
 * job runs; JobCompleted feeds m_Completed. Environment variables, the current session and the
 * mail host are process-wide, so tests that change them restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Session;
using GARRETRA.EC.Task;
using GARRETRA.EC.Workspace;
using Stubs.Smtp;
using Stubs.Wip;
using Xunit;
using Util = GARRETRA.EC.Utilities.Util;

namespace Tests.Task
{
    /// <summary>
    /// Producers called by name as the mid-tier host calls them, their jobs run by ExecutionService on the workspace
    /// stand-in of a server the metadata repository stand-in holds (logged in as the host does).
    /// </summary>
    [Collection("Metadata repository")] // the repository setting and the servers' workspace pools are process-wide
    public class ExecutionTests : IDisposable
    {
        // a metadata server, the workspace server GARRETRAApp and the BIP tree (DataAnalysisTests use it too)
        internal const string c_Repository = @"<Repository Id='A0000001.A5TST005' Name='Foundation'>
<Person Id='A5TST005.P0000001' Name='sasdemo' DisplayName='SAS Demo' UsageVersion='1000000'>
 <Logins><Login Id='A5TST005.L0000001' UserID='sasdemo' Password='pw'><Domain><AuthenticationDomain Id='A5TST005.D0000001' Name='DefaultAuth'/></Domain></Login></Logins></Person>
<ServerContext Id='A5TST005.M0000001' Name='GARRETRAMeta'><UsingComponents><LogicalServer Id='A5TST005.M0000002' Name='Meta Logical' ClassIdentifier='0217E202-B560-11DB-AD91-001083FF6836'>
 <UsingComponents><ServerComponent Id='A5TST005.M0000003' Name='Meta Server'><SourceConnections><TCPIPConnection Id='A5TST005.M0000004' HostName='127.0.0.1' Port='8561'/></SourceConnections></ServerComponent></UsingComponents>
</LogicalServer></UsingComponents></ServerContext>
<ServerContext Id='A5TST005.W0000001' Name='GARRETRAApp' Desc='App server' ClassIdentifier='GARRETRA Application Server' UsageVersion='1000000'><UsingComponents>
 <LogicalServer Id='A5TST005.W0000002' Name='App Workspace' ClassIdentifier='440196D4-90F0-11D0-9F41-00A024BB830C'><UsingComponents><ServerComponent Id='A5TST005.W0000003' Name='App Server'>
  <SourceConnections><TCPIPConnection Id='A5TST005.W0000004' HostName='127.0.0.1' Port='8591'><Domain><AuthenticationDomain ObjRef='A5TST005.D0000001'/></Domain></TCPIPConnection></SourceConnections>
 </ServerComponent></UsingComponents></LogicalServer></UsingComponents></ServerContext>
<SoftwareComponent Id='A5TST005.C0000001' Name='BIP Service'><SoftwareTrees><Tree Id='A5TST005.F0000001' Name='Shared Data' TreeType='BIP Folder' PublicType='Folder' UsageVersion='1000000'/></SoftwareTrees></SoftwareComponent>
</Repository>";

        /// <summary>
        /// InvokeMember with these flags finds only static non-public methods and calls them with a
        /// null target, which is how each producer, responder and Prepare method here is reached.
        /// </summary>
        private const BindingFlags c_Method = BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic;
        /// <summary>
        /// A new folder per test instance, named with 32 hex digits, so runs never share
        /// repository, mail or stored flow files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "exec-" + Guid.NewGuid().ToString("N"));
        private readonly DirectoryService m_Directory;
        private readonly RemoteSession m_Session;
        private readonly ExecutionService m_Execution;
        /// <summary>
        /// Filled by the JobCompleted handler in completion order; each test gets a fresh list with
        /// its fresh instance.
        /// </summary>
        private readonly List<Invoice> m_Completed = new List<Invoice>();

        public ExecutionTests()
        {
            // The repository file and its setting come before the login, whose host, port,
            // credentials and domain match what c_Repository declares for its metadata server.
            System.IO.Directory.CreateDirectory(m_Folder);
            System.IO.File.WriteAllText(Path.Combine(m_Folder, "repository.xml"), c_Repository);
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, Path.Combine(m_Folder, "repository.xml"));
            m_Directory = (DirectoryService)Util.CurrentSession.GetService("DirectoryService");
            m_Directory.LoginWith(new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth"));
            m_Session = new RemoteSession("sasdemo");
            m_Execution = new ExecutionService(m_Session);
            m_Execution.JobCompleted += (sender, invoice) => m_Completed.Add(invoice);
        }

        public void Dispose()
        {
            // Broker and session go first, then the folder, deleted recursively because tests put
            // mail, stored flows and extra repositories in it.
            m_Directory.Broker.Dispose();
            m_Session.Dispose();
            System.IO.Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Splits spec into assembly, class and method:
        /// "Task,GARRETRA.EC.Task.Producers.PhoenixV1,GARRETRACode" gives "Task", the class name
        /// and "GARRETRACode". The static method gets the request string, and its result is cast to
        /// the job collection. A spec with fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        private static Collection<NameValueCollection> Produce(string spec, string request)
        {
            var parts = spec.Split(',');
            return (Collection<NameValueCollection>)Util.ClassLoader(parts[0], parts[1], null).InvokeMember(parts[2], c_Method, null, null,
                new object[] { request }, CultureInfo.InvariantCulture);
        }

        /// <summary>Calls the producer by name and runs its jobs, as the host does.</summary>
        private IList<Invoice> Run(string spec, string request)
        {
            // Execute receives the producer's class along with the jobs that class produced.
            var parts = spec.Split(',');
            return m_Execution.Execute(Util.ClassLoader(parts[0], parts[1], null), Produce(spec, request));
        }

        private Server App
        {
            // Looked up by the name c_Repository gives its application ServerContext; the cast
            // expects that entry to be a Server.
            get { return (Server)m_Directory.Broker.Root.Servers["GARRETRAApp"]; }
        }

        /// <summary>
        /// Each row gives a producer spec, its request and a line the log must contain. The rows
        /// cover plain code, CDATA code, an input whose tempName is replaced in the code, and a
        /// producer that takes raw code instead of XML.
        /// </summary>
        [Theory]
        [InlineData("Task,GARRETRA.EC.Task.Producers.PhoenixV1,GARRETRACode",
            "<Request><Server>GARRETRAApp</Server><Code>proc print data=sashelp.class; run;</Code></Request>", "proc print data=sashelp.class; run;")]
        [InlineData("Task,GARRETRA.EC.Task.Producers.PhoenixV1,GARRETRASubmit",
            "<Request><Server>GARRETRAApp</Server><Inputs><Input tempName='$SASDATASET1'>SASHELP.CLASS</Input></Inputs><Code>data a; set {$SASDATASET1}; run;</Code></Request>",
            "data a; set SASHELP.CLASS; run;")]
        [InlineData("Task,GARRETRA.EC.Task.Producers.GARRETRAProcess,Execute",
            "<Request Id='7'><Garretra Server='GARRETRAApp' Name='means'><![CDATA[proc means data=sashelp.class; run;]]></Garretra></Request>",
            "proc means data=sashelp.class; run;")]
        [InlineData("Task,GARRETRA.EC.Task.Producers.SodaForEG,SubmitGARRETRACode",
            "<Request><Server>GARRETRAApp</Server><Code>proc freq data=sashelp.class; run;</Code></Request>", "proc freq data=sashelp.class; run;")]
        [InlineData("Task,GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities,SubmitGARRETRACode",
            "<Request><Server>GARRETRAApp</Server><Code><![CDATA[proc sort data=sashelp.class; by age; run;]]></Code></Request>", "proc sort data=sashelp.class; by age; run;")]
        [InlineData("Task,GARRETRA.EC.Task.Producers.CAMTest,RunGARRETRACodeTest", "proc sort data=sashelp.class; by name; run;", "proc sort data=sashelp.class; by name; run;")]
        public void WrappedCodeIsSubmittedAndItsLogComesBackInTheInvoice(string producer, string request, string line)
        {
            // Single asserts the request became exactly one job and so one invoice.
            var invoice = Run(producer, request).Single();

            Assert.Equal(eJobResult.Success, invoice.JobResult);
            // Each log line is cut at CRLF and its first 13 characters are dropped, the width of
            // the prefix shown. Lines of 13 characters or fewer become empty and are filtered out,
            // so the first and last entries are real statements.
            var log = invoice.Output["log"].Split(new[] { "\r\n" }, StringSplitOptions.None)
                .Select(l => l.Length > 13 ? l.Substring(13) : string.Empty).Where(l => l.Length > 0).ToList();   // "s 12         text"
            Assert.Equal(";*';*\";*/;QUIT;RUN;", log.First());                             // prologue first
            Assert.Contains(log, l => l.StartsWith(line, StringComparison.Ordinal));
            Assert.Equal("ODS _ALL_ CLOSE;", log.Last());                                   // epilogue last
            // Same, not Equal: the completion event must hand out the very invoice Execute
            // returned, and only once.
            Assert.Same(invoice, m_Completed.Single());
        }

        [Fact]
        public void TimeSeriesCodeWritesToTheUserLibrary()
        {
            // {$1} in the code is expected to be replaced by the server's user library name, as
            // the assertion below spells out.
            var invoice = Run("Task,GARRETRA.EC.Task.Producers.TimeSeries,TimeSeriesCollection",
                "<Request><Code>proc sort data=sashelp.air out={$1}.air; by date; run;</Code></Request>").Single();

            Assert.Equal(eJobResult.Success, invoice.JobResult);
            Assert.Contains(string.Format("out={0}.air;", App.UserLibrary.Name), invoice.Output["log"]);
        }

        [Theory]
        [InlineData("Code", "Code.garretra", "<Code>proc sgplot data=sashelp.class; scatter x=height y=weight; run;</Code>", "proc sgplot")]
        [InlineData("TaskExplorerTask", "TE2.garretra", "<TaskNumber>2</TaskNumber><DataSet>SASHELP.CLASS</DataSet>", "SASHELP.CLASS")]
        public void GARRETRATestJobsFillTheirTemplates(string job, string name, string request, string line)
        {
            // The template lives in the temp folder under the job's file name; any file already
            // there is read first and put back in finally.
            var template = Path.Combine(Path.GetTempPath(), name);
            var kept = System.IO.File.Exists(template) ? System.IO.File.ReadAllText(template) : null;
            // Numbered placeholders for the producer to fill; {1} sits in the image name statement
            // and {3} on the line right after it.
            System.IO.File.WriteAllText(template, "{0}\nods graphics / imagename=\"{1}\";\n{3}\n{2}");
            try
            {
                // Index 3 must come back as ReturnData, so the request's index is carried through
                // to the invoice.
                var invoice = Run("Task,GARRETRA.EC.Task.Producers.GARRETRATest," + job, "<Request><Index>3</Index>" + request + "</Request>").Single();

                Assert.Equal(eJobResult.Success, invoice.JobResult);
                Assert.Equal("3", invoice.Output["ReturnData"]);
                // The image name must be img_ plus eight letters or digits. The next log line,
                // after its CRLF and 13-character prefix, must begin with the expected text, the
                // line the template fills from {3}.
                Assert.Matches("ods graphics / imagename=\"img_[A-Za-z0-9]{8}\";\r\n.{13}" + line, invoice.Output["log"]);
            }
            finally
            {
                // A template that did not exist before is deleted; one that did gets its old
                // content back.
                if (kept == null)
                    System.IO.File.Delete(template);
                else
                    System.IO.File.WriteAllText(template, kept);
            }
        }

        /// <summary>The workspace's WORK folder, where the ODS statements write (the stand-in runs no SAS: tests put the output there).</summary>
        private string WorkFolder()
        {
            // Borrows a workspace and assigns a temporary fileref only to read its path. It then
            // releases the fileref and returns the workspace to the server before the path is
            // used.
            var ws = App.GetWorkspace();
            string fileref, path;
            ws.Workspace.FileService.AssignFileref("", "TEMP", null, "", out fileref);
            ws.Workspace.FileService.FindFileref(fileref, out path);
            ws.Workspace.FileService.DeassignFileref(fileref);
            App.ReturnWorkspace(ws);
            return Path.GetDirectoryName(path);
        }

        [Fact]
        public void OutputFilesOfTheJobFolderComeBackThroughTheSessionFolder()
        {
            var work = WorkFolder();
            System.IO.File.WriteAllText(Path.Combine(work, "htm_test.htm"), "<html><body><table><tbody><tr><td>WORK</td></tr></tbody></table></body></html>");

            var invoice = Run("Task,GARRETRA.EC.Task.Producers.PhoenixV1,GARRETRACode",
                "<Request><Server>GARRETRAApp</Server><Code>proc datasets; run;</Code></Request>").Single();

            Assert.Equal("htm_test.htm", invoice.Output["htm"]);
            Assert.Equal(m_Session.TempFolderPath, invoice.Output["rootpath"]);
            Assert.Contains("<td>WORK</td>", System.IO.File.ReadAllText(Path.Combine(invoice.Output["rootpath"], "htm_test.htm")));
            // The file is expected to be moved: present in the session folder named by rootpath
            // and gone from the work folder.
            Assert.False(System.IO.File.Exists(Path.Combine(work, "htm_test.htm")));
        }

        [Theory]
        [InlineData("PrepareFrequencies", "Sex")]
        [InlineData("PrepareDistinctValues", "Sex")]
        [InlineData("PrepareTop25DistinctValues", "Sex", "Sex")]
        [InlineData("PrepareFrequency", "Sex", "", false)]
        [InlineData("PrepareDistribution", "Height", false)]
        public void DataAnalysisJobOutputReachesItsPostMethod(string prepare, params object[] args)
        {
            var work = WorkFolder();    // connected: the server has its user library
            // The CLASS dataset in the server's user library, under the id d1.
            var info = new GARRETRA.EC.Task.Producers.DataInfo(new Dataset("CLASS", App.UserLibrary), "d1");
            var analysis = Util.ClassLoader("Task", "GARRETRA.EC.Task.Producers.DataAnalysis", null);
            // Extra row values are appended to the request id and DataInfo, so the row
            // "PrepareFrequency","Sex","",false calls PrepareFrequency("r1", info, "Sex", "",
            // false). The returned jobs are copied into the Collection that Execute takes.
            var jobs = new Collection<NameValueCollection>(((IEnumerable<NameValueCollection>)analysis.InvokeMember(prepare, c_Method, null, null,
                new object[] { "r1", info }.Concat(args).ToArray(), CultureInfo.InvariantCulture)).ToList());
            // what the job's ODS XML statement writes
            System.IO.File.WriteAllText(Path.Combine(work, System.Text.RegularExpressions.Regex.Match(jobs[0]["Code"], "ODS XML FILE='(.*?)'").Groups[1].Value), ProducerTests.c_OdsXml);

            // By now the file named in the first job's ODS XML FILE='...' statement already holds
            // ProducerTests.c_OdsXml. The lazy match stops at the first closing quote.
            var invoice = m_Execution.Execute(analysis, jobs).Single();

            Assert.Equal(eJobResult.Success, invoice.JobResult);
            // Each child of the result element becomes name=value; the expected row comes from
            // ProducerTests.c_OdsXml whichever Prepare method built the job.
            Assert.Equal(new[] { "Sex=F", "Frequency=9", "Percent=47.37" }, XElement.Parse(invoice.Output["result"]).Elements().Select(e => e.Name + "=" + e.Value));
        }

        [Fact]
        public void EmailReachesTheMailHost()
        {
            var attachment = Path.Combine(m_Folder, "report.txt");
            System.IO.File.WriteAllText(attachment, "Sales are up.");
            // MailHostname is static, so its old value is kept and restored in finally.
            var host = RemoteSession.MailHostname;
            // The try/finally is the body of the using, so the host name is restored before the
            // receiver is disposed.
            using (var smtp = new SmtpReceiver(Path.Combine(m_Folder, "mail")))
            try
            {
                RemoteSession.MailHostname = smtp.Address;
                var invoice = Run("Task,GARRETRA.EC.Task.Producers.PhoenixV1,Email", string.Format(
                    "<Request><To>analyst@example.com</To><From>host@example.com</From><Subject>Weekly report</Subject><Inputs><Input>{0}</Input></Inputs></Request>",
                    attachment)).Single();

                Assert.Equal(eJobResult.Success, invoice.JobResult);
                var message = System.IO.File.ReadAllText(smtp.Messages.Single());
                Assert.Contains("X-Envelope-To: analyst@example.com", message);
                Assert.Contains("Subject: Weekly report", message);
                Assert.Contains("filename=report.txt", message);
                // The attachment text is expected base64-encoded in the message.
                Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("Sales are up.")), message);
            }
            finally
            {
                RemoteSession.MailHostname = host;
            }
        }

        private const string c_Flow = @"<ProcessFlow id='{0}'>
  <Step id='fetch'><Producer>Task,GARRETRA.EC.Task.Producers.CAMTest,BuoyFetch</Producer>
    <Outputs><Output>$LOCALFILE1</Output></Outputs><Parameters><ID>{1}</ID><Server>GARRETRAApp</Server></Parameters></Step>
  <Step id='upload'><Producer>Task,GARRETRA.EC.Task.Producers.CAMTest,BuoyUpload</Producer>
    <Inputs><Input>$LOCALFILE1</Input></Inputs><Outputs><Output server='GARRETRAApp'>$SASFILE1</Output><Output>@uploaded</Output></Outputs>
    <Parameters><Server>GARRETRAApp</Server></Parameters><Dependencies>fetch</Dependencies></Step>
  <Step id='import'><Producer>Task,GARRETRA.EC.Task.Producers.PhoenixV1,GARRETRASubmit</Producer>
    <Inputs><Input>$SASFILE1</Input><Input>@uploaded</Input></Inputs>
    <Parameters><Server>GARRETRAApp</Server><Code>data buoy; infile ""{{$SASFILE1}}""; input wspd; run;</Code></Parameters></Step>
</ProcessFlow>";

        /// <summary>Runs the buoy flow (HTTPGet from the loopback server, upload to the server, code reading it) with the given request.</summary>
        private IList<Invoice> RunBuoyFlow(Func<string, string> request)
        {
            // request receives the unformatted flow and decides what to send: a formatted inline
            // flow, or just the id of a stored one.
            return WithBuoyServer(() => Run("Task,GARRETRA.EC.Task.Producers.PhoenixV1,ProcessFlow", request(c_Flow)));
        }

        /// <summary>Calls action with the buoy data URL setting pointing at a loopback server holding buoy 41002.</summary>
        private static T WithBuoyServer<T>(Func<T> action)
        {
            // The setting's old value is kept so finally can put it back before the loopback
            // server is disposed.
            var url = Environment.GetEnvironmentVariable("CAMTEST_BUOYDATA_URL");
            using (var http = new WipServer(null))
            {
                http.AddHandler("/data/realtime2/41002.txt", ctx => { var b = System.Text.Encoding.ASCII.GetBytes("5.1\n5.8\n"); ctx.Response.OutputStream.Write(b, 0, b.Length); });
                // {0} is left for the buoy id, so 41002 maps to the handled path and 99999 to
                // none.
                Environment.SetEnvironmentVariable("CAMTEST_BUOYDATA_URL", http.BaseUrl + "data/realtime2/{0}.txt");
                try
                {
                    return action();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("CAMTEST_BUOYDATA_URL", url);
                }
            }
        }

        [Fact]
        public void ProcessFlowStepsRunInDependencyAndPipeOrder()
        {
            Collection<NameValueCollection> jobs = null;
            // jobs is assigned inside the lambda so the produced jobs can be inspected after they
            // ran.
            var invoices = WithBuoyServer(() => m_Execution.Execute(Util.ClassLoader("Task", "GARRETRA.EC.Task.Producers.PhoenixV1", null),
                jobs = Produce("Task,GARRETRA.EC.Task.Producers.PhoenixV1,ProcessFlow", "<Request>" + string.Format(c_Flow, "f", "41002") + "</Request>")));
            // Dependencies are expected as job indexes: upload depends on job 0, while fetch and
            // import have none.
            Assert.Equal(new[] { null, "0", null }, jobs.Select(j => j["dependencies"]));
            // upload's output pipe and import's input pipe must be one value, named after
            // @uploaded.
            Assert.Equal(jobs[1]["OutPipe"], jobs[2]["InPipe"]);
            Assert.StartsWith("@uploaded", jobs[2]["InPipe"]);

            // ReturnData carries each step id, so m_Completed shows the completion order.
            Assert.Equal(new[] { "fetch", "upload", "import" }, m_Completed.Select(i => i.Output["ReturnData"]));
            Assert.All(invoices, i => Assert.Equal(eJobResult.Success, i.JobResult));
            // RemotePath, the server file the upload wrote, must hold the fetched data.
            var remote = invoices[1].Output["RemotePath"];
            Assert.StartsWith("5.1\n5.8\n", System.IO.File.ReadAllText(remote));              // fetched, then put on the server
            // In the import code, {$SASFILE1} must have become that remote path.
            Assert.Contains(string.Format("data buoy; infile \"{0}\"; input wspd; run;", remote), invoices[2].Output["log"]);
        }

        [Fact]
        public void FlowStepPostMethodRunsOnItsOwnProducer()
        {
            var invoice = Run("Task,GARRETRA.EC.Task.Producers.PhoenixV1,ProcessFlow", @"<Request><ProcessFlow id='f'>
  <Step id='means'><Producer>Task,GARRETRA.EC.Task.Producers.GARRETRAProcess,Execute</Producer>
    <Parameters><Garretra Server='GARRETRAApp' Name='means'>proc means data=sashelp.class; run;</Garretra></Parameters></Step></ProcessFlow></Request>").Single();

            Assert.Equal(eJobResult.Success, invoice.JobResult);    // GARRETRAProcess.PostExecute and PostSubmit ran
            Assert.Contains("proc means data=sashelp.class; run;", invoice.Output["log"]);
        }

        [Fact]
        public void StoredProcessFlowIsReadFromTheUserWorkspace()
        {
            // Saved so finally restores it; the stored flow must sit under UserWorkspace.Folder as
            // resolved with the new setting.
            var data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_Folder);   // the user's data folder (Mono takes it from XDG_DATA_HOME)
            try
            {
                var stored = Path.Combine(UserWorkspace.Folder, "ProcessFlows", "buoys.xml");
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(stored));
                System.IO.File.WriteAllText(stored, string.Format(c_Flow, "buoys", "41002"));

                // The lambda ignores the template: the request names only the flow id, which must
                // be found in the stored file.
                var invoices = RunBuoyFlow(flow => "<Request><ProcessFlow id='buoys'/></Request>");

                Assert.Equal(3, invoices.Count);
                Assert.All(invoices, i => Assert.Equal(eJobResult.Success, i.JobResult));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            }
        }

        [Fact]
        public void BuoyDataFetchesUploadsImportsAndPlotsFromTheUsersTemplates()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "EG Projects");
            var names = new[] { "Buoydata", "LinePlot", "Radar", "LinePlot2", "SummaryStats" };
            // made is true only when this test creates the folder, and only then is the folder
            // deleted.
            bool made = !System.IO.Directory.Exists(folder);
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                foreach (var name in names)
                    System.IO.File.WriteAllText(Path.Combine(folder, name + ".garretra"), "{0}|{1}");   // library|file, or prologue|ODS

                // Twelve invoices are expected for this request; each template only echoes its
                // first two placeholders.
                var invoices = WithBuoyServer(() => Run("Task,GARRETRA.EC.Task.Producers.CAMTest,BuoyData", "<Request><ID>41002</ID><Interval>10</Interval><Delay>0</Delay></Request>"));

                Assert.Equal(12, invoices.Count);
                Assert.All(invoices, i => Assert.Equal(eJobResult.Success, i.JobResult));
                Assert.Equal(Path.Combine(Util.CurrentSession.TempFolderPath, "BuoyData_41002.txt"), invoices[0].Output["FilePath"]);
                // The third invoice's log holds "{0}|{1}" filled with the user library name and
                // the uploaded file's remote path.
                Assert.Contains(App.UserLibrary.Name + "|" + invoices[1].Output["RemotePath"], invoices[2].Output["log"]);

                // the request's title and variable name stay a title and a name in the code
                System.IO.File.WriteAllText(Path.Combine(folder, "LinePlot3.garretra"), "title \"{6}\"; series y={5};");
                var plot = Run("Task,GARRETRA.EC.Task.Producers.CAMTest,BuoyGraph", "<Request><Inputs><Input>work.buoy</Input></Inputs><Server>GARRETRAApp</Server>"
                    + "<VariableName>Wave Height</VariableName><Title>Height in \"ft\"</Title></Request>").Single();
                // Inside the quoted title each quote is doubled, so Height in "ft" becomes "Height
                // in ""ft""", and the spaced name becomes the name literal 'Wave Height'n.
                Assert.Contains("title \"Height in \"\"ft\"\"\"; series y='Wave Height'n;", plot.Output["log"]);
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup runs through even if
                // the test failed before writing LinePlot3.
                System.IO.File.Delete(Path.Combine(folder, "LinePlot3.garretra"));
                foreach (var name in names)
                    System.IO.File.Delete(Path.Combine(folder, name + ".garretra"));
                if (made)
                    System.IO.Directory.Delete(folder);
            }
        }

        [Fact]
        public void JobsWhoseDependencyFailedAreNotRun()
        {
            // Buoy 99999 has no handler on the loopback server, so the fetch is expected to fail.
            var invoices = RunBuoyFlow(flow => "<Request>" + string.Format(flow, "f", "99999") + "</Request>");   // no such buoy

            Assert.All(invoices, i => Assert.Equal(eJobResult.Failure, i.JobResult));
            Assert.StartsWith("ERROR: WebException:", invoices[0].Output["log"]);
            // The skip message names the failed job by index and title.
            Assert.Equal("ERROR: Buoy Data Upload was not run: job 0 (Buoy 99999 Data Acquisition) it depends on failed.", invoices[1].Output["log"]);
            // import has no Dependencies element, yet it is expected to be skipped because job 1,
            // whose pipe it reads, failed.
            Assert.Contains("was not run: job 1 (Buoy Data Upload) it depends on failed.", invoices[2].Output["log"]);
        }

        [Fact]
        public void AJobOnAServerTheDirectoryLacksFails()
        {
            // FranTest names the server GARRETRAPool, which the repository does not hold
            var invoice = Run("Task,GARRETRA.EC.Task.Producers.CAMTest,FranTest", "<Request><Code>proc sort data=sashelp.class; by age; run;</Code></Request>").Single();

            Assert.Equal(eJobResult.Failure, invoice.JobResult);
            // Line endings are normalized so the expected two-line text matches with CRLF or LF.
            Assert.Equal("ERROR: ArgumentException: Server GARRETRAPool does not exist.\nParameter name: name", invoice.Output["log"].Replace("\r\n", "\n"));
        }

        [Fact]
        public void TaskAPINamesServerLibraryAndUserFolder()
        {
            // The server is the segment after Servers and the library the one after Libraries; a
            // path ending at Libraries has no library, so null.
            Assert.Equal("GARRETRAApp", TaskAPI.GetServerName("/Root/Servers/GARRETRAApp/Libraries/SASHELP"));
            Assert.Equal("SASHELP", TaskAPI.GetLibraryName("/Root/Servers/GARRETRAApp/Libraries/SASHELP/CLASS"));
            Assert.Null(TaskAPI.GetLibraryName("/Root/Servers/GARRETRAApp/Libraries"));

            var api = new TaskAPI("GARRETRAApp");
            Assert.Equal(App.UserLibrary.Name, api.UserLibraryName);
            Assert.Equal(Path.Combine(App.UserFolder.Path, "x.txt"), api.MakeServerPath("x.txt"));
            // An unknown server name is expected to throw at construction.
            Assert.Throws<ArgumentException>(() => new TaskAPI("GARRETRAPool"));
        }

        [Fact]
        public void UserResponderCountsTheUsersOfTheCurrentSession()
        {
            var current = Util.CurrentSession;
            // The responder is expected to count the users of Util.CurrentSession, so it is
            // swapped here and restored in finally.
            Util.CurrentSession = m_Session;   // as the host does
            try
            {
                using (new RemoteSession("ann"))   // a second user signed on
                {
                    var count = Util.ClassLoader("Task", "GARRETRA.EC.Task.Responders.SodaForEG", null).InvokeMember("GetUserCount", c_Method, null, null,
                        new object[] { "" }, CultureInfo.InvariantCulture);
                    // Two sessions are open, the fixture's and this one, so both counts are 2.
                    Assert.Equal("2 out of 2 users online", XElement.Parse((string)count).Element("payload").Value);
                }
            }
            finally
            {
                Util.CurrentSession = current;
            }
        }

        [Fact]
        public void HostThatCannotLogInSaysWhyInOneLineAndFails()
        {
            // a repository without the "BIP Service" DirectoryService needs
            string repository = Path.Combine(m_Folder, "no-bip.xml");
            // Removes from the SoftwareComponent start tag to the end of its line, since . stops
            // at a line break and the pattern ends at \n.
            System.IO.File.WriteAllText(repository, System.Text.RegularExpressions.Regex.Replace(c_Repository, "<SoftwareComponent Id='A5TST005.C0000001'.*\n", ""));
            var start = new System.Diagnostics.ProcessStartInfo("mono", "TaskHost.exe rmp call.xml")
            {
                WorkingDirectory = HostFolder(), UseShellExecute = false, RedirectStandardOutput = true
            };
            // Only the child's environment gets the stripped repository; this process keeps its
            // own setting.
            start.EnvironmentVariables[SASOMI.MetadataServer.RepositorySetting] = repository;
            using (var host = System.Diagnostics.Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Equal(1, host.ExitCode);
                Assert.Equal("MetadataException: BIP Service Software Component is missing", output.Trim());
            }
        }

        /// <summary>Where TaskHost is built (the test project references it).</summary>
        private static string HostFolder([System.Runtime.CompilerServices.CallerFilePath] string here = null)
        {
            // here gets this source file's path when the caller passes none, so the host folder is
            // found relative to the source, not the working directory.
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "005_Task", "host", "bin", "Debug", "net48");
        }

        [Fact]
        public void ResponderAnswersFromItsRequest()
        {
            var leap = Util.ClassLoader("Task", "GARRETRA.EC.Task.Producers.GARRETRATest", null);
            // 2024 is divisible by 4; 2100 is too, but as a century year not divisible by 400 it
            // must answer False.
            Assert.Equal("True", leap.InvokeMember("IsLeapYear", c_Method, null, null, new object[] { "2024" }, CultureInfo.InvariantCulture));
            Assert.Equal("False", leap.InvokeMember("IsLeapYear", c_Method, null, null, new object[] { "2100" }, CultureInfo.InvariantCulture));
        }
    }
}
