/*
 * Turns XML job requests into task settings and converts the HTML tables those jobs produce into
 * XML files; it also renders a raw log as HTML. Each Submit method parses a Request document,
 * reads JobName, KeepCodeLog, Code and Server, and wraps the code between prologue, HTML output
 * and epilogue text from TaskUtilities. It returns a one-entry collection whose PostExecGARRETRA
 * value names this class and a matching Process method. Each Process method reads the job's htm
 * output from the session temp folder, cuts out the first tbody, and maps every tr to an XML
 * element with one child per td. CreateHtmlLogFromRawGARRETRALog reads log lines that start with a
 * line-type character and a carriage-control character, and uses GetStartIndexFromCode to turn
 * source line numbers into character ranges of the submitted code.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using GARRETRA.EC.Utilities;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Session;
using System.Collections.Specialized;
using System.Web;

using log4net;
using log4net.Config;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GARRETRA.EC.Task.ThinClientTask
{
    internal static class BatchClientTaskUtilities
    {
        /// <summary>
        /// Carriage-control characters that CreateHtmlLogFromRawGARRETRALog compares with the
        /// second character of each raw log line; the first character of that line carries the line
        /// type.
        /// </summary>
        private const char CC_OVERPRINT = '+';
        private const char CC_SKIP1LINE = '0';
        private const char CC_SKIP2LINES = '-';
        private const char CC_NEWPAGE = '1';

        private static Collection<NameValueCollection> SubmitLibraryListCode(string request)
        {
            // DtdProcessing.Prohibit makes the reader throw an XmlException on any DOCTYPE, so a
            // request cannot bring in DTD declarations or entity definitions.
            XDocument reqXML = XDocument.Load(XmlReader.Create(new StringReader(request), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));

            // The root must be named Request; otherwise check is null and the first Element call
            // on it throws.
            XElement check = reqXML.Element("Request");

            string jobName = (check.Element("JobName") != null) ? check.Element("JobName").Value
                                                               : "GARRETRACode";


            // KeepCodeLog stays text until Boolean.TryParse, which ignores case and surrounding
            // whitespace: "True" or " true " give true, while "1", "yes" or an absent element give
            // false.
            string keepCodeLog = (check.Element("KeepCodeLog") != null) ? check.Element("KeepCodeLog").Value
                                                                        : false.ToString();

            bool keepCodeLogFlag;
            if (!Boolean.TryParse(keepCodeLog, out keepCodeLogFlag))
                keepCodeLogFlag = false;

            // Code is checked before Server, so a request that lacks both reports only Code in the
            // ArgumentException.
            if (check.Element("Code") == null)
                throw new ArgumentException("Required parameter is missing", "Code");

            string codeString = check.Element("Code").Value;

            if (check.Element("Server") == null)
                throw new ArgumentException("Required parameter is missing", "Server");

            string serverString = check.Element("Server").Value;

            // XElement.Value joins the text of all descendant nodes, so markup inside Code
            // contributes only its text; the ODS part is fixed to HTML because the post-processing
            // step parses an HTML table.
            codeString = TaskUtilities.GetPrologueCode()
                       + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None)
                       + check.Element("Code").Value
                       + TaskUtilities.GetEpilogCode();

            // The caller receives exactly one task entry; the keys set here are the whole contract
            // between this request and the job run.
            Collection<NameValueCollection> ret = new Collection<NameValueCollection>();
            NameValueCollection task = new NameValueCollection();
            task["Jobname"] = jobName;
            task["Processor"] = "GARRETRACode";
            task["Code"] = codeString;
            task["Server"] = serverString;
            task["KeepCodeLog"] = keepCodeLogFlag.ToString();
            // The value is a comma-separated triple ending in this class and ProcessLibraryList,
            // which ties this request to the method that turns its HTML output into LibraryList
            // XML.
            task["PostExecGARRETRA"] = "Task,GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities,ProcessLibraryList";
            ret.Add(task);
            return ret;
        }

        /// <summary>
        /// Requires manifest.Helpers["Session"] to be a RemoteSession, or the cast throws
        /// InvalidCastException, and requires manifest.Output["htm"] to name an existing file
        /// relative to that session's temp folder.
        /// </summary>
        private static void ProcessLibraryList(Manifest manifest)
        {
            string tempFolder = ((RemoteSession)manifest.Helpers["Session"]).TempFolderPath;
            string outputFile = Path.Combine(tempFolder, manifest.Output["htm"]);

            string originalHtmlTable = File.ReadAllText(outputFile);
            // Replace changes every "htm" in the name, not just the extension: "result.htm"
            // becomes "LL_XML_result.xml", and "htmout.htm" becomes "LL_XML_xmlout.xml".
            string xmlOutputFile = string.Format("LL_XML_{0}", manifest.Output["htm"].Replace("htm", "xml"));
            string xmlOutputFilePath = Path.Combine(tempFolder, xmlOutputFile);

            // Only the text from the first "<tbody" up to the first "</tbody" is kept, and the
            // closing tag is added back. With no tbody the text is "<tbody></tbody>", which yields
            // no rows. XElement.Parse needs well-formed XML, so HTML-only entities such as &nbsp;
            // or unclosed tags raise an XmlException.
            int firstIndexOf = originalHtmlTable.IndexOf("<tbody");
            int lastIndexOf = originalHtmlTable.IndexOf("</tbody");
            string htmlTbodyTable = (firstIndexOf != -1 && lastIndexOf > firstIndexOf) ? originalHtmlTable.Substring(firstIndexOf, lastIndexOf - firstIndexOf) : "<tbody>";
            htmlTbodyTable = string.Format("{0}{1}", htmlTbodyTable, "</tbody>");
            XElement htmlFormattedTable = XElement.Parse(htmlTbodyTable);

            string libraryListXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> <LibraryList></LibraryList>";
            XDocument tempLibList = XDocument.Load(new StringReader(libraryListXML));
            XElement tempLibList1 = tempLibList.Element("LibraryList");

            int columnCounter = 0;
            string toggleColumnName = "";
            XElement tempLibNameEle, tempColumnNameEle;

            // Elements returns only direct children, so each tr must sit directly under tbody. A
            // row with only th cells still produces an empty Library element.
            foreach (XElement tempTr in htmlFormattedTable.Elements("tr"))
            {
                //<library> tag

                tempLibNameEle = new XElement("Library");
                columnCounter = 0;

                foreach (XElement tempTd in tempTr.Elements("td"))
                {

                    // Only position 0 picks a name, and later cells reuse the last name chosen: a
                    // row with three td cells yields three LibraryName children holding the cell
                    // texts in order.
                    switch (columnCounter)
                    {
                        case 0: toggleColumnName = "LibraryName"; break;

                    }
                    tempColumnNameEle = new XElement(toggleColumnName);
                    tempColumnNameEle.Value = tempTd.Value;
                    tempLibNameEle.Add(tempColumnNameEle);

                    columnCounter++;

                }
                tempLibList1.Add(tempLibNameEle);
            }

            // The XML file is written next to the HTML output and registered in the manifest under
            // "xmllibrarylist" by file name only, not by full path.
            tempLibList.Save(xmlOutputFilePath);
            manifest.Output.Add("xmllibrarylist", xmlOutputFile);
        }

        /// <summary>
        /// Same request handling as SubmitLibraryListCode, except that the post-execution step
        /// named in the task is ProcessColumns.
        /// </summary>
        private static Collection<NameValueCollection> SubmitColumnsCode(string inData)
        {
            XDocument reqXML = XDocument.Load(XmlReader.Create(new StringReader(inData), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));

            XElement check = reqXML.Element("Request");

            string jobName = (check.Element("JobName") != null) ? check.Element("JobName").Value
                                                               : "GARRETRACode";

            string keepCodeLog = (check.Element("KeepCodeLog") != null) ? check.Element("KeepCodeLog").Value
                                                                        : false.ToString();

            bool keepCodeLogFlag;
            if (!Boolean.TryParse(keepCodeLog, out keepCodeLogFlag))
                keepCodeLogFlag = false;

            if (check.Element("Code") == null)
                throw new ArgumentException("Required parameter is missing", "Code");

            string codeString = check.Element("Code").Value;

            if (check.Element("Server") == null)
                throw new ArgumentException("Required parameter is missing", "Server");

            string serverString = check.Element("Server").Value;

            codeString = TaskUtilities.GetPrologueCode()
                       + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None)
                       + check.Element("Code").Value
                       + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> ret = new Collection<NameValueCollection>();
            NameValueCollection task = new NameValueCollection();
            task["Jobname"] = jobName;
            task["Processor"] = "GARRETRACode";
            task["Code"] = codeString;
            task["Server"] = serverString;
            task["KeepCodeLog"] = keepCodeLogFlag.ToString();
            task["PostExecGARRETRA"] = "Task,GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities,ProcessColumns";
            ret.Add(task);
            return ret;
        }

        /// <summary>
        /// Uses the same tbody extraction as ProcessLibraryList but builds a Columns root with one
        /// Column element per tr and a ColumnName child per td.
        /// </summary>
        private static void ProcessColumns(Manifest manifest)
        {
            string tempFolder = ((RemoteSession)manifest.Helpers["Session"]).TempFolderPath;
            string outputFile = Path.Combine(tempFolder, manifest.Output["htm"]);

            string originalHtmlTable = File.ReadAllText(outputFile);

            int firstIndexOf = originalHtmlTable.IndexOf("<tbody");
            int lastIndexOf = originalHtmlTable.IndexOf("</tbody");
            string htmlTbodyTable = (firstIndexOf != -1 && lastIndexOf > firstIndexOf) ? originalHtmlTable.Substring(firstIndexOf, lastIndexOf - firstIndexOf) : "<tbody>";
            htmlTbodyTable = string.Format("{0}{1}", htmlTbodyTable, "</tbody>");
            XElement htmlFormattedTable = XElement.Parse(htmlTbodyTable);

            string libraryListXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> <Columns></Columns>";
            XDocument tempLibList = XDocument.Load(new StringReader(libraryListXML));
            XElement tempLibList1 = tempLibList.Element("Columns");

            int columnCounter = 0;
            string toggleColumnName = "";
            XElement tempColumnNameEle, tempColumnDetailsEle;

            foreach (XElement tempTr in htmlFormattedTable.Elements("tr"))
            {
                //<Column> tag

                tempColumnNameEle = new XElement("Column");
                columnCounter = 0;

                foreach (XElement tempTd in tempTr.Elements("td"))
                {
                    
                    switch (columnCounter)
                    {
                        case 0: toggleColumnName = "ColumnName"; break;

                    }
                    tempColumnDetailsEle = new XElement(toggleColumnName);
                    tempColumnDetailsEle.Value = tempTd.Value;
                    tempColumnNameEle.Add(tempColumnDetailsEle);

                    columnCounter++;

                }
                tempLibList1.Add(tempColumnNameEle);
            }

            // Path.ChangeExtension appends ".xml" to "columnlist", so each run overwrites
            // Util.SystemFolder/defaultProcs/columnlist.xml. Unlike the other Process methods,
            // nothing is added to manifest.Output.
            tempLibList.Save(Path.ChangeExtension(System.IO.Path.Combine(Util.SystemFolder, "defaultProcs", "columnlist"), "xml"));
        }

        /// <summary>
        /// Same request handling as the other Submit methods; the post-execution step is
        /// ProcessDataSet.
        /// </summary>
        private static Collection<NameValueCollection> SubmitDatasetsCode(string inData)
        {
            XDocument reqXML = XDocument.Load(XmlReader.Create(new StringReader(inData), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));

            XElement check = reqXML.Element("Request");

            string jobName = (check.Element("JobName") != null) ? check.Element("JobName").Value
                                                               : "GARRETRACode";

            string keepCodeLog = (check.Element("KeepCodeLog") != null) ? check.Element("KeepCodeLog").Value
                                                                        : false.ToString();

            bool keepCodeLogFlag;
            if (!Boolean.TryParse(keepCodeLog, out keepCodeLogFlag))
                keepCodeLogFlag = false;

            if (check.Element("Code") == null)
                throw new ArgumentException("Required parameter is missing", "Code");

            string codeString = check.Element("Code").Value;

            if (check.Element("Server") == null)
                throw new ArgumentException("Required parameter is missing", "Server");

            string serverString = check.Element("Server").Value;

            codeString = TaskUtilities.GetPrologueCode()
                       + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None)
                       + check.Element("Code").Value
                       + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> ret = new Collection<NameValueCollection>();
            NameValueCollection task = new NameValueCollection();
            task["Jobname"] = jobName;
            task["Processor"] = "GARRETRACode";
            task["Code"] = codeString;
            task["Server"] = serverString;
            task["KeepCodeLog"] = keepCodeLogFlag.ToString();
            task["PostExecGARRETRA"] = "Task,GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities,ProcessDataSet";
            ret.Add(task);
          
           
            return ret;
        }

        /// <summary>
        /// Builds a datasets root with one data element per tr, written to the temp folder as
        /// "XML_" plus the htm name with every "htm" replaced by "xml".
        /// </summary>
        private static void ProcessDataSet(Manifest manifest)
        {
            string tempFolder = ((RemoteSession)manifest.Helpers["Session"]).TempFolderPath;
            string outputFile = Path.Combine(tempFolder, manifest.Output["htm"]);

            string originalHtmlTable = File.ReadAllText(outputFile);
            string xmlOutputFile = string.Format("XML_{0}", manifest.Output["htm"].Replace("htm", "xml"));
            string xmlOutputFilePath = Path.Combine(tempFolder, xmlOutputFile);

            int firstIndexOf = originalHtmlTable.IndexOf("<tbody");
            int lastIndexOf = originalHtmlTable.IndexOf("</tbody");
            string htmlTbodyTable = (firstIndexOf != -1 && lastIndexOf > firstIndexOf) ? originalHtmlTable.Substring(firstIndexOf, lastIndexOf - firstIndexOf) : "<tbody>";
            htmlTbodyTable = string.Format("{0}{1}", htmlTbodyTable, "</tbody>");
            XElement htmlFormattedTable = XElement.Parse(htmlTbodyTable);

            string libraryListXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> <datasets></datasets>";
            XDocument tempLibList = XDocument.Load(new StringReader(libraryListXML));
            XElement tempLibList1 = tempLibList.Element("datasets");

            int columnCounter = 0;
            string toggleColumnName = "";
            XElement tempLibNameEle, tempColumnNameEle;

            foreach (XElement tempTr in htmlFormattedTable.Elements("tr"))
            {
                //<data> tag

                tempLibNameEle = new XElement("data");
                columnCounter = 0;

                foreach (XElement tempTd in tempTr.Elements("td"))
                {

                    // Cells map by position to name, rows and columns; a fourth or later td keeps
                    // the name "columns", so a five-cell row has three columns children.
                    switch (columnCounter)
                    {
                        case 0: toggleColumnName = "name"; break;
                        case 1: toggleColumnName = "rows"; break;
                        case 2: toggleColumnName = "columns"; break;

                    }
                    tempColumnNameEle = new XElement(toggleColumnName);
                    tempColumnNameEle.Value = tempTd.Value;
                    tempLibNameEle.Add(tempColumnNameEle);

                    columnCounter++;

                }
                tempLibList1.Add(tempLibNameEle);
            }

            tempLibList.Save(xmlOutputFilePath);
            // Registered under "xmlDatasets"; this key differs in case from "xmllibrarylist", so
            // callers must use the exact spelling.
            manifest.Output.Add("xmlDatasets", xmlOutputFile);
        }

        /// <summary>
        /// Unlike the other Submit methods, this one also reads optional Title, UserName and
        /// CurrentProgram elements and stores the code as submitted next to the wrapped code.
        /// </summary>
        private static Collection<NameValueCollection> SubmitGARRETRACode(string inData)
        {
            XDocument reqXML = XDocument.Load(XmlReader.Create(new StringReader(inData), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));

            XElement check = reqXML.Element("Request");

            string jobName = (check.Element("JobName") != null) ? check.Element("JobName").Value
                                                               : "GARRETRACode";

            string title = (check.Element("Title") != null) ? check.Element("Title").Value
                                                            : "Title";               

            string keepCodeLog = (check.Element("KeepCodeLog") != null) ? check.Element("KeepCodeLog").Value
                                                                        : false.ToString();

            string userName = (check.Element("UserName") != null) ? check.Element("UserName").Value
                                                           : string.Empty;

            string currentProgram = (check.Element("CurrentProgram") != null) ? check.Element("CurrentProgram").Value
                                                                              : string.Empty;                                                       

            bool keepCodeLogFlag;
            if (!Boolean.TryParse(keepCodeLog, out keepCodeLogFlag))
                keepCodeLogFlag = false;

            if (check.Element("Code") == null)
                throw new ArgumentException("Required parameter is missing", "Code");
            
            // When Code starts with a CDATA section, originalCode is only that section's text. The
            // wrapped Code still uses the element's full Value: for <Code><![CDATA[a]]>b</Code>,
            // OriginalCode is "a" and Code contains "ab".
            XCData cdata = check.Element("Code").FirstNode as XCData;
            string codeString = (cdata != null) ? cdata.Value : check.Element("Code").Value;
            string originalCode = codeString;
            if (check.Element("Server") == null)
                throw new ArgumentException("Required parameter is missing", "Server");

            string serverString = check.Element("Server").Value;

            codeString = TaskUtilities.GetPrologueCode()
                       + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None)
                       + check.Element("Code").Value
                       + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> ret = new Collection<NameValueCollection>();
            NameValueCollection task = new NameValueCollection();
            task["Jobname"] = jobName;
            task["Processor"] = "GARRETRACode";
            //Default libraries to WorkSpace server driven execution workspace 
            task["Libraries"] = new TaskAPI(serverString).UserLibraryName;
            task["Code"] = codeString;
            task["OriginalCode"] = originalCode;
            task["Server"] = serverString;
            task["Title"] = title ;
            task["KeepCodeLog"] = keepCodeLogFlag.ToString();

            // Empty UserName or CurrentProgram values leave the key absent rather than set to an
            // empty string.
            if (!string.IsNullOrEmpty(userName))
                task["UserName"] = userName;
            if (!string.IsNullOrEmpty(currentProgram))
                task["CurrentProgram"] = currentProgram;

            // Names ProcessLog as the post-execution step for ordinary code jobs.
            task["PostExecGARRETRA"] = "Task,GARRETRA.EC.Task.ThinClientTask.BatchClientTaskUtilities,ProcessLog";
            ret.Add(task);
            return ret;
        }

        private static void ProcessLog(Manifest manifest)
        {
        }


        /// <summary>
        /// Returns an HTML fragment with one line per raw log line, ended by "&lt;br&gt;".
        /// Character 0 of each line picks the CSS class, character 1 is the carriage control, and
        /// the rest is HTML-encoded content. originalCode must be the code as submitted, without
        /// any prologue, so that source lines can be matched back to it.
        /// </summary>
        private static string CreateHtmlLogFromRawGARRETRALog(string rawText, string originalCode)
        {
            StringBuilder strHTMLBuilder = new StringBuilder();


            //track line numbers
            int lineNumberCount = 0;
            //default both startIndex and StopIndex to 0
            string mouseToCodePosition = "0,0";
            string strLineWithEndCharSearch;
            // The first line of the submitted code, or all of it when it has no "\n", is the text
            // searched for in SOURCE log lines to find where that code starts.
            int endCharPos = originalCode.IndexOf("\n");

            if (endCharPos == -1)
                endCharPos = originalCode.Length;

            strLineWithEndCharSearch = originalCode.Substring(0, endCharPos);

            // this value needs to be reset for each code editor tab otherwise the corresponding line estimation will not be correct.
            int startingLineNumber = -1;
            using (StringReader rdr = new StringReader(rawText))
            {
                string tempLine = rdr.ReadLine();

                while (tempLine != null)
                {
                    //Added this block so that when line doesn't terminate with a newline char i.e. \n, this line is not ignored by the algorithm.
                    int lngt;
                    if (-1 == rdr.Peek())
                        lngt = tempLine.Length; // the last line is not terminated by an extra "\n"
                    else
                        lngt = tempLine.Length + 1; // account for the terminating "\n"

                    // Lines shorter than two characters leave both control characters at '\0', so
                    // they get no class, no carriage control and only the closing "<br>".
                    char cntrlChr1, cntrlChr2 = '\0';
                    cntrlChr1 = cntrlChr2 = '\0';
                    if (tempLine.Length >= 2)
                    {
                        cntrlChr1 = tempLine[0];
                        cntrlChr2 = tempLine[1];
                    }

                    //ignore the 1st 2 characters (CC and LineType chars) from the length before
                    //appending line to result set
                    lngt = lngt - 2;
                   

                    //Process control char logic
                    if (cntrlChr2 == CC_SKIP1LINE)
                    {
                        strHTMLBuilder.Append("<br>");
                        lineNumberCount++;
                    }
                    else if (cntrlChr2 == CC_SKIP2LINES)
                    {
                        strHTMLBuilder.Append("<br><br>");
                        lineNumberCount += 2;
                    }
                    //For over print char, we just need to read the next line and append that line to 
                    //the result set after calling
                    else if (cntrlChr2 == CC_OVERPRINT)
                    {
                        tempLine = rdr.ReadLine();
                        continue;
                    }

                    if (tempLine.Length >= 2)
                    {
                        // An unknown line-type character gives an empty display type, so the
                        // content is wrapped in a span without a class attribute.
                        string displayType = DisplayTypeFromLineTypeChar(cntrlChr1);
                        string classNameString = displayType;
                        
                        string lineContent = tempLine.Substring(2, tempLine.Length - 2);

                        // Error lines containing "ERROR" or "_" become links that carry the code
                        // range of the most recent source line seen before them, or "0,0" if none
                        // has been matched yet. The content is HTML-encoded, so characters such as
                        // < show as text.
                        if ((displayType.Equals("error")) && (lineContent.Contains("ERROR") || lineContent.Contains("_")))
                        {
                            strHTMLBuilder.AppendFormat("<a class='errorLine' href='#arbitraryAnchor' onclick='GlobalsEG.app.onErrorLinkClick(\"{0}\")'>", mouseToCodePosition);
                            strHTMLBuilder.Append(HttpUtility.HtmlEncode(lineContent));
                            strHTMLBuilder.Append("</a>");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(classNameString))
                                classNameString = string.Format(" class='{0}'", classNameString);
                            //Append the OPEN SPAN tag
                            strHTMLBuilder.AppendFormat("<span{0}>", classNameString);
                            //Append the contents 
                            strHTMLBuilder.Append(HttpUtility.HtmlEncode(lineContent));
                            //Append  the CLOSE SPAN tag
                            strHTMLBuilder.Append("</span>");
                        }

                        //A source line contains the text executed and its associated line number
                        //SOURCE lines appear like:
                        //11      data foob.hmm;
                        //12      set foob.world;
                        //13
                        //14   data foob.wow;
                        //15   set foob.hmm;

                        if (displayType.Equals("source"))
                        {
                            //Need to deduce the start and end line numbers from the SOURCE line.
                            //When the first line of the code is found, remember the offset of its line number
                            if ((lineContent.Contains(strLineWithEndCharSearch)) && (startingLineNumber == -1))
                            {
                                // The line number is the text before the first space. For "11
                                // data foob.hmm;" with first code line "data foob.hmm;",
                                // startingLineNumber becomes 10. Content that starts with a space
                                // or with non-digits makes Convert.ToInt32 throw a
                                // FormatException.
                                int spacePos = lineContent.IndexOf(" ");
                                if (spacePos == -1)
                                    spacePos = lineContent.Length;
                                string lineNumberText = lineContent.Substring(0, spacePos);
                                int lineNumber = System.Convert.ToInt32(lineNumberText);
                                startingLineNumber = lineNumber - 1;
                            }

                            //Get the start and end index of the line from the code

                            if (startingLineNumber != -1)
                            {
                                int spacePos = lineContent.IndexOf(" ");
                                if (spacePos == -1)
                                    spacePos = lineContent.Length;
                                string lineNumberText = lineContent.Substring(0, spacePos);
                                int currLineNumber = System.Convert.ToInt32(lineNumberText) - startingLineNumber;
                                // This updated range is used only by error links that come after
                                // this source line.
                                mouseToCodePosition = GetStartIndexFromCode(currLineNumber, originalCode);
                            }
                        }
                    }
                    //Terminating the line with a break line for the browser
                    strHTMLBuilder.Append("<br>");
                    //Reading next line
                    tempLine = rdr.ReadLine();

                    //Incrementing line count
                    lineNumberCount++;

                }
            }
            return strHTMLBuilder.ToString();
        }

        /// <summary>
        /// This method actually works in a similar way as code editor highlighting logic and 
        /// fetches the range of code so that when clicked, that reags will get highlighted in GARRETRA Code tab.
        /// </summary>
        /// <param name="nLineNumber"></param>
        /// <param name="strProgram"></param>
        /// <returns></returns>
        private static string GetStartIndexFromCode(int nLineNumber, string strProgram)
        {
            int nStartIndex = 0;
            int nEndIndex = 0;
            int nLineCount = 0;
            for (int i = 0; i < (nLineNumber - 1); i++)
            {
                nEndIndex = strProgram.IndexOf("\n");
                strProgram = strProgram.Substring(nEndIndex + 1);
                nStartIndex += (nEndIndex + 1);
                nLineCount = strProgram.IndexOf("\n") + nStartIndex;
            }

            // nLineCount is still 0 only when the loop did not run, which happens for nLineNumber
            // of 1 or less; the end then comes from the first "\n" of the whole program.
            if (nLineCount == 0)
                nLineCount = strProgram.IndexOf("\n") + nStartIndex;
            return nStartIndex.ToString() + "," + nLineCount.ToString();
        }

        /// <summary>
        /// Maps line-type letters E, N, S, T and W, in either case, to the CSS class names used in
        /// the log HTML. Any other character gives "". The "error" and "source" results also drive
        /// link creation and line tracking in CreateHtmlLogFromRawGARRETRALog.
        /// </summary>
        private static  string DisplayTypeFromLineTypeChar(char lineTypeChar)
        {
            string displayType = "";
            switch (lineTypeChar)
            {
                case 'E':
                case 'e':
                    displayType = "error";
                    break;
                case 'N':
                case 'n':
                    displayType = "note";
                    break;
                case 'S':
                case 's':
                    displayType = "source";
                    break;
                case 'T':
                case 't':
                    displayType = "title";
                    break;
                case 'W':
                case 'w':
                    displayType = "warn";
                    break;
            }
            return displayType;
        }

        /// <summary>
        /// Members without a value continue counting from the one before them: SCL_StatementComment
        /// is 16, HTML_StringLiteral is 26 and DefinedKeyword is 41. LLWarn falls on 67, just below
        /// MDX_Normal at 68, so one more member in that group would also get 68, which C# allows
        /// without error.
        /// </summary>
        internal enum DisplayType
        {
            None,
            Text_Normal,
            SCL_RegularCode = 15,
            SCL_StatementComment,
            SCL_SlashStarComment,
            SCL_StringLiteral,
            SCL_Keyword,
            SCL_BlockLabel,
            HTML_Comment = 25,
            HTML_StringLiteral,
            HTML_TagName,
            HTML_ParameterName,
            HTML_Miscellaneous,
            HTML_TagBoundary,
            HTML_MetaTag,
            HTML_ParameterValue,
            Normal = 40,
            DefinedKeyword,
            Comment,
            StringConstant,
            MacroKeyword,
            NumericConstant,
            SectionWord,
            EndSection,
            DateTimeConstant,
            Format,
            DataLines,
            ProcName,
            MacroDef,
            MacroRef,
            UndefinedKeyword,
            MacroSection,
            MacroText,
            UserKeyword,
            LLByLine,
            LLData,
            LLError,
            LLFootnote,
            LLHeader,
            LLMessage,
            LLNote,
            LLSource,
            LLTitle,
            LLWarn,
            MDX_Normal = 68,
            MDX_DefinedKeyword
        }
    }
}
