using System.Globalization;
using System.Text;

namespace GARRETRA.EC.Directory.Model
{
    public partial class Library
    {
        /// <summary>
        /// Assigns the library's libref in the given workspace, once per workspace.
        /// A library the server itself defines (<see cref="eAssignMode.Server"/>) needs no assignment.
        /// </summary>
        /// <param name="ws">Workspace</param>
        public void Assign(GARRETRAWorkspace ws)
        {
            if (m_AssignMode == eAssignMode.Server)
                return;

            lock (m_Sync)
            {
                string asKey = string.Format(CultureInfo.InvariantCulture, "{0}@{1}", m_Name, ws.ID);
                if (s_AssignMap.ContainsKey(asKey))
                    return;

                StringBuilder pathStr;
                StringBuilder optionStr;
                if (!PrepareLibref(out pathStr, out optionStr))
                    throw new SDSException(eErrorCode.UserCancel, "Canceled by user");

                ILibref lib = ws.DataService.AssignLibref(m_Libref, AssignEngine ?? string.Empty, pathStr.ToString(), optionStr.ToString());
                s_AssignMap[asKey] = lib;
            }
        }
    }
}
