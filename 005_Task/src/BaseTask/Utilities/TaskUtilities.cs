/*
 * Builds pieces of generated analysis script for tasks: embedded code templates, a prologue and an
 * epilogue, output destination statements, library assignments, title and footnote statements, and
 * random output file names. A caller would typically place GetPrologueCode first, because it
 * defines the &sasworkfolder macro variable that every statement from GetODSCode writes files
 * under, and GetEpilogCode last, to close the destinations again. Other helpers read variable
 * names from role XML, fetch dataset values as XML, and describe an output table as an XML data
 * source. A job-completion handler records a job's result in shared tables keyed by job ID and
 * then signals that job's wait event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Execution;

namespace GARRETRA.EC.Utilities
{
    public static class TaskUtilities
    {
        #region Private Declarations

        /// <summary>
        /// Shared logger, used by GetValues for entry, exit and error messages.
        /// </summary>
        private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger("GARRETRA.EC.Task.Utilities");
        /// <summary>
        /// Wait events keyed by job ID; the completion handler sets the event for the finished job.
        /// </summary>
        private static System.Collections.Hashtable syncEvents = new System.Collections.Hashtable();
        /// <summary>
        /// JobInfo objects keyed by the same job IDs as syncEvents, filled in by the completion
        /// handler.
        /// </summary>
        private static System.Collections.Hashtable jobInfos = new System.Collections.Hashtable();
        /// <summary>
        /// Guards reads of syncEvents and jobInfos, so a lookup never runs while another thread
        /// holds the write lock.
        /// </summary>
        private static ReaderWriterLockSlim seLock = new ReaderWriterLockSlim();

        #endregion

        #region Class Constructors

        /// <summary>
        /// Runs once, before any member of the class is first used, so logging is set up before
        /// s_Logger writes anything.
        /// </summary>
        static TaskUtilities()
        {
            CompassFileAppender.InitLog4Net();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Maps the task code type to a template file name and reads that file as text from the
        /// manifest resources of the assembly that defines the enum. If no resource has that name,
        /// the stream is null and the empty string set up earlier is returned.
        /// </summary>
        public static string GetGARRETRACode(eGARRETRATaskCodeTypes resource)
        {
            string resourceName = string.Empty;
            switch (resource)
            {
                case eGARRETRATaskCodeTypes.ConditionalDropDataset:
                    resourceName = "conddropds.garretra";
                    break;
                case eGARRETRATaskCodeTypes.ConditionalCreateIndex:
                    resourceName = "condcreateindex.garretra";
                    break;
                case eGARRETRATaskCodeTypes.ConditionalDropIndex:
                    resourceName = "conddropindex.garretra";
                    break;
                case eGARRETRATaskCodeTypes.Distribution:
                    resourceName = "distribution.garretra";
                    break;
                case eGARRETRATaskCodeTypes.Frequency:
                    resourceName = "frequency.garretra";
                    break;
                case eGARRETRATaskCodeTypes.ScatterMatrix:
                    resourceName = "scattermatrix.garretra";
                    break;
                case eGARRETRATaskCodeTypes.Summary:
                    resourceName = "summary.garretra";
                    break;
                case eGARRETRATaskCodeTypes.Frequencies:
                    resourceName = "frequencies.garretra";
                    break;
                case eGARRETRATaskCodeTypes.DistinctValues:
                    resourceName = "distinctvalues.garretra";
                    break;
                case eGARRETRATaskCodeTypes.DistributionSVG:
                    resourceName = "distributionSVG.garretra";
                    break;
                case eGARRETRATaskCodeTypes.FrequencySVG:
                    resourceName = "frequencySVG.garretra";
                    break;
                case eGARRETRATaskCodeTypes.ScatterMatrixSVG:
                    resourceName = "scattermatrixSVG.garretra";
                    break;
                case eGARRETRATaskCodeTypes.ScatterMatrixPre93Workaround:
                    resourceName = "scattermatrixpre93workaround.garretra";
                    break;
                case eGARRETRATaskCodeTypes.Top25DistinctValues:
                    resourceName = "top25distinctvalues.garretra";
                    break;
            }

            string code = string.Empty;
            string file = string.Format("{0}.{1}.{2}", "GARRETRA.EC.Task", "Sascode", resourceName);
            var assembly = eGARRETRATaskCodeTypes.ConditionalDropDataset.GetType();
            Stream sr = assembly.Assembly.GetManifestResourceStream(file);
            if (sr != null)
            {
                StreamReader reader = new System.IO.StreamReader(sr);
                code = reader.ReadToEnd();
            }
            return code;
        }

        /// <summary>
        /// Returns the values of one dataset as formatted XML. User-content datasets are resolved
        /// through a ServerBinding on the manifest's workspace; every other type is looked up in
        /// the directory by server, library and name. Loading the XML and writing it back out
        /// normalises its formatting. Any exception in either branch is logged and ends in a null
        /// result.
        /// </summary>
        public static string GetValues(Manifest manifest, string server, string library, string name, eLibraryTypes librarytype)
        {
            s_Logger.Debug("GetValues Entered");
            string xml = null;
            ISession session = manifest.Helpers["Session"] as ISession;
            DirectoryService directory = session.GetService("Directory") as DirectoryService;
            if (librarytype == eLibraryTypes.UserContent)
            {
                using (ServerBinding server_binding = new ServerBinding(manifest.Helpers["workspace"] as GARRETRAWorkspace, directory.Broker))
                {
                    try
                    {
                        Dataset dset = server_binding.GetUserDataset(name);
                        string values = DataUtilities.GetValues(dset);
                        XDocument doc = XDocument.Load(new StringReader(values));
                        xml = doc != null ? doc.ToString() : null;
                    }
                    catch (Exception e)
                    {
                        s_Logger.Error("GetValues", e);
                    }
                }
            }
            else
            {
                try
                {
                    Dataset dset = DataUtilities.GetDataset(directory, server, library, name);
                    string values = DataUtilities.GetValues(dset);
                    XDocument doc = XDocument.Load(new StringReader(values));
                    xml = doc != null ? doc.ToString() : null;
                }
                catch (Exception e)
                {
                    s_Logger.Error("GetValues", e);
                }
            }
                
            s_Logger.Debug("GetValues Exited");
            return xml;
        }

        /// <summary>
        /// Describes where a task will write its output table, as XML. The Data element names the
        /// input dataset, and its Source child names the output table in the given or default
        /// library. Empty arguments fall back to the server's user library name and libref, and to
        /// a generated member name.
        /// </summary>
        public static string GetOutputDataSource(Dataset dataset, string id, string outlibrary, string outlibref, string outmemname)
        {
            string serverName = dataset.Server.Name;
            string random = Util.GetUniqueKey(10).ToUpper();
            if (string.IsNullOrEmpty(outlibrary))
            {
                outlibrary = dataset.Server.UserLibrary.Name;
            }
            if (string.IsNullOrEmpty(outlibref))
            {
                outlibref = dataset.Server.UserLibrary.Libref;
            }
            if (string.IsNullOrEmpty(outmemname))
            {
                // For example, an uppercased random key of ten characters gives a member name of
                // 12 characters: DA followed by the key.
                outmemname = string.Format("DA{0}", random);
            }
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"));
            XElement datanode = new XElement("Data",
                new XAttribute("Id", id),
                new XAttribute("Name", dataset.Name),
                new XAttribute("Server", dataset.Server.Name),
                new XAttribute("Libref", dataset.Library.Libref));
            doc.Add(datanode);

            XElement sourcenode = new XElement("Source",
                new XAttribute("Type", "table"),
                new XAttribute("Name", outmemname),
                new XAttribute("Server", serverName),
                new XAttribute("Libref", outlibref),
                new XAttribute("Library", outlibrary),
                new XAttribute("LibraryType", eLibraryTypes.UserContent.ToString()));

            datanode.Add(sourcenode);
            return doc.ToString();
        }

        /// <summary>
        /// Returns a libname statement only when the dataset's libref equals the server's user
        /// library libref; otherwise it returns null. For a user library with libref U1 and path
        /// /data/u1, it produces: libname U1 BASE '/data/u1';
        /// </summary>
        public static string GetLibraryAssignement(Dataset dataset)
        {
            if (dataset.Server.UserLibrary.Libref == dataset.Library.Libref)
            {
                StringBuilder buffer = new StringBuilder();
                buffer.AppendLine(string.Format(CultureInfo.InvariantCulture, "libname {0} BASE '{1}';",
                                            dataset.Server.UserLibrary.Libref, dataset.Server.UserLibrary.Path));
                return buffer.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// The first line ends any open quoted string, comment or step left by earlier code. It
        /// then stores the work folder path, already quoted, in a global macro variable, turns off
        /// errors for missing formats and closes all open destinations.
        /// </summary>
        public static string GetPrologueCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(";*';*\";*/;QUIT;RUN;");
            sb.AppendLine("%global sasworkfolder;");
            sb.AppendLine("%let sasworkfolder = %sysfunc(quote(%sysfunc(getoption(work))));");
            sb.AppendLine();
            sb.AppendLine("OPTIONS NOFMTERR;");
            sb.AppendLine("ODS _ALL_ CLOSE;");
            sb.AppendLine("ODS PROCTITLE;");
            return sb.ToString();
        }

        /// <summary>
        /// Reads the requested outputs from the text of each child element, ignoring case. REPORT
        /// and CHART both select the Report destination, and unknown values are ignored. For
        /// example, children holding html and Chart give HTML | Report, which is 3. If no value is
        /// recognised, the flags stay 0 and the empty string is returned.
        /// </summary>
        public static string GetODSCode(XElement xmlOutputs)
        {
            string odscode = string.Empty;
            eODSDestinations destinations = 0;

            foreach (XElement output in xmlOutputs.Elements())
            {
                switch (output.Value.ToUpperInvariant())
                {
                    case "REPORT":
                        destinations |= eODSDestinations.Report;
                        break;
                    case "HTML":
                        destinations |= eODSDestinations.HTML;
                        break;
                    case "CHART":
                        destinations |= eODSDestinations.Report;
                        break;
                    case "PDF":
                        destinations |= eODSDestinations.PDF;
                        break;
                }
            }
            if (destinations > 0)
            {
                odscode = GetODSCode(destinations);
            }
            return odscode;
        }

        /// <summary>
        /// Emits one ODS statement per selected flag, always in the order HTML, XML, PDF, Report,
        /// ODSGRAPH, whatever order the flags were combined in. Every file goes to the folder in
        /// &amp;sasworkfolder, so the prologue has to run first in the same session. Each name
        /// helper makes a new random name on every call, so the ODSGRAPH block gets different
        /// report and XML file names from the Report and XML blocks.
        /// </summary>
        public static string GetODSCode(eODSDestinations destinations, eODSOptions options = eODSOptions.None)
        {
            StringBuilder retcode = new StringBuilder();

            if ((destinations & eODSDestinations.HTML) != 0)
            {
                retcode.AppendFormat("ODS HTML FILE='{0}' PATH=&sasworkfolder (URL='')",GetHTMLName());
                retcode.AppendLine();
                retcode.AppendLine("\t\tSTYLE=default");
                retcode.AppendLine("\t\tNOGTITLE NOGFOOTNOTE;");
                retcode.AppendLine();
            }

            if ((destinations & eODSDestinations.XML) != 0)
            {
                retcode.AppendFormat("ODS XML FILE='{0}' PATH=&sasworkfolder ;", GetXMLName());
                retcode.AppendLine();
            }

            if ((destinations & eODSDestinations.PDF) != 0)
            {
                // The stored work path is already quoted, so it is dequoted, the PDF file name is
                // joined to it with a backslash, and the whole result is quoted again.
                retcode.AppendFormat("ODS PDF(ID=ECPDF) FILE=%sysfunc(quote(%sysfunc(dequote(&sasworkfolder))\\{0}))", GetPDFName());
                retcode.AppendLine();
                retcode.AppendLine("  STYLE=printer");
                retcode.AppendLine("  GARRETRA;");
                retcode.AppendLine();
            }

            if ((destinations & eODSDestinations.Report) != 0)
            {
                retcode.AppendFormat("ODS TAGSETS.SASREPORT12 PATH=&sasworkfolder (URL='') FILE='{0}'", GetReportName());
                retcode.AppendLine();
                retcode.AppendLine("  STYLE=Analysis");

                // Graph titles and footnotes are suppressed unless the matching option bit is set;
                // setting a bit blanks out its NOG keyword.
                string gtitle = "NOGTITLE";
                string gfootnote = "NOGFOOTNOTE";
                if ((options & eODSOptions.GFootnote) != 0)
                {
                    gfootnote = string.Empty;
                }
                if ((options & eODSOptions.GTitle) != 0)
                {
                    gtitle = string.Empty;
                }

                string terminator = string.Format("  {0} {1} ENCODING=UTF8 options(rolap=\"on\");", gtitle, gfootnote);
                retcode.AppendLine(terminator);
                retcode.AppendLine();                
            }

            if ((destinations & eODSDestinations.ODSGRAPH) != 0)
            {
                retcode.AppendFormat("ODS TAGSETS.ODSGRAPH PATH=&sasworkfolder FILE='{0}' DATA='{1}'", GetReportName(), GetXMLName());
                retcode.AppendLine();
                retcode.AppendLine("  STYLE=Analysis");

                string gtitle = "NOGTITLE";
                string gfootnote = "NOGFOOTNOTE";
                if ((options & eODSOptions.GFootnote) != 0)
                {
                   gfootnote = string.Empty;
                }
                if ((options & eODSOptions.GTitle) != 0)
                {
                   gtitle = string.Empty;
                }

                string terminator = string.Format("  {0} {1} ENCODING=UTF8 options(rolap=\"on\");", gtitle, gfootnote);
                retcode.AppendLine(terminator);
                retcode.AppendLine();                
            }
            return retcode.ToString();
            
        }

        /// <summary>
        /// Goes after the task code: the same line that ends open quotes and steps, then a
        /// statement that closes every destination opened by GetODSCode.
        /// </summary>
        public static string GetEpilogCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(";*';*\";*/;QUIT;RUN;");
            sb.AppendLine("ODS _ALL_ CLOSE;");
            return sb.ToString();
        }

        /// <summary>
        /// Replaces numbered placeholders {TDS1}, {TDS2} and so on, in turn, with tempLib.DS plus a
        /// random six-character key, one new name per number. The search stops at the first missing
        /// number, so with {TDS1} and {TDS3} present, {TDS3} is left in place.
        /// </summary>
        public static string ReplaceTempDatasets(string garretraCode, string tempLib)
        {
            string codeOut = garretraCode;
            int i = 1;
            while (true)
            {
                string ds = string.Format("{{TDS{0}}}", i);
                if (codeOut.IndexOf(ds, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    break;
                }
                string ECds = string.Format("{0}.DS{1}", tempLib, Util.GetUniqueKey(6).ToUpperInvariant());
                codeOut = codeOut.Replace(ds, ECds);
                i++;
            }
            return codeOut;
        }

        /// <summary>
        /// Cuts off everything before the first %LET, unless %LET is already at the start or
        /// absent. It then deletes each %_eg_conditional_dropds call up to and including its next
        /// semicolon. For example, "x; %LET a=1; %_eg_conditional_dropds(T); run;" becomes "%LET
        /// a=1;  run;". If a call has no semicolon after it, removal stops and the rest is kept.
        /// </summary>
        public static string FixTaskCode(string incode, string templib, ref Dictionary<string, string> map)
        {
            string codeOut = incode;

            int ipos = codeOut.IndexOf("%LET", StringComparison.OrdinalIgnoreCase);
            if (ipos > 0)
            {
                codeOut = codeOut.Substring(ipos);
            }
            while (true)
            {
                ipos = codeOut.IndexOf("%_eg_conditional_dropds", StringComparison.OrdinalIgnoreCase);
                if (ipos < 0)
                {
                    break;
                }
                int iend = codeOut.IndexOf(";", ipos, StringComparison.OrdinalIgnoreCase);
                if (iend > 0)
                {
                    codeOut = codeOut.Remove(ipos, iend - ipos + 1);
                }
                else
                {
                    break;
                }
            }
            return codeOut;
        }

        /// <summary>
        /// Returns the URL-decoded name attribute of a Var element, passed through
        /// GARRETRAValidLiteral; a null element or a missing attribute gives the empty string. For
        /// example, the value My%20Var is decoded to "My Var" before that call.
        /// </summary>
        public static string GetVarNameFromVarElement(XElement varElement)
        {
            if (varElement == null)
            {
                return String.Empty;
            }

            XAttribute attribute = varElement.Attribute("name");

            if (attribute != null)
            {
                string value = Uri.UnescapeDataString(attribute.Value);

                return value.GARRETRAValidLiteral();
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads only the first Var child of the role; any further Var elements are ignored. A null
        /// role, or one with no elements, no Var child or no name attribute, returns the empty
        /// string.
        /// </summary>
        public static string GetSingleAssignedVariable(XElement roleXML)
        {
            if (roleXML == null)
            {
                return string.Empty;
            }
            if (!roleXML.HasElements)
            {
                return string.Empty;
            }
            XElement varele = roleXML.Element("Var");
            if (varele == null)
            {
                return string.Empty;
            }
            XAttribute nameatt = varele.Attribute("name");
            if (nameatt == null)
            {
                return string.Empty;
            }
            return Uri.UnescapeDataString(nameatt.Value).GARRETRAValidLiteral();
        }

        /// <summary>
        /// Puts the prefix and suffix around each item. For example, list {a, b} with separator
        /// ",", prefix "'" and suffix "'" joins on "','" to give a','b, and wrapping that gives
        /// 'a','b'. When the joined text is empty, the prefix and suffix are not added.
        /// </summary>
        public static string JoinWith(string[] list, string separator, string prefix, string suffix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                prefix = string.Empty;
            }
            if (string.IsNullOrEmpty(separator))
            {
                separator = string.Empty;
            }
            if (string.IsNullOrEmpty(suffix))
            {
                suffix = string.Empty;
            }

            string suffixPrefix = suffix + separator + prefix;
            StringBuilder b = new StringBuilder(string.Join(suffixPrefix, list));

            if (b.Length > 0)
            {
                b.Insert(0, prefix);
                b.Append(suffix);
            }
            return b.ToString();
        }

        /// <summary>
        /// Copies the collection into an ArrayList so it can become a string array;
        /// ToArray(typeof(string)) throws InvalidCastException if any element is not a string.
        /// </summary>
        public static string JoinWith(System.Collections.ICollection list, string separator, string prefix, string suffix)
        {
            var coll = new System.Collections.ArrayList(list);
            return JoinWith((string[])coll.ToArray(typeof(string)), separator, prefix, suffix);
        }

        /// <summary>
        /// Joins the keys of the name table, so names come out in hashtable enumeration order, not
        /// in the order of the Var elements.
        /// </summary>
        public static string GetMultipleAssignedVariables(XElement roleXML, string separator, string prefix, string suffix)
        {
            if (roleXML == null)
            {
                return string.Empty;
            }
            if (!roleXML.HasElements)
            {
                return string.Empty;
            }
            Hashtable names = GetMultipleAssignedVariables(roleXML);
            return TaskUtilities.JoinWith(names.Keys, separator, prefix, suffix);
        }

        /// <summary>
        /// Maps each decoded, literal-converted variable name to the attributes of its Var element;
        /// Var elements without a name attribute are skipped. Hashtable.Add throws
        /// ArgumentException if two elements give the same name.
        /// </summary>
        public static Hashtable GetMultipleAssignedVariables(XElement roleXML)
        {
            Hashtable returnValue = new Hashtable();

            if (roleXML == null)
            {
                return returnValue;
            }
            foreach (XElement varelement in roleXML.Elements("Var"))
            {
                XAttribute nameatt = varelement.Attribute("name");
                if (nameatt != null)
                {
                    returnValue.Add(Uri.UnescapeDataString(nameatt.Value).GARRETRAValidLiteral(), varelement.Attributes());
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Each name helper adds a type prefix to a new eight-character random key and, except for
        /// images, a file extension; repeated calls give different names.
        /// </summary>
        public static string GetImageName()
        {
            return string.Format(CultureInfo.InvariantCulture, "img_{0}", Util.GetUniqueKey(8));
        }

        public static string GetHTMLName()
        {
            return string.Format(CultureInfo.InvariantCulture, "htm_{0}.htm", Util.GetUniqueKey(8));
        }

        public static string GetXMLName()
        {
            return string.Format(CultureInfo.InvariantCulture, "xml_{0}.xml", Util.GetUniqueKey(8));
        }

        public static string GetOCXName()
        {
            return string.Format(CultureInfo.InvariantCulture, "ocx_{0}.ocx", Util.GetUniqueKey(8));
        }

        public static string GetPDFName()
        {
            return string.Format(CultureInfo.InvariantCulture, "pdf_{0}.pdf", Util.GetUniqueKey(8));
        }

        public static string GetReportName()
        {
            return string.Format(CultureInfo.InvariantCulture, "rpt_{0}.srx", Util.GetUniqueKey(8));
        }

        /// <summary>
        /// Appends a bare TITLE or FOOTNOTE statement first, which clears existing lines, then one
        /// numbered statement per input line, up to ten lines. Empty lines are skipped but still
        /// use up their number. For example, "A\n\nB" gives TITLE;, then TITLE1 with quoted A and
        /// TITLE3 with quoted B.
        /// </summary>
        public static void GetTitlesOrFootnotes(string text, ref StringBuilder sb, bool title = true, bool lowercase = false)
        {
            string ts;
            if (title)
            {
                ts = "TITLE";
            }
            else
            {
                ts = "FOOTNOTE";
            }
            if (lowercase)
            {
                ts = ts.ToLower();
            }

            sb.AppendFormat("\n{0};\n", ts);
            if (!string.IsNullOrEmpty(text))
            {
                // Only '\n' separates lines, so any '\r' before it stays at the end of the line.
                string[] lines = text.Split('\n');
                string line;

                for (int n = 1; n <= lines.Length; n++)
                {
                    if (n > 10)
                    {
                        break;
                    }

                    line = lines[n - 1];

                    if (!string.IsNullOrEmpty(line))
                    {
                        sb.AppendFormat("{0}{1} {2};\n", ts, n, line.QuoteString());
                    }
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Runs when an execution job completes. It detaches itself from the service, looks up the
        /// job's JobInfo and wait event under the read lock, records success and the log output,
        /// and signals any thread waiting on that job. Both tables need entries for the job ID
        /// before the job completes.
        /// </summary>
        private static void OnFinishExcelImportJobCompleted(object sender, Invoice e)
        {
            ExecutionService exec = sender as ExecutionService;
            // Unsubscribing here means later jobs on the same service no longer call this handler.
            exec.JobCompleted -= OnFinishExcelImportJobCompleted;
            seLock.EnterReadLock();
            var jinfo = jobInfos[e.JobID] as JobInfo;
            var syncEvent = syncEvents[e.JobID] as ManualResetEvent;
            seLock.ExitReadLock();
            jinfo.Success = (e.JobResult == eJobResult.Success);
            jinfo.Log = e.Output["log"];
            syncEvent.Set();
        }
        #endregion
#region JobInfo
        /// <summary>
        /// Holds the result of a waited-on job. It stays unsuccessful with an empty log until the
        /// completion handler fills it in.
        /// </summary>
        public class JobInfo
        {
            public bool Success;
            public string Log;

            public JobInfo()
            {
                this.Success = false;
                this.Log = string.Empty;
            }
        }
        #endregion
    
    }

    #region Enums

    /// <summary>
    /// Selects which embedded template GetGARRETRACode loads; each member maps to one resource file
    /// name.
    /// </summary>
    public enum eGARRETRATaskCodeTypes
    {
        ConditionalDropDataset = 0,
        ConditionalCreateIndex = 1,
        ConditionalDropIndex = 2,
        Distribution = 3,
        Frequency = 4,
        ScatterMatrix = 5,
        Summary = 6,
        Frequencies = 7,
        DistinctValues = 8,
        FrequencySVG = 9,
        DistributionSVG = 10,
        ScatterMatrixSVG = 11,
        ScatterMatrixPre93Workaround = 12,
        Top25DistinctValues = 13,
    }

    /// <summary>
    /// Destination bit flags, one per ODS statement, that can be combined with |; GetODSCode tests
    /// each bit on its own.
    /// </summary>
    [Flags]
    public enum eODSDestinations
    {
        HTML = 0X01,
        Report = 0X02,
        XML = 0X04,
        PDF = 0X08,
        ODSGRAPH = 0X10,
    }

    /// <summary>
    /// None is 1, not 0, so it counts as a set bit. GetODSCode only checks GTitle and GFootnote, so
    /// None and ActiveX change nothing there.
    /// </summary>
    [Flags]
    public enum eODSOptions
    {
        None = 0X01,
        ActiveX = 0X02,
        GTitle = 0X04,
        GFootnote = 0X08,
    }
    #endregion
}
