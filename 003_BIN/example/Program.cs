/*
 * Drives the scripting automation object from the command line: it opens a project, prints its
 * item tree and parameters, runs items, applies actions, optionally renames one item and then
 * saves. Arguments are read by position and prefix: the project path, an optional profile, every
 * run= argument, then every action argument in order, and finally a rename. Run, Act and Print
 * call members by name through reflection, so one path serves items of different interface types,
 * and errors from Invoke arrive wrapped in TargetInvocationException. Find does the name lookup
 * that runs, actions and the rename all rely on.
 */
using System;
using System.Linq;
using GARRETRA.EG.Scripting;

namespace ScriptExample
{
    /// <summary>
    /// Does what a script host does with the automation object: ScriptExample project-file [profile] [item=new name]
    /// [run=item|*] [save=..] [mail=..] [validate=..] [param=..] [prompt=..] [title=..] (see Act).
    /// The metadata profiles, credentials.xml and Options.xml are read from the user's settings (SAS/SharedSettings/6.1 under the
    /// application data folder).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            var app = new Application();
            try
            {
                Console.WriteLine("{0} {1}", app.Name, app.Version);
                app.PromptForCredentials = false; // a server missing from credentials.xml fails the run instead of waiting on a dialog

                ISASEGProfiles profiles = app.Profiles();
                for (int i = 0; i < profiles.Count; i++)
                    Console.WriteLine("profile {0}: {1} ({2}:{3})", i, profiles[i].Name, profiles[i].HostName, profiles[i].Port);
                // args[1] counts as a profile name only when it has no '='. For example, "p.egp
                // Local run=*" gives first = 2, while "p.egp run=*" gives first = 1. The result
                // also marks where a rename argument may sit.
                int first = args.Length > 1 && args[1].IndexOf('=') < 0 ? 2 : 1;
                if (first == 2)
                {
                    app.SetActiveProfile(args[1]);
                    Console.WriteLine("active profile: {0}", args[1]);
                }

                app.GenHTML = true;
                app.GenPDF = false;
                app.GraphImageFormat = "png";
                app.QueryOutputTableType = "view";
                Console.WriteLine("options: GenHTML={0} GenPDF={1} GraphImageFormat={2} QueryOutputTableType={3}",
                    app.GenHTML, app.GenPDF, app.GraphImageFormat, app.QueryOutputTableType);

                ISASEGProject project = app.Open(args[0], "");
                Console.WriteLine("opened {0} ({1}), modified={2}", project.Name, project.Path, project.Modified);
                Walk(project.ProjectItems, "  ");
                foreach (ISASEGProjectParameter parameter in project.Parameters)
                    Console.WriteLine("  parameter {0} ({1}) default={2} value={3}", parameter.Name, parameter.Type, parameter.DefaultValue, parameter.Value);

                // Runs happen before the actions, so save= and mail= see the log and results those
                // runs produced. "run=*" runs the whole project; any other name is searched in the
                // project items first and then in the tasks.
                foreach (string arg in args)
                    if (arg.StartsWith("run=", StringComparison.Ordinal))
                        Run(arg == "run=*" ? project : (object)(Find(project.ProjectItems, arg.Substring(4)) ?? Find(project.Tasks, arg.Substring(4))), arg.Substring(4));
                foreach (string arg in args)
                    if (System.Text.RegularExpressions.Regex.IsMatch(arg, "^(save|mail|validate|param|prompt|title)="))
                        try
                        {
                            // Each action has its own catch, so one failing action is reported and
                            // the others still run before the save.
                            Console.WriteLine("{0}: {1}", arg, Act(project, arg.Substring(0, arg.IndexOf('=')), arg.Substring(arg.IndexOf('=') + 1)));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("{0}: failed: {1}", arg, (ex is System.Reflection.TargetInvocationException ? ex.InnerException : ex).Message);
                        }
                // A rename is accepted only at position first and only when that argument is not a
                // run or action argument. It splits on the first '=', so "Program1=Main code"
                // renames Program1 to "Main code".
                if (args.Length > first && !System.Text.RegularExpressions.Regex.IsMatch(args[first], "^(run|save|mail|validate|param|prompt|title)="))
                {
                    string[] rename = args[first].Split(new[] { '=' }, 2);
                    Find(project.ProjectItems, rename[0]).Name = rename[1];
                    Console.WriteLine("renamed {0} to {1}, modified={2}", rename[0], rename[1], project.Modified);
                }
                // The project is saved whether or not anything changed. Modified is printed before
                // and after so the effect of the save shows.
                project.Save();
                Console.WriteLine("saved, modified={0}", project.Modified);
            }
            catch (Exception ex)
            {
                // Reflection-invoked calls wrap their real error, so the inner message is printed
                // instead. Any failure makes the exit code 1.
                if (ex is System.Reflection.TargetInvocationException)
                    ex = ex.InnerException;
                Console.WriteLine("failed: " + ex.Message);
                return 1;
            }
            finally
            {
                // Quit runs on success and on failure alike, so the automation object is always
                // released before Main returns.
                app.Quit();
            }
            return 0;
        }

        /// <summary>Runs item (an item, or "*" the project) and prints the log, task code, results and output data its runs left.</summary>
        private static void Run(object item, string name)
        {
            // item is typed as object and may be the project or one item, so Run is found by name
            // rather than through an interface.
            item.GetType().GetMethod("Run").Invoke(item, null);
            Console.WriteLine("ran {0}", name);
            // The project is printed through its ContainerCollection; Print then enumerates it
            // directly, because a project is not an ISASEGItem.
            Print(item is ISASEGProject ? ((ISASEGProject)item).ContainerCollection : item, "  ");
        }

        /// <summary>
        /// Does one action on the project: save=item[/Log|TaskCode|Results]:file, mail=item[/part]:recipient,
        /// validate=query, param=name=value, prompt=stored process:name=value, title=publish action:title.
        /// </summary>
        private static string Act(ISASEGProject project, string action, string value)
        {
            // validate and param take their whole value as the target, with an empty second part.
            // The other actions split at the first ':', so "save=Program1/Log:out.log" gives
            // ["Program1/Log", "out.log"].
            string[] at = action == "validate" || action == "param" ? new[] { value, "" } : value.Split(new[] { ':' }, 2);
            string[] path = at[0].Split('/');
            // param works on project parameters only, so no item is looked up for it.
            object item = action == "param" ? null : (object)Find(project.ProjectItems, path[0]);
            if (item == null && action != "param")
                return "no item " + path[0];
            // The part after '/' names a property of the item, such as Log, TaskCode or Results.
            // It is read by reflection, so that property becomes the target.
            if (path.Length > 1)
                item = item.GetType().GetProperty(path[1]).GetValue(item, null);
            // A results collection stands for its first result.
            if (item is ISASEGResults)
                item = ((ISASEGResults)item)[0];
            switch (action)
            {
                case "save":
                    item.GetType().GetMethod("SaveAs").Invoke(item, new object[] { at[1] });
                    return string.Format("saved {0} bytes to {1}", new System.IO.FileInfo(at[1]).Length, at[1]);
                case "mail":
                    // The subject is the item path. An empty recipient gives an empty recipient
                    // array rather than one empty string.
                    item.GetType().GetMethod("SendMail").Invoke(item, new object[] { "", "", at[1].Length == 0 ? new object[0] : new object[] { at[1] }, new object[0], at[0], "sent by ScriptExample" });
                    // The count is the number of subfolders of the folder named by the MAPI_OUTBOX
                    // environment variable.
                    return string.Format("mailed to {0}, outbox has {1} message(s)", at[1], System.IO.Directory.GetDirectories(Environment.GetEnvironmentVariable("MAPI_OUTBOX")).Length);
                case "validate":
                    string log;
                    bool valid = ((ISASEGQuery)item).Validate(out log);
                    return string.Format("valid={0} log={1}", valid, log);
                case "param":
                    string[] nv = value.Split(new[] { '=' }, 2);
                    // First throws when no parameter has that exact name; the outer per-action
                    // catch then reports it.
                    ISASEGProjectParameter parameter = project.Parameters.Cast<ISASEGProjectParameter>().First(p => p.Name == nv[0]);
                    parameter.Value = nv[1];
                    return string.Format("{0} ({1}) value={2}", parameter.Name, parameter.Type, parameter.Value);
                case "prompt":
                    string[] pv = at[1].Split(new[] { '=' }, 2);
                    ISASEGStoredProcessParameter prompt = ((ISASEGStoredProcess)item).Parameters.Cast<ISASEGStoredProcessParameter>().First(p => p.Name == pv[0]);
                    prompt.Value = pv[1];
                    return string.Format("{0} value={1}", prompt.Name, prompt.Value);
                // Only names that match the action pattern reach this switch, so the default case
                // handles "title".
                default:
                    ((ISASEGPublishAction)item).Title = at[1];
                    return string.Format("title={0} server={1}", ((ISASEGPublishAction)item).Title, ((ISASEGPublishAction)item).GARRETRAServer);
            }
        }

        private static void Print(object item, string indent)
        {
            // Returns null when the item has no property of that name, so each section below
            // prints only what the item actually has.
            Func<string, object> get = property => item.GetType().GetProperty(property) == null ? null : item.GetType().GetProperty(property).GetValue(item, null);
            if (item is ISASEGItem)
                Console.WriteLine("{0}{1}:", indent, ((ISASEGItem)item).Name);
            var log = get("Log") as ISASEGLog;
            if (log != null)
                Console.WriteLine("{0}  Log.Text:{1}{2}", indent, Environment.NewLine, log.Text.TrimEnd());
            var code = get("TaskCode") as ISASEGTaskCode;
            if (code != null)
                Console.WriteLine("{0}  TaskCode.Text:{1}{2}", indent, Environment.NewLine, code.Text.TrimEnd());
            // A missing collection is replaced by an empty array, so these loops simply print
            // nothing for it.
            foreach (ISASEGResult result in (get("Results") as System.Collections.IEnumerable) ?? new object[0])
                Console.WriteLine("{0}  result {1} (format {2})", indent, result.Name, result.Format);
            foreach (ISASEGOutputData data in (get("OutputDatasets") as System.Collections.IEnumerable) ?? new object[0])
                Console.WriteLine("{0}  output data {1} on {2}", indent, data.Name, data.Server);
            // An ISASEGItem's children come from its Items property, while any other object, such
            // as a project container collection, is enumerated itself. Links are not followed.
            foreach (object child in (item is ISASEGItem ? get("Items") : item) as System.Collections.IEnumerable ?? new object[0])
                if (!(child is ISASEGLink))
                    Print(child, indent + "  ");
        }

        /// <summary>
        /// Depth-first search that returns the first item whose name matches exactly, or null. A
        /// container is searched through its Items; a non-container with a PublishActions property
        /// is searched through those actions.
        /// </summary>
        private static ISASEGItem Find(System.Collections.IEnumerable items, string name)
        {
            foreach (ISASEGItem item in items)
            {
                var container = item as ISASEGContainer;
                var publishing = item.GetType().GetProperty("PublishActions");
                ISASEGItem found = item.Name == name ? item : container != null ? Find(container.Items, name)
                    : publishing != null ? Find((System.Collections.IEnumerable)publishing.GetValue(item, null), name) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        private static void Walk(ISASEGProjectItems items, string indent)
        {
            foreach (ISASEGItem item in items)
            {
                // Type is cast to SASEGItemType, so the enum name is printed rather than a number.
                Console.WriteLine("{0}{1} [{2}]", indent, item.Name, (SASEGItemType)item.Type);
                var container = item as ISASEGContainer;
                if (container != null)
                    Walk(container.Items, indent + "  ");
            }
        }
    }
}
