using System.Collections.Specialized;

namespace GARRETRA.EC.Execution
{
    /// <summary>What a finished job hands back: its id, how it ended and its output (log, output files, results).</summary>
    public class Invoice
    {
        public Invoice(string jobID, eJobResult jobResult, NameValueCollection output)
        {
            JobID = jobID;
            JobResult = jobResult;
            Output = output;
        }

        public string JobID { get; private set; }

        public eJobResult JobResult { get; private set; }

        public NameValueCollection Output { get; private set; }
    }
}
