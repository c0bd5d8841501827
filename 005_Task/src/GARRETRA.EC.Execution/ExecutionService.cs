/*
 * Schedules a set of jobs by their declared dependencies and shared pipe names, runs each ready
 * job through the processor it names, and reports every outcome as an Invoice. Each invoice goes
 * both to the JobCompleted event and into the returned array. Execute works out every job's
 * prerequisite indexes once, then sweeps the job list repeatedly, running any job whose
 * prerequisites all have invoices. It stops when every job has an invoice or a sweep makes no
 * progress. Run dispatches on the Processor key, borrows and returns a server workspace for code
 * jobs, calls the post methods, and turns any exception into a failed invoice with the error
 * appended to the log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Session;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Execution
{
    /// <summary>
    /// Runs the jobs a producer returns, in their dependency order (a job reading a pipe after the job writing it),
    /// each by its Processor: GARRETRACode (the default) submits Code on a workspace of Server with its Libraries
    /// assigned and collects the log and the output files of the job's folder (the session's WORK folder, where the ODS
    /// statements write) into the session's temporary folder; Email sends through SMTP; HTTPGet fetches URL to FilePath;
    /// GARRETRAFileUpload puts LocalPath on Server at RemotePath. Then it calls the PostMethod of the job's Producer
    /// (a flow step's "Assembly,Class,Method"; else the producer given) with the job output and PostExecGARRETRA
    /// ("Assembly,Class,Method") with the Manifest, and raises JobCompleted with the Invoice.
    /// A job whose dependency failed is not run and fails.
    /// </summary>
    public class ExecutionService
    {
        /// <summary>
        /// Public and non-public static methods are both accepted for the post method and the
        /// post-exec method.
        /// </summary>
        private const BindingFlags c_Method = BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly char[] c_Comma = new char[] { ',' };
        private readonly RemoteSession m_Session;

        public ExecutionService(RemoteSession session)
        {
            m_Session = session;
        }

        public event EventHandler<Invoice> JobCompleted;

        /// <summary>Runs the jobs the producer class returned and gives back their invoices, in the jobs' order.</summary>
        public IList<Invoice> Execute(Type producer, Collection<NameValueCollection> jobs)
        {
            int count = jobs.Count;
            var invoices = new Invoice[count];
            var prerequisites = new List<int>[count];
            for (int i = 0; i < count; i++)
                prerequisites[i] = GetPrerequisites(jobs, i);

            // left counts jobs that have no invoice yet. Because a sweep goes in index order, a
            // job finished in a sweep can unblock a later index in the same sweep. Example: if job
            // 0 depends on job 1, the first sweep skips 0 and runs 1, and the second sweep runs 0.
            int left = count;
            while (left > 0)
            {
                bool progressed = false;
                for (int i = 0; i < count; i++)
                {
                    // A job is ready only when every prerequisite has an invoice; prerequisites
                    // are read by index, so a repeated index does no harm.
                    if (invoices[i] != null || prerequisites[i].Any(d => invoices[d] == null))
                        continue;

                    // A prerequisite that did not succeed fails this job without running it, so a
                    // failure cascades down the chain; the log names only the first failed
                    // prerequisite.
                    var failed = prerequisites[i].Where(d => invoices[d].JobResult != eJobResult.Success).ToList();
                    if (failed.Count > 0)
                        invoices[i] = NotRun(jobs[i], string.Format(CultureInfo.InvariantCulture, "job {0} ({1}) it depends on failed", failed[0], jobs[failed[0]]["Jobname"]));
                    else
                        invoices[i] = Run(producer, jobs[i]);
                    left--;
                    progressed = true;
                    OnJobCompleted(invoices[i]);
                }
                // A sweep that adds no invoice means the remaining jobs wait on each other, for
                // example in a cycle or when a job lists its own index. Every one of them fails,
                // and the loop ends.
                if (!progressed)
                {
                    for (int i = 0; i < count; i++)
                        if (invoices[i] == null)
                        {
                            invoices[i] = NotRun(jobs[i], "its dependencies wait on each other");
                            OnJobCompleted(invoices[i]);
                        }
                    break;
                }
            }
            return invoices;
        }

        /// <summary>
        /// Dependencies is a comma list of zero-based job indexes. A non-numeric or out-of-range
        /// entry throws, which aborts Execute before any job runs. Pipes add further edges: a job
        /// that reads a pipe depends on every other job that writes a pipe of the same exact name.
        /// </summary>
        private static List<int> GetPrerequisites(Collection<NameValueCollection> jobs, int index)
        {
            var job = jobs[index];
            var prerequisites = new List<int>();
            if (!string.IsNullOrEmpty(job["Dependencies"]))
                foreach (var dependency in job["Dependencies"].Split(c_Comma, StringSplitOptions.RemoveEmptyEntries))
                {
                    int d = int.Parse(dependency.Trim(), CultureInfo.InvariantCulture);
                    if (d < 0 || d >= jobs.Count)
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Job {0} depends on job {1}, which is not in the set", index, d), "jobs");
                    prerequisites.Add(d);
                }

            var inPipes = job.GetValues("InPipe");
            if (inPipes != null)
                for (int j = 0; j < jobs.Count; j++)
                {
                    var outPipes = jobs[j].GetValues("OutPipe");
                    if (j != index && outPipes != null && outPipes.Intersect(inPipes).Any())
                        prerequisites.Add(j);
                }
            return prerequisites;
        }

        /// <summary>
        /// Like Run, this carries ReturnData over into the output; the invoice gets a fresh random
        /// id, not the job index.
        /// </summary>
        private Invoice NotRun(NameValueCollection job, string reason)
        {
            var output = new NameValueCollection();
            if (job["ReturnData"] != null)
                output["ReturnData"] = job["ReturnData"];
            output["log"] = string.Format(CultureInfo.InvariantCulture, "ERROR: {0} was not run: {1}.", job["Jobname"], reason);
            return new Invoice(Util.GetUniqueKey(8), eJobResult.Failure, output);
        }

        private Invoice Run(Type producer, NameValueCollection job)
        {
            var output = new NameValueCollection();
            if (job["ReturnData"] != null)
                output["ReturnData"] = job["ReturnData"];
            var manifest = new Manifest(job, output);
            manifest.Helpers["Session"] = m_Session;

            var result = eJobResult.Success;
            Server server = null;
            GARRETRAWorkspace ws = null;
            try
            {
                // A job without a Processor key is submitted as code. An unknown processor name
                // throws, and the catch below turns it into a failed invoice.
                switch (job["Processor"] ?? "GARRETRACode")
                {
                case "GARRETRACode":
                    server = GetServer(job["Server"]);
                    ws = server.GetWorkspace();
                    // The borrowed workspace reaches the post-exec method through the manifest,
                    // and the finally block returns it once Run ends.
                    manifest.Helpers["workspace"] = ws;
                    result = Submit(server, ws, job, output);
                    break;
                case "Email":
                    SendEmail(job, output);
                    break;
                case "HTTPGet":
                    using (var client = new WebClient())
                        client.DownloadFile(job["URL"], job["FilePath"]);
                    output["FilePath"] = job["FilePath"];
                    output["log"] = string.Format(CultureInfo.InvariantCulture, "{0} fetched to {1}", job["URL"], job["FilePath"]);
                    break;
                case "GARRETRAFileUpload":
                    // Mode is parsed case-insensitively and defaults to Binary; a name that is not
                    // in the enum throws.
                    var mode = (Server.eTransferMode)Enum.Parse(typeof(Server.eTransferMode), job["Mode"] ?? "Binary", true);
                    GetServer(job["Server"]).PutFile(job["RemotePath"], job["LocalPath"], mode);
                    output["RemotePath"] = job["RemotePath"];
                    output["log"] = string.Format(CultureInfo.InvariantCulture, "{0} put on {1} at {2}", job["LocalPath"], job["Server"], job["RemotePath"]);
                    break;
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "No processor {0}", job["Processor"]));
                }

                // Each listed key copies that job value into the output; a key missing from the
                // job copies null.
                if (!string.IsNullOrEmpty(job["AddToInvoice"]))
                    foreach (var key in job["AddToInvoice"].Split(c_Comma, StringSplitOptions.RemoveEmptyEntries))
                        output[key.Trim()] = job[key.Trim()];

                // The post method sees the output after processing and AddToInvoice, and it runs
                // before the post-exec method. When processing throws, control goes to the catch
                // and neither of them runs.
                if (!string.IsNullOrEmpty(job["PostMethod"]))     // on the job's own producer (a flow step's), else the one given
                    (job["Producer"] != null ? Load(job["Producer"]) : producer).InvokeMember(
                        job["PostMethod"], c_Method, null, null, new object[] { output }, CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(job["PostExecGARRETRA"]))
                {
                    // The spec is split twice: here for the method name at index 2, and in Load
                    // for the assembly and class.
                    var parameters = job["PostExecGARRETRA"].Split(c_Comma, StringSplitOptions.RemoveEmptyEntries);
                    Load(job["PostExecGARRETRA"]).InvokeMember(
                        parameters[2].Trim(), c_Method, null, null, new object[] { manifest }, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from reflected methods arrive wrapped, so the inner one is logged.
                // The error is appended after any log already collected, giving for example the
                // code log followed by "ERROR: IOException: ...".
                if (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                result = eJobResult.Failure;
                output["log"] = string.Format(CultureInfo.InvariantCulture, "{0}ERROR: {1}: {2}", output["log"], ex.GetType().Name, ex.Message);
            }
            finally
            {
                // ws is set only for code jobs, and server is always set whenever ws is, so the
                // workspace goes back even when Submit or a post method throws.
                if (ws != null)
                    server.ReturnWorkspace(ws);
            }
            // For email, download and upload jobs, result stays Success unless an exception was
            // caught.
            return new Invoice(Util.GetUniqueKey(8), result, output);
        }

        /// <summary>The class of an "Assembly,Class,Method" spec.</summary>
        private static Type Load(string spec)
        {
            var parts = spec.Split(c_Comma, StringSplitOptions.RemoveEmptyEntries);
            return Util.ClassLoader(parts[0].Trim(), parts[1].Trim(), null);
        }

        private Server GetServer(string name)
        {
            var directory = m_Session.GetService("DirectoryService") as DirectoryService;
            var server = directory.Broker.Root.Servers[name] as Server;
            if (server == null)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Server {0} does not exist.", name), "name");
            return server;
        }

        private eJobResult Submit(Server server, GARRETRAWorkspace ws, NameValueCollection job, NameValueCollection output)
        {
            // Each listed library is assigned on this workspace before the code runs. A trimmed
            // name equal to the user library's name uses that library; any other name is looked up
            // in the server's library collection.
            if (!string.IsNullOrEmpty(job["Libraries"]))
                foreach (var name in job["Libraries"].Split(c_Comma, StringSplitOptions.RemoveEmptyEntries))
                {
                    var userLibrary = server.UserLibrary;
                    var library = userLibrary.Name == name.Trim() ? userLibrary : server.Libraries[name.Trim()] as Library;
                    library.Assign(ws);
                }

            ws.Submit(job["Code"]);
            var log = ws.GetLog();
            output["log"] = log;

            // The output files of the job: what its ODS statements wrote to the session's WORK folder
            var folder = GetWorkFolder(ws);
            // rootpath shows where the copied files now are. Each file name is added under its
            // lower-case extension, so files of one type build up under one key and a file without
            // an extension goes under "file". Example: "Report.HTML" is added under "html".
            output["rootpath"] = m_Session.TempFolderPath;
            foreach (var name in ws.GetFileList(folder))
            {
                var remote = folder + server.PathDelimiter + name;
                ws.FileService.GetFile(remote, Path.Combine(m_Session.TempFolderPath, name), Server.eTransferMode.Binary);
                // Deleting each file after copying it means a later listing of the folder does not
                // return it again.
                ws.FileService.Delete(remote);
                var extension = Path.GetExtension(name).TrimStart('.').ToLowerInvariant();
                output.Add(extension.Length > 0 ? extension : "file", name);
            }

            // Error lines of the log start with 'e' (GARRETRAWorkspace.GetLog: line type, carriage control, text)
            return log.Split(new[] { "\r\n" }, StringSplitOptions.None).Any(line => line.StartsWith("e", StringComparison.Ordinal))
                ? eJobResult.Failure : eJobResult.Success;
        }

        /// <summary>
        /// Assigns a temporary fileref only to learn its physical path, and deassigns it even when
        /// the lookup fails. The last path component is then cut off to get the folder, with either
        /// slash counting as a separator: "/tmp/work/#LN0001" gives "/tmp/work".
        /// </summary>
        private static string GetWorkFolder(GARRETRAWorkspace ws)
        {
            var fs = ws.Workspace.FileService;
            string name, path;
            fs.AssignFileref("", "TEMP", null, "", out name);
            try
            {
                fs.FindFileref(name, out path);
            }
            finally
            {
                fs.DeassignFileref(name);
            }
            return path.Substring(0, path.LastIndexOfAny(new[] { '/', '\\' }));
        }

        private static void SendEmail(NameValueCollection job, NameValueCollection output)
        {
            var hostname = job["Hostname"];
            int port = 25;
            // A trailing ":port" replaces the default SMTP port 25, and colon > 0 ignores a
            // leading colon. Example: "mail.local:587" gives host "mail.local" and port 587; a
            // non-numeric port throws.
            int colon = hostname.LastIndexOf(':');
            if (colon > 0)
            {
                port = int.Parse(hostname.Substring(colon + 1), CultureInfo.InvariantCulture);
                hostname = hostname.Substring(0, colon);
            }

            // The body is empty, and each Attachments value is a file path to attach. Credentials
            // are set only when Account is given.
            using (var message = new MailMessage(job["From"], job["To"], job["Subject"], string.Empty))
            using (var client = new SmtpClient(hostname, port))
            {
                var attachments = job.GetValues("Attachments");
                if (attachments != null)
                    foreach (var attachment in attachments)
                        message.Attachments.Add(new Attachment(attachment));
                if (!string.IsNullOrEmpty(job["Account"]))
                    client.Credentials = new NetworkCredential(job["Account"], job["Password"]);
                client.Send(message);
            }
            output["log"] = string.Format(CultureInfo.InvariantCulture, "Mail to {0} sent through {1}", job["To"], job["Hostname"]);
        }

        private void OnJobCompleted(Invoice invoice)
        {
            // The handler is copied first, so the null check and the call use the same delegate
            // even if a subscriber is removed in between.
            var handler = JobCompleted;
            if (handler != null)
                handler(this, invoice);
        }
    }
}
