/*
 * Command-line entry that publishes settings to the environment, logs in through the directory
 * service and installs a remote session as this thread's current session, then runs the mode named
 * by the first argument. Producer mode calls a static method named by an "Assembly,Class,Method"
 * spec with the request file's text, hands the returned jobs to the execution service and prints
 * each invoice as it completes. Responder mode prints that method's return value, and rmp mode
 * passes a call file to the invoker. Errors are printed and give exit code 1, and the sessions are
 * cleaned up on every path.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Session;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.RMP;
using Util = GARRETRA.EC.Utilities.Util;
using GARRETRA.EC.Workspace;

namespace GARRETRA.EC.TaskHost
{
    /// <summary>
    /// The mid-tier host: creates the session with its services, then
    ///   TaskHost producer Assembly,Class,Method request.xml   runs the producer's jobs and prints each invoice;
    ///   TaskHost responder Assembly,Class,Method request.xml  prints what the responder returns;
    ///   TaskHost rmp call.xml                                 passes the call to DirectoryService and prints the answer.
    /// </summary>
    internal static class Program
    {
        private const BindingFlags c_Method = BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic;

        private static int Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            RemoteSession.MailHostname = settings["MailHostname"];
            RemoteSession.MailAccount = settings["MailAccount"];
            RemoteSession.MailPassword = settings["MailPassword"];
            // A value already in the environment wins; otherwise the config value is expanded, so
            // a reference such as %TEMP% inside the setting resolves before the tasks read it.
            foreach (var name in new[] { "PHOENIX_SYSTEM_FOLDER", "CAMTEST_BUOYDATA_URL" })   // environment settings the tasks read
                Environment.SetEnvironmentVariable(name, Environment.GetEnvironmentVariable(name) ?? Environment.ExpandEnvironmentVariables(settings[name]));

            RemoteSession session = null;
            try
            {
                var profile = new XmlDocument();
                profile.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["MetadataProfile"]));
                // These lookups go to the process-wide local session, because the thread's session
                // is only set after login; the directory service is then cached there under its
                // full type name.
                var directory = (DirectoryService)Util.CurrentSession.GetService(typeof(DirectoryService).Name);
                var user = directory.LoginWith(new OMSProvider(profile.DocumentElement));
                Util.CurrentSession.AddCachedObject(typeof(DirectoryService).FullName, directory);
                Util.CurrentSession.GetService(typeof(UserWorkspace).Name);
                session = new RemoteSession(user);
                // From here Util.CurrentSession on this thread returns the remote session, so code
                // that finds services through it, such as DataSource, sees this session.
                Util.CurrentSession = session;
                var execution = new ExecutionService(session);
                switch (args[0])
                {
                case "producer":
                    var producer = Load(args[1]);
                    // c_Method covers only static non-public methods, so the named method must be
                    // non-public; it receives the whole text of the request file.
                    var jobs = (Collection<NameValueCollection>)producer.InvokeMember(Method(args[1]), c_Method, null, null,
                        new object[] { File.ReadAllText(args[2]) }, CultureInfo.InvariantCulture);
                    // The handler is attached before Execute, so every invoice is printed as soon
                    // as its job completes, including jobs that were not run.
                    execution.JobCompleted += (sender, invoice) => Print(invoice);
                    execution.Execute(producer, jobs);
                    break;
                case "responder":
                    Console.WriteLine(Load(args[1]).InvokeMember(Method(args[1]), c_Method, null, null,
                        new object[] { File.ReadAllText(args[2]) }, CultureInfo.InvariantCulture));
                    break;
                case "rmp":
                    Console.WriteLine(Invoker.CallMethod(File.ReadAllText(args[1])));
                    break;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown by the invoked method, so the inner exception
                // is printed when there is one.
                var error = ex.InnerException ?? ex;
                Console.WriteLine("{0}: {1}", error.GetType().Name, error.Message);
                return 1;
            }
            finally
            {
                if (session != null)
                    session.Dispose();
                LocalSession.Instance.Cleanup();
            }
        }

        private static Type Load(string spec)
        {
            // The spec needs at least "Assembly,Class"; with fewer parts the index error is caught
            // in Main and gives exit code 1.
            var parts = spec.Split(',');
            return Util.ClassLoader(parts[0].Trim(), parts[1].Trim(), null);
        }

        private static string Method(string spec)
        {
            return spec.Split(',')[2].Trim();
        }

        private static void Print(Invoice invoice)
        {
            Console.WriteLine("== Invoice {0}: {1}", invoice.JobID, invoice.JobResult);
            foreach (string key in invoice.Output)
                Console.WriteLine("-- {0}:\n{1}", key, invoice.Output[key].TrimEnd());
        }
    }
}
