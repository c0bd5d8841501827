/*
 * Builds one time-series job from a request whose Request/Code element holds the code to run. The
 * user code is wrapped between the prologue, ODS graph setup and the epilogue. The "{$1}"
 * placeholder is then replaced with the user library name from a TaskAPI bound to "GARRETRAApp".
 * The job targets that same server and keeps its code log.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GARRETRA.EC.Utilities;
using log4net;

namespace GARRETRA.EC.Task.Producers
{
    internal static class TimeSeries
    {
        private static readonly log4net.ILog s_Logger;

        static TimeSeries()
        {
            s_Logger = LogManager.GetLogger("GARRETRA.EC.Task.Producers.SmartAnalytics");
            CompassFileAppender.InitLog4Net();
        }

        private static Collection<NameValueCollection> TimeSeriesCollection(string inData)
        {
            s_Logger.Debug("TimeSeriesCollection Entered");

            // Parse the request
            XDocument xdoc = XDocument.Load(new StringReader(inData));
            XElement xreq = xdoc.Element("Request");
            String strCode = xreq.Element("Code").Value;
            // The placeholder replacement happens later on this combined string, so "{$1}" in the
            // prologue or epilogue text is replaced too. A missing Request or Code element throws
            // NullReferenceException here.
            strCode = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.ODSGRAPH, eODSOptions.None) + strCode + TaskUtilities.GetEpilogCode();


            Collection<NameValueCollection> result = new Collection<NameValueCollection>();

            TaskAPI taskAPI2 = new TaskAPI("GARRETRAApp");

            // Submit the code

            NameValueCollection job = new NameValueCollection();
            job["Jobname"] = "Dana's Sort";
            job["Processor"] = "GARRETRACode";
            job["Code"] = strCode.Replace("{$1}", taskAPI2.UserLibraryName);
            job["Server"] = "GARRETRAApp";
            job["KeepCodeLog"] = bool.TrueString;

            result.Add(job);
            return result;
        }
    }
}
