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

                if (args.Length > 2)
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
                Console.WriteLine("failed: " + ex.Message);
                return 1;
            }
            finally
            {
                app.Quit();
            }
            return 0;
        }

        private static ISASEGItem Find(ISASEGProjectItems items, string name)
        {
            foreach (ISASEGItem item in items)
            {
                var container = item as ISASEGContainer;
                ISASEGItem found = item.Name == name ? item : container != null ? Find(container.Items, name) : null;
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
