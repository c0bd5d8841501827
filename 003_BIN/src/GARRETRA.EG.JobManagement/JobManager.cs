using System;
using System.Collections.Generic;
using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.JobManagement
{
    /// <summary>Code to run on a workspace server as a connection to it starts.</summary>
    public class WorkspaceServerInitializationEventArgs : EventArgs
    {
        public string InitializationCode { get; set; }
    }

    /// <summary>Runs the jobs of a project on the workspace servers.</summary>
    public class JobManager
    {
        /// <summary>Raised as a workspace server connection starts, before the first job runs on it.</summary>
        public static event EventHandler<WorkspaceServerInitializationEventArgs> WorkspaceServerInitializing;
    }

    /// <summary>Submits elements of a project (one, or a list of process objects) to run.</summary>
    public static class Submitter
    {
        public static void Submit(object runnable, ProjectCollection pc, bool wait)
        {
            // Running elements on a workspace server is the next issue's job.
            throw new NotImplementedException("Running project items is not available yet.");
        }
    }
}
