/*
 * Turns XML requests into job settings for an execution pipeline and post-processes what those
 * jobs produce. SubmitGARRETRACode, SubmitDatasetsCode and ViewData each unescape and parse a
 * Request document and require Code and Server. Each wraps the code in prologue, HTML output setup
 * and epilogue, and returns one name/value job. The first two also store a string naming this
 * class and a post-run method: ProcessLog or ProcessDataSet, which takes a Manifest.
 * ProcessDataSet rewrites table rows from the HTML output as an XML dataset list.
 * CreateHtmlLogFromRawGARRETRALog renders a raw log as HTML and uses GetStartIndexFromCode to link
 * error lines to character ranges of the submitted code.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Session;
using GARRETRA.EC.Execution;
namespace GARRETRA.EC.Task.Producers
{
    /// <summary>
    /// SodaForEG has all the functionality needed to support Enterprise Guide Mode
    /// </summary>
    internal static class SodaForEG
    {
        /// <summary>
        /// Numbers are set explicitly per lexer group, so inserting a member between groups does
        /// not shift later values; a member without an initializer takes the previous value plus
        /// one, so None is 0 and Text_Normal is 1.
        /// </summary>
        internal enum DisplayType
        {
            None,
            Text_Normal,

            // SCL Lexer
            SCL_RegularCode = 15,
            SCL_StatementComment = 16,
            SCL_SlashStarComment = 17,
            SCL_StringLiteral = 18,
            SCL_Keyword = 19,
            SCL_BlockLabel = 20,

            // HTML Lexer
            HTML_Comment = 25,
            HTML_StringLiteral = 26,
            HTML_TagName = 27,
            HTML_ParameterName = 28,
            HTML_Miscellaneous = 29,
            HTML_TagBoundary = 30,
            HTML_MetaTag = 31,
            HTML_ParameterValue = 32,

            // LineLexer
            Normal = 40,
            DefinedKeyword = 41,
            Comment = 42,
            StringConstant = 43,
            MacroKeyword = 44,
            NumericConstant = 45,
            SectionWord = 46,
            EndSection = 47,
            DateTimeConstant = 48,
            Format = 49,
            DataLines = 50,
            ProcName = 51,
            MacroDef = 52,
            MacroRef = 53,
            UndefinedKeyword = 54,
            MacroSection = 55,
            MacroText = 56,
            UserKeyword = 57,
            LLByLine = 58,
            LLData = 59,
            LLError = 60,
            LLFootnote = 61,
            LLHeader = 62,
            LLMessage = 63,
            LLNote = 64,
            LLSource = 65,
            LLTitle = 66,
            LLWarn = 67,

            // MDXLexer
            MDX_Normal = 68,
            MDX_DefinedKeyword = 69
        }

        /// <summary>
        /// Control codes are used to add "modified spacing."They are placed 
        /// at the beginning of any outputted line. 
        /// </summary>
        private const char CC_OVERPRINT = '+';
        /// <summary>
        /// CreateHtmlLogFromRawGARRETRALog compares the second character of each log line against
        /// these values.
        /// </summary>
        private const char CC_SKIP1LINE = '0';
        private const char CC_SKIP2LINES = '-';
        private const char CC_NEWPAGE = '1';

        //These just deal with how we run the code(what is submitted- when should we remove temp files)
        /// <summary>
        /// This function deals with running of regular GARRETRA Code
        /// </summary>
        private static Collection<NameValueCollection> SubmitGARRETRACode(string inData)
        {
            // The request arrives XML-escaped and must be unescaped before parsing. Malformed XML
            // makes XDocument.Load throw, and a root other than Request leaves xreq null, so the
            // next line fails.
            inData = Util.UnescapeXML(inData);
            XDocument xdoc = XDocument.Load(new StringReader(inData));
            XElement xreq = xdoc.Element("Request");
            // Optional elements fall back to defaults: JobName "GARRETRACode", Title "Title",
            // KeepCodeLog "False", and empty UserName and CurrentProgram, whose job keys are then
            // left out.
            string strJobName = xreq.Element("JobName") != null ? xreq.Element("JobName").Value : "GARRETRACode";
            string strTitle = xreq.Element("Title") != null ? xreq.Element("Title").Value : "Title";
            string strKeepCodeLog = xreq.Element("KeepCodeLog") != null ? xreq.Element("KeepCodeLog").Value : Boolean.FalseString;
            string strUserName = xreq.Element("UserName") != null ? xreq.Element("UserName").Value : String.Empty;
            string strCurrentProgram = xreq.Element("CurrentProgram") != null ? xreq.Element("CurrentProgram").Value : String.Empty;

            bool bKeepCodeLog;
            // TryParse accepts only "true" or "false" in any letter case; a value such as "yes" or
            // "1" leaves the flag false.
            if (!(Boolean.TryParse(strKeepCodeLog, out bKeepCodeLog)))
            {
                bKeepCodeLog = false;
            }

            // Code is checked before Server, so a request missing both reports Code; each failure
            // throws ArgumentException naming the element.
            if (xreq.Element("Code") == null)
            {
                throw new ArgumentException("Required parameter is missing", "Code");
            }
            String strCode = xreq.Element("Code").Value;
            // The user's code is kept before wrapping and sent as OriginalCode, so the job carries
            // it without the added prologue, output setup and epilogue.
            String strOriginalCode = strCode;

            if (xreq.Element("Server") == null)
            {
                throw new ArgumentException("Required parameter is missing", "Server");
            }
            string strServer = xreq.Element("Server").Value;

            // Wrapping order is prologue, HTML output setup, the user's code, then epilogue; the
            // Code element is read again, giving the same text as strCode.
            strCode = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None) + xreq.Element("Code").Value + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> result = new Collection<NameValueCollection>();
            // Submit the code
            NameValueCollection job = new NameValueCollection();
            job["Jobname"] = strJobName;
            job["Processor"] = "GARRETRACode";
            // Of the three request methods, only this one builds a TaskAPI for the server, and
            // only to get the user library name for the Libraries key.
            job["Libraries"] = new TaskAPI(strServer).UserLibraryName;
            job["Code"] = strCode;
            job["OriginalCode"] = strOriginalCode;
            job["Server"] = strServer;
            job["Title"] = strTitle;

            // Stored as "True" or "False", the text bool.ToString produces.
            job["KeepCodeLog"] = bKeepCodeLog.ToString();
            if (!string.IsNullOrEmpty(strUserName))
            {
                job["UserName"] = strUserName;
            }

            if (!string.IsNullOrEmpty(strCurrentProgram))
            {
                job["CurrentProgram"] = strCurrentProgram;
            }
            // Comma-separated parts name this class and its ProcessLog method. Because this is a
            // string, renaming the class, namespace or method is not caught by the compiler and
            // breaks the reference.
            job["PostExecGARRETRA"] = "Task,GARRETRA.EC.Task.Producers.SodaForEG,ProcessLog";

            // The collection always holds exactly one job.
            result.Add(job);
            return result;
        }

        /// <summary>
        /// Parses the request like SubmitGARRETRACode but sends fewer keys (no Title, Libraries,
        /// OriginalCode, UserName or CurrentProgram) and names ProcessDataSet as the post-run step.
        /// </summary>
        private static Collection<NameValueCollection> SubmitDatasetsCode(string inData)
        {
            inData = Util.UnescapeXML(inData);
            XDocument xdoc = XDocument.Load(new StringReader(inData));
            XElement xreq = xdoc.Element("Request");
            string strJobName = xreq.Element("JobName") != null ? xreq.Element("JobName").Value : "GARRETRACode";
            string strKeepCodeLog = xreq.Element("KeepCodeLog") != null ? xreq.Element("KeepCodeLog").Value : Boolean.FalseString;

            bool bKeepCodeLog;
            if (!(Boolean.TryParse(strKeepCodeLog, out bKeepCodeLog)))
            {
                bKeepCodeLog = false;
            }

            if (xreq.Element("Code") == null)
            {
                throw new ArgumentException("Required parameter is missing", "Code");
            }
            String strCode = xreq.Element("Code").Value;
            if (xreq.Element("Server") == null)
            {
                throw new ArgumentException("Required parameter is missing", "Server");
            }
            string strServer = xreq.Element("Server").Value;

            strCode = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None) + xreq.Element("Code").Value + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> result = new Collection<NameValueCollection>();
            // Submit the code
            NameValueCollection job = new NameValueCollection();
            job["Jobname"] = strJobName;
            job["Processor"] = "GARRETRACode";
            job["Code"] = strCode;
            job["Server"] = strServer;
            job["KeepCodeLog"] = bKeepCodeLog.ToString();
            // Points at ProcessDataSet, which expects the job's HTML output to hold a table body
            // of dataset rows.
            job["PostExecGARRETRA"] = "Task,GARRETRA.EC.Task.Producers.SodaForEG,ProcessDataSet";
            result.Add(job);
            return result;
        }


        private static void SodaDirectRequest(string inData)
        {
        }


        /// <summary>
        /// Same parsing and wrapping as SubmitDatasetsCode, but no PostExecGARRETRA key is set, so
        /// nothing in this class is named for after the run.
        /// </summary>
        private static Collection<NameValueCollection> ViewData(string inData)
        {
            // Parse the request
            inData = Util.UnescapeXML(inData);

            XDocument xdoc = XDocument.Load(new StringReader(inData));
            XElement xreq = xdoc.Element("Request");
            string strJobName = xreq.Element("JobName") != null ? xreq.Element("JobName").Value : "GARRETRACode";
            string strKeepCodeLog = xreq.Element("KeepCodeLog") != null ? xreq.Element("KeepCodeLog").Value : Boolean.FalseString;

            bool bKeepCodeLog;
            if (!(Boolean.TryParse(strKeepCodeLog, out bKeepCodeLog)))
            {
                bKeepCodeLog = false;
            }

            if (xreq.Element("Code") == null)
            {
                throw new ArgumentException("Required parameter is missing", "Code");
            }
            String strCode = xreq.Element("Code").Value;
            if (xreq.Element("Server") == null)
            {
                throw new ArgumentException("Required parameter is missing", "Server");
            }
            string strServer = xreq.Element("Server").Value;

            strCode = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None) + xreq.Element("Code").Value + TaskUtilities.GetEpilogCode();

            Collection<NameValueCollection> result = new Collection<NameValueCollection>();
            // Submit the code
            NameValueCollection job = new NameValueCollection();
            job["Jobname"] = strJobName;
            job["Processor"] = "GARRETRACode";
            job["Code"] = strCode;
            job["Server"] = strServer;

            job["KeepCodeLog"] = bKeepCodeLog.ToString();
            result.Add(job);
            return result;
        }

        private static void ProcessDataSet(Manifest manifest)
        {
            // The manifest must hold a RemoteSession under "Session" (any other type throws
            // InvalidCastException) and an "htm" output file name relative to its temp folder.
            string strTempFolderPath = ((RemoteSession)manifest.Helpers["Session"]).TempFolderPath;

            string strFilePath = Path.Combine(strTempFolderPath, manifest.Output["htm"]);
            string fileContent = File.ReadAllText(strFilePath);
            // Every "htm" in the name becomes "xml" and "XML_" is prefixed, e.g. "out.htm" becomes
            // "XML_out.xml" and "htmout.htm" becomes "XML_xmlout.xml".
            string xmlOutputFileName = String.Format("XML_{0}", manifest.Output["htm"].Replace("htm", "xml"));
            string xmlFilePath = Path.Combine(strTempFolderPath, xmlOutputFileName);
            // create xml file

            int startIndex = fileContent.IndexOf("<tbody");
            int endIndex = fileContent.IndexOf("</tbody");
            // The slice runs from "<tbody" up to, but not including, "</tbody", and the closing
            // tag is appended next. If either marker is missing or the end comes first, the body
            // is just "<tbody></tbody>", which yields an empty datasets file.
            string tbodyString = (startIndex == -1 || endIndex < startIndex) ? "<tbody>" : fileContent.Substring(startIndex, endIndex - startIndex);
            // need to add closing tag to tbodyString
            tbodyString = String.Format("{0}{1}", tbodyString, "</tbody>");
            // XElement.Parse needs the slice to be well-formed XML; HTML-only entities such as
            // &nbsp; or unclosed tags make it throw.
            XElement xTblBody = XElement.Parse(tbodyString);

            string defaultXmlContent = @"<?xml version=""1.0"" encoding=""UTF-8""?> <datasets></datasets>";

            XDocument xdoc = XDocument.Load(new StringReader(defaultXmlContent));
            XElement xParentDatasetsElement = xdoc.Element("datasets");

            int i = 0;
            string strNodeName = "";
            // Only tr elements directly under tbody and td cells directly under each row are read,
            // so th cells are skipped. Each row becomes one data element.
            foreach (XElement el in xTblBody.Elements("tr"))
            {
                XElement xDatasetElement = new XElement("data");
                i = 0;
                foreach (XElement tableProp in el.Elements("td"))
                {
                    // Cells are named by position: first "name", second "rows", third "columns". A
                    // fourth or later cell keeps the last name set, because there is no default
                    // case and strNodeName survives across iterations.
                    switch (i)
                    {
                        case 0:
                            strNodeName = "name";
                            break;
                        case 1:
                            strNodeName = "rows";
                            break;
                        case 2:
                            strNodeName = "columns";
                            break;
                    }
                    XElement xNodeEl = new XElement(strNodeName);
                    xNodeEl.Value = tableProp.Value;
                    xDatasetElement.Add(xNodeEl);
                    i++;
                }
                xParentDatasetsElement.Add(xDatasetElement);
            }
            // Saving replaces any file already at that path; the file is registered under
            // "xmlDatasets" so later consumers can find it.
            xdoc.Save(xmlFilePath);
            manifest.Output.Add("xmlDatasets", xmlOutputFileName);
        }

        private static void ProcessLog(Manifest manifest)
        {
        }

        private static string CreateHtmlLogFromRawGARRETRALog(string rawText, string originalCode)
        {
            // Each raw log line starts with a line-type character and a carriage-control
            // character; output is HTML with one <br> per kept line plus extra breaks for spacing
            // codes.
            StringBuilder htmlLogCode = new StringBuilder();
            int currentLine = 0;

            // OriginalCode's line offsets define selection of submitted GARRETRA code
            string lineOffsets = "0,0";

            // The first line of the original code is the text up to the first newline, or the
            // whole code if it has none. It finds where the user's code first echoes in the log.
            int firstLineFeedIndex = originalCode.IndexOf("\n");
            if (firstLineFeedIndex == -1)
            {
                firstLineFeedIndex = originalCode.Length;
            }
            string firstLineOfCode = originalCode.Substring(0, firstLineFeedIndex);
            // -1 means the offset is not yet known. Until it is, source lines do not move
            // lineOffsets, so error links carry "0,0".
            int lineLogNumberOffset = -1;

            // Split out each new line of GARRETRA log
            using (StringReader reader = new StringReader(rawText))
            {
                string logLine = reader.ReadLine();

                while (logLine != null)
                {
                    // Remove control codes and <CR> and <LF> from log line length
                    int count;

                    if (-1 == reader.Peek())
                    {
                        count = logLine.Length;
                    }
                    else
                    {
                        count = logLine.Length + 1;
                    }

                    char lineTypeChar = '\0';
                    char cc = '\0';
                    cc = '\0';

                    // Lines shorter than two characters leave both characters '\0', so no control
                    // code matches, no text is emitted, and only the closing <br> is added.
                    if (logLine.Length >= 2)
                    {
                        lineTypeChar = logLine[0];
                        cc = logLine[1];
                    }

                    // Strip off the extra "control characters."
                    count -= 2;

                    // Control Character == '0'
                    // 0 - Double space (skip 1 line)
                    if (cc == CC_SKIP1LINE)
                    {
                        // '0' (double space) adds one blank line before the content.
                        htmlLogCode.Append("<br>");
                        currentLine += 1;
                    }

                    // Control Character == '-'
                    // - - Triple space (skip 2 lines)
                    else if (cc == CC_SKIP2LINES)
                    {
                        // '-' (triple space) adds two blank lines before the content.
                        htmlLogCode.Append("<br>");
                        htmlLogCode.Append("<br>");
                        currentLine += 2;
                    }

                    // Control Character == '+'
                    // + Overprint
                    else if (cc == CC_OVERPRINT)
                    {
                        // We're going to ignore the overprint code for now, there may not be a good display
                        // code to support it.
                        logLine = reader.ReadLine();
                        // Overprint lines are dropped entirely, including their closing <br>;
                        // continue skips to the already-read next line.
                        continue;
                    }

                    // Control Character == '1'
                    // 1 New Page

                    // Final Control Character does not need to be checked but the length still need to be decreased.

                    if (logLine.Length >= 2)
                    {
                        // New-page '1' and any other control character add no spacing. The message
                        // is everything after the two prefix characters, and the type character
                        // chooses a CSS class; an empty class gives a bare <span>.
                        string displayType = DisplayTypeFromLineTypeChar(lineTypeChar);
                        string cssColorClass = displayType;

                        string strLogMessage = logLine.Substring(2, logLine.Length - 2);
                        // Error lines containing "ERROR" or an underscore become links carrying
                        // the range from the most recent mapped source line, since error messages
                        // follow the source line they concern.
                        if (displayType.Equals("error") && (strLogMessage.Contains("ERROR") || strLogMessage.Contains("_")))
                        {
                            htmlLogCode.AppendFormat("<a class='errorLine' href='#arbitraryAnchor' onclick='GlobalsEG.app.onErrorLinkClick(\"{0}\")'>", lineOffsets);
                            // HtmlEncode makes characters such as < and & in the log show as text
                            // instead of being read as markup.
                            htmlLogCode.Append(HttpUtility.HtmlEncode(strLogMessage));
                            htmlLogCode.Append("</a>");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(cssColorClass))
                            {
                                cssColorClass = string.Format(" class='{0}'", cssColorClass);
                            }
                            htmlLogCode.AppendFormat("<span{0}>", cssColorClass);
                            htmlLogCode.Append(HttpUtility.HtmlEncode(strLogMessage));
                            htmlLogCode.Append("</span>");
                        }

                        // Calculate the GARRETRA code line offsets for lines returned from the log						
                        if (displayType.Equals("source"))
                        {
                            // nuisance log lines don't have leading code line number in log - they have 0
                            // offset calculations will be off - so we reset offset to where the line number in the log does appear
                            if (strLogMessage.Contains(firstLineOfCode) && lineLogNumberOffset == -1)
                            {
                                // The log line number is the leading token up to the first space,
                                // and Convert.ToInt32 throws if it is not numeric. Example: if the
                                // first code line appears as "27 data a;", the offset becomes 26.
                                int lineNoEndIndex = strLogMessage.IndexOf(" ");
                                string strLineNumbe = lineNoEndIndex == -1 ? strLogMessage : strLogMessage.Substring(0, lineNoEndIndex);
                                int nFirstLineNoInLog = Convert.ToInt32(strLineNumbe);
                                lineLogNumberOffset = nFirstLineNoInLog - 1;
                            }
                            if (lineLogNumberOffset != -1)
                            {
                                int lineNoEndIndex = strLogMessage.IndexOf(" ");
                                string strLogLineNo = lineNoEndIndex == -1 ? strLogMessage : strLogMessage.Substring(0, lineNoEndIndex);

                                int lineNumber = Convert.ToInt32(strLogLineNo);
                                lineNumber -= lineLogNumberOffset;
                                // The range is kept in lineOffsets for any error lines that
                                // follow.
                                lineOffsets = GetStartIndexFromCode(lineNumber, originalCode);
                            }
                        }
                    }

                    // Every line not skipped as overprint ends with a <br>.
                    htmlLogCode.Append("<br>");

                    logLine = reader.ReadLine();
                    currentLine += 1;
                }
            }
            return htmlLogCode.ToString();
        }

        private static string GetStartIndexFromCode(int nLineNumber, string strProgram)
        {
            // Returns "start,end", where start is the index of the line's first character and end
            // is the index of the newline that ends it, for a 1-based line number.
            int startIndex = 0;
            int tmpIndex = 0;
            int endIndex = 0;

            // Loop through to get start point of this line
            for (int i = 0; i < nLineNumber - 1; i++)
            {
                tmpIndex = strProgram.IndexOf("\n");
                strProgram = strProgram.Substring(tmpIndex + 1);
                startIndex += tmpIndex + 1;
                endIndex = strProgram.IndexOf("\n") + startIndex;
            }
            // Loop to get end point of this line
            if (endIndex == 0)
            {
                endIndex = strProgram.IndexOf("\n") + startIndex;
            }
            return String.Format("{0},{1}", startIndex.ToString(), endIndex.ToString());
        }

        /// <summary>
        /// Convert from the lineTypeChar returned from ODSLineTypes into a html-based DisplayType
        /// string usable by the client-side wf-log.entryLookup.
        /// </summary>        
        private static string DisplayTypeFromLineTypeChar(char lineTypeChar)
        {
            // Only E, N, S, T and W match, in either case. Any other character, including the '\0'
            // left by short lines, gives an empty string, which callers treat as no CSS class and
            // as neither error nor source.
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
    }
}
