using System.IO;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Workspace
{
    /// <summary>
    /// The user's workspace: what the user keeps between sessions, in the workspace folder under the system folder
    /// (stored process flows in ProcessFlows/&lt;id&gt;.xml, each a &lt;ProcessFlow&gt; with its steps).
    /// </summary>
    [Remotable]
    public class UserWorkspace
    {
        public static string Folder
        {
            get { return Path.Combine(Util.SystemFolder, "Workspace"); }
        }

        /// <summary>The stored definition of the process flow id.</summary>
        public string GetProcessFlow(string id)
        {
            // A name with a folder part, such as "..\a" or "a/b", differs from its file name and
            // is refused, so only files directly in ProcessFlows are read.
            if (Path.GetFileName(id) != id)
                throw new System.ArgumentException("The process flow id is not a plain name.", "id");
            return File.ReadAllText(Path.Combine(Folder, "ProcessFlows", id + ".xml"));
        }
    }
}
