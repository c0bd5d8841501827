using System;
using GARRETRA.EG.Scripting;

namespace ScriptExample
{
    /// <summary>
    /// Does what a script host does with the automation object: ScriptExample project-file [profile] [item=new name].
    /// The metadata profiles and credentials.xml are read from the user's settings (SAS/SharedSettings/6.1 under the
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

                ISASEGProfiles profiles = app.Profiles();
                for (int i = 0; i < profiles.Count; i++)
                    Console.WriteLine("profile {0}: {1} ({2}:{3})", i, profiles[i].Name, profiles[i].HostName, profiles[i].Port);
                if (args.Length > 1)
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

                foreach (string arg in args)
                    if (arg.StartsWith("run=", StringComparison.Ordinal))
                        Run(arg == "run=*" ? project : (object)(Find(project.ProjectItems, arg.Substring(4)) ?? Find(project.Tasks, arg.Substring(4))), arg.Substring(4));
                if (args.Length > 2 && !args[2].StartsWith("run=", StringComparison.Ordinal))
                {
                    string[] rename = args[2].Split(new[] { '=' }, 2);
                    Find(project.ProjectItems, rename[0]).Name = rename[1];
                    Console.WriteLine("renamed {0} to {1}, modified={2}", rename[0], rename[1], project.Modified);
                }
                project.Save();
                Console.WriteLine("saved, modified={0}", project.Modified);
            }
            catch (Exception ex)
            {
                if (ex is System.Reflection.TargetInvocationException)
                    ex = ex.InnerException;
                Console.WriteLine("failed: " + ex.Message);
                return 1;
            }
            finally
            {
                app.Quit();
            }
            return 0;
        }

        /// <summary>Runs item (an item, or "*" the project) and prints the log, task code, results and output data its runs left.</summary>
        private static void Run(object item, string name)
        {
            item.GetType().GetMethod("Run").Invoke(item, null);
            Console.WriteLine("ran {0}", name);
            Print(item is ISASEGProject ? ((ISASEGProject)item).ContainerCollection : item, "  ");
        }

        private static void Print(object item, string indent)
        {
            Func<string, object> get = property => item.GetType().GetProperty(property) == null ? null : item.GetType().GetProperty(property).GetValue(item, null);
            if (item is ISASEGItem)
                Console.WriteLine("{0}{1}:", indent, ((ISASEGItem)item).Name);
            var log = get("Log") as ISASEGLog;
            if (log != null)
                Console.WriteLine("{0}  Log.Text:{1}{2}", indent, Environment.NewLine, log.Text.TrimEnd());
            var code = get("TaskCode") as ISASEGTaskCode;
            if (code != null)
                Console.WriteLine("{0}  TaskCode.Text:{1}{2}", indent, Environment.NewLine, code.Text.TrimEnd());
            foreach (ISASEGResult result in (get("Results") as System.Collections.IEnumerable) ?? new object[0])
                Console.WriteLine("{0}  result {1} (format {2})", indent, result.Name, result.Format);
            foreach (ISASEGOutputData data in (get("OutputDatasets") as System.Collections.IEnumerable) ?? new object[0])
                Console.WriteLine("{0}  output data {1} on {2}", indent, data.Name, data.Server);
            foreach (object child in (item is ISASEGItem ? get("Items") : item) as System.Collections.IEnumerable ?? new object[0])
                if (!(child is ISASEGLink))
                    Print(child, indent + "  ");
        }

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
                Console.WriteLine("{0}{1} [{2}]", indent, item.Name, (SASEGItemType)item.Type);
                var container = item as ISASEGContainer;
                if (container != null)
                    Walk(container.Items, indent + "  ");
            }
        }
    }
}
