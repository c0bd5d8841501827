using System.Collections.Generic;
using System.Collections.Specialized;

namespace GARRETRA.EC.Execution
{
    /// <summary>
    /// What a PostExecGARRETRA method is given: the job as the producer described it (Input), the job's output so far
    /// (Output) and the objects it ran with (Helpers: "Session" the RemoteSession, "workspace" the GARRETRAWorkspace).
    /// </summary>
    public class Manifest
    {
        public Manifest(NameValueCollection input, NameValueCollection output)
        {
            Input = input;
            Output = output;
            Helpers = new Dictionary<string, object>();
        }

        public NameValueCollection Input { get; private set; }

        public NameValueCollection Output { get; private set; }

        public Dictionary<string, object> Helpers { get; private set; }
    }
}
