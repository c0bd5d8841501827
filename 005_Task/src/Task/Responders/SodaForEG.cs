/*
 * Static request handlers that keep per-user program files in a users folder, found through the
 * system-folder environment variable, and reply with XML. Most handlers return a serialized
 * directRequest element whose functionName names the handler and whose payload holds the result,
 * such as a file name, file text, an HTML user list or an error message. The XML-based handlers
 * unescape the incoming string, parse it and pull the user, program, professor or code children,
 * which default to empty when absent. SafeName checks each of those values before it becomes a
 * path segment. Listing handlers rewrite a programs.xml index; user lists come from the current
 * remote session.
 */
using System;
using GARRETRA.EC.Directory.Model;
using User = GARRETRA.EC.Object.User;
using GARRETRA.EC.Session;
using GARRETRA.EC.Utilities;
using log4net;
using System.Xml.Linq;

using System.IO;

using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace GARRETRA.EC.Task.Responders
{
    using Directory = System.IO.Directory;
    using File = System.IO.File;
    /// <summary>
    /// All members are static, and the only state shared between calls is the logger.
    /// </summary>
    internal static class SodaForEG
    {
        /// <summary>
        /// Logs entry and exit of each handler at debug level, including the raw request text.
        /// </summary>
        static readonly ILog s_Logger = LogManager.GetLogger("GARRETRA.EC.Task.Responders.GARRETRAData");

        static Func<string, XElement> programElementSelector;

        /// <summary>
        /// Returns the name unchanged only if it is a single path segment. It throws
        /// ArgumentException for "." or "..", for any forward or back slash, or for any invalid
        /// file-name character. A null name throws NullReferenceException at IndexOfAny, but the
        /// XML handlers pass "" when an element is missing.
        /// </summary>
        private static string SafeName(string name)
        {
            if (name == "." || name == ".." || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("Invalid name: " + name);
            }
            return name;
        }

        /// <summary>
        /// Moves a student's program file, and its same-named folder if present, into a per-student
        /// subfolder of the professor's folder. For example, user ann, professor bob and program p1
        /// move users/ann/p1 to users/bob/ann/p1, each with the program extension.
        /// </summary>
        static String TurnInAssignment(String request)
        {
            s_Logger.DebugFormat("TurnInAssignment Entered. request={0}", request);
            // The request arrives escaped, so it has to be unescaped before XDocument can parse it
            // as markup.
            request = Util.UnescapeXML(request);
            XDocument requestContent = XDocument.Load(new StringReader(request));
            // If the root element is not named TurnInAssignment, this is null and the next Element
            // call throws NullReferenceException.
            XElement varRecordRequest = requestContent.Element("TurnInAssignment");
            string sUser = "";
            string sProgram = "";
            string sProfessor = "";
            if (varRecordRequest.Element("user") != null)
            {
                sUser = varRecordRequest.Element("user").Value;
            }
            if (varRecordRequest.Element("program") != null)
            {
                sProgram = varRecordRequest.Element("program").Value;
            }
            if (varRecordRequest.Element("professor") != null)
            {
                sProfessor = varRecordRequest.Element("professor").Value;
            }

            // All three values are checked before any path is built, so a bad name throws before
            // the file system is touched.
            sUser = SafeName(sUser);
            sProgram = SafeName(sProgram);
            sProfessor = SafeName(sProfessor);
            // GetEnvironmentVariable returns null when the variable is unset, and Path.Combine
            // then throws ArgumentNullException.
            String strPathFrom = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", sUser) + Path.DirectorySeparatorChar;
            String strPathTo = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", sProfessor) + Path.DirectorySeparatorChar;

            String strPathFile = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", sProfessor, sUser) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(strPathTo)) { Directory.CreateDirectory(strPathTo); }
            // The professor/student subfolder is where the student's files land, so it must exist
            // before the move.
            if (!Directory.Exists(strPathFile)) { Directory.CreateDirectory(strPathFile); }

            // File.Move does not overwrite, so an earlier turn-in of the same program is deleted
            // first. Without this, a second turn-in would throw IOException.
            if (File.Exists(strPathFile + sProgram + ".garretra")) { File.Delete(strPathFile + sProgram + ".garretra"); }
            // If the student's file is missing, this throws FileNotFoundException, and the folder
            // move below is not reached.
            File.Move(strPathFrom + sProgram + ".garretra", strPathFile + sProgram + ".garretra");
            if (Directory.Exists(strPathFrom + sProgram))
            {
                // Directory.Move also fails when the target exists, so the old copy of the folder
                // is removed recursively first.
                if (Directory.Exists(strPathFile + sProgram)) { Directory.Delete(strPathFile + sProgram, true); }
                Directory.Move(strPathFrom + sProgram, strPathFile + sProgram);
            }

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "TurnInAssignment");
            // The payload carries no data here; the functionName alone tells the receiver that the
            // turn-in finished.
            XElement dataPayload = new XElement("payload", "n/a");

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            s_Logger.Debug("TurnInAssignment Exited");
            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Only logs the request and returns an envelope whose payload is a fixed string.
        /// </summary>
        static String ReturnAssignment(String strVal)
        {
            s_Logger.DebugFormat("ReturnAssignment Entered. request={0}", strVal);

            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "ReturnAssignment");
            XElement dataPayload = new XElement("payload", "some string based on Useful code above");

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Replies with online and total user counts taken from the current remote session.
        /// </summary>
        static string GetUserCount(String strNA)
        {
            s_Logger.DebugFormat("GetUserCount Entered. request={0}", strNA);

            // The `as` cast yields null if the current session is not a RemoteSession, and
            // GetAllUsers then throws NullReferenceException.
            var remoteSession = Util.CurrentSession as RemoteSession;
            User[] arrUsers = remoteSession.GetAllUsers();
            int intCount = getOnlineUserCount(arrUsers);


            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "GetUserCount");
            // For 3 online users out of 10, the payload reads "3 out of 10 users online".
            XElement dataPayload = new XElement("payload",  intCount.ToString() + " out of " + arrUsers.Count().ToString() + " users online");

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Counts the users that isUserOnline accepts; an empty array gives 0.
        /// </summary>
        private static int getOnlineUserCount(User[] usera)
        {
            var count = 0;
            foreach (User user in usera)
            {
                if (isUserOnline(user))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Builds an HTML fragment with a style block followed by one list item per session user,
        /// and returns it as the payload. The argument is only used to hide the message link on the
        /// caller's own entry.
        /// </summary>
        static string GetUserList(String strUser)
        {
            s_Logger.DebugFormat("getUserList Entered. request={0}", strUser);

            var htmlSb = new StringBuilder(10000); // initial size of 10000
            var remoteSession = Util.CurrentSession as RemoteSession;
            User[] arrUsers = remoteSession.GetAllUsers();
            // The style rules come first so that the #currentuser, li and li img selectors apply
            // to the list built below.
            getMessagesStyle(ref htmlSb);

            htmlSb.AppendLine("<div id=\"currentuser\">");
            htmlSb.AppendLine("<ul>");

            foreach (User user in arrUsers)
            {
                htmlSb.AppendLine("<li>");
                // The avatar file name is taken from the user record and served from
                // system/images/.
                htmlSb.AppendLine("<img src=\"system/images/" + user.Image + "\" alt=\"" + user.DisplayName + "\"width=48 height=48 />");
                htmlSb.AppendLine("<img class=\"profpic\" src=\"" + getUserStatusImage(user) + "\" alt=\"online\" width=16 height=16 </img>");
                htmlSb.AppendLine("<h3>" + user.DisplayName + "</h3>");
                // Last-access text and the optional message link share one line under the name
                // heading.
                htmlSb.AppendLine(  getUserLogonTime(user.LastAccess) + getChatMsgLink(strUser,user) + "</p>");

                htmlSb.AppendLine("</li>");
            }

            htmlSb.AppendLine("</ul>");
            htmlSb.AppendLine("</div>");

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "GetUserList");
            // The HTML is stored as element text, so ToString escapes its < and > characters; the
            // receiver must unescape the payload to get markup back.
            XElement dataPayload = new XElement("payload", htmlSb.ToString());

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Assembles the style block and the user list in htmlSb, plus a bracketed JSON array of
        /// object literals in htmlSb2.
        /// </summary>
        static string GetMsgsList(String strUser)
        {
            s_Logger.DebugFormat("GetMsgsList Entered. request={0}", strUser);

            var htmlSb = new StringBuilder(10000); // initial size of 10000
            var htmlSb2 = new StringBuilder(20000);
            var remoteSession = Util.CurrentSession as RemoteSession;
            User[] arrUsers = remoteSession.GetAllUsers();
            getMessagesStyle(ref htmlSb);

            // test case
            htmlSb2.AppendLine("[");
            htmlSb2.AppendLine("{\"Name\": \"Clint Eastwood\", \"Synopsis\": \"synopsis stuff\", \"ReleaseYear\": \"2007\", \"AverageRating\": \"bad\", \"Rating\": \"6\", \"Url\": \"somewhereovertherainbow\"},");
            htmlSb2.AppendLine("{\"Name\": \"Clint Westwood\", \"Synopsis\": \"yadda yadda\", \"ReleaseYear\": \"2012\", \"AverageRating\": \"worst\", \"Rating\": \"9\", \"Url\": \"somewhereovertheMOON\"}");
            htmlSb2.AppendLine("]");

            htmlSb.AppendLine("<div id=\"currentuser\">");
            htmlSb.AppendLine("<ul>");

            foreach (User user in arrUsers)
            {
                htmlSb.AppendLine("<li>");
                htmlSb.AppendLine("<img src=\"system/images/" + user.Image + "\" alt=\"" + user.DisplayName + "\"width=48 height=48 />");
                htmlSb.AppendLine("<img class=\"profpic\" src=\"" + getUserStatusImage(user) + "\" alt=\"online\" width=16 height=16 </img>");
                htmlSb.AppendLine("<h3>" + user.DisplayName + "</h3>");
                htmlSb.AppendLine(  getUserLogonTime(user.LastAccess) + getChatMsgLink(strUser,user) + "</p>");

                htmlSb.AppendLine("</li>");
            }

            htmlSb.AppendLine("</ul>");
            htmlSb.AppendLine("</div>");

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "GetMsgsList");
            // The payload is the JSON-array text from htmlSb2, escaped as XML text when the
            // envelope is serialized.
            XElement dataPayload = new XElement("payload", htmlSb2.ToString());

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Appends one fixed CSS block that styles the user list: a 90% wide centered container,
        /// bordered list items at least 64px tall, and floated, shadowed images.
        /// </summary>
        static void getMessagesStyle(ref StringBuilder strB)
        {
            strB.AppendLine("<style>");
            strB.AppendLine("* {");
            strB.AppendLine("padding: 0;");
            strB.AppendLine("margin: 0;");
            strB.AppendLine("}");
            strB.AppendLine("html, body {");
            strB.AppendLine("/* get rid of default spacing on the edges */");
            strB.AppendLine("    margin: 0;");
            strB.AppendLine("    padding: 0;");
            strB.AppendLine("    /* fill the height of the browser */");
            strB.AppendLine("    height: 97%;");
            strB.AppendLine("}");
            strB.AppendLine("body {");
            strB.AppendLine("\tfont-family: ff-tisa-web-pro-1,ff-tisa-web-pro-2,Georgia,sans-serif;");
            strB.AppendLine("    font-size: 100%;");
            strB.AppendLine("\ttext-align: left;");
            strB.AppendLine("\tbackground-color: pink;\t");
            strB.AppendLine("\tmargin: 0 auto;");
            strB.AppendLine("\tbackground: #eeeeee url(images/gray.png) top left repeat;");
            strB.AppendLine("}");
            strB.AppendLine("#currentuser {");
            strB.AppendLine("width: 90%;");
            strB.AppendLine("\theight: 100%;");
            strB.AppendLine("\tmargin: 0 auto;");
            strB.AppendLine("\tpadding-top: 20px;");
            strB.AppendLine("}");
            strB.AppendLine("ul {");
            strB.AppendLine("list-style-type: none;\t");
            strB.AppendLine("width: 100%;");
            strB.AppendLine("}");
            strB.AppendLine("li {");
            strB.AppendLine("border-top: 1px solid #49a0be;");
            strB.AppendLine("clear: both;");
            strB.AppendLine("background: #badbe6;");
            strB.AppendLine("padding: 8px 4px 8px 4px;");
            strB.AppendLine("min-height: 64px;");
            strB.AppendLine("}");

            strB.AppendLine("li img {");
            strB.AppendLine("\tfloat: left;");
            strB.AppendLine("\tmin-height: 10px;");
            strB.AppendLine("\tmargin-right: 8px;");
            strB.AppendLine("\tborder: 1px solid #fff;");
            strB.AppendLine("\t-moz-box-shadow: 0px 2px 3px rgba(0, 0, 0, .2);");
            strB.AppendLine("\tbox-shadow:0px 2px 3px rgba(0, 0, 0, .2);");
            strB.AppendLine("\t-webkit-box-shadow:0px 2px 3px rgba(0, 0, 0, .2);");
            strB.AppendLine("\t-o-box-shadow:0px 2px 3px rgba(0, 0, 0, .2);");
            strB.AppendLine("}");
            strB.AppendLine("li h3 {");
            strB.AppendLine("\tpadding-top: 1px;");
            strB.AppendLine("\tpadding-bottom: 12px;");
            strB.AppendLine("}");

            strB.AppendLine("li a {");
            strB.AppendLine("\tpadding-left: 12px;");
            strB.AppendLine("}");
            strB.AppendLine("</style>");
        }

        /// <summary>
        /// Turns a last-access time into a short label from the local-clock difference. It compares
        /// the Days, Hours and Minutes components of the TimeSpan, not its totals.
        /// </summary>
        private static string getUserLogonTime(DateTime dt)
        {
            DateTime now = DateTime.Now;

            TimeSpan elapsed = now - dt;
            
            // Any gap of two or more whole days returns here with the exact count; for example, 3
            // days 2 hours gives "online 3 days ago".
            if (elapsed.Days > 1) { return "online " + elapsed.Days.ToString() + " days ago"; }

            if (elapsed.Days > 28) { return "online 1 month ago "; }
            if (elapsed.Days > 7) { return "online 1 week ago "; }
            if (elapsed.Days > 1) { return "online 1 day ago "; }
            // Hours and Minutes are components, so 0 days 3 hours gives "online 1 hour ago", and 0
            // days 0 hours 45 seconds falls through to "just logged in".
            if (elapsed.Hours > 1) { return "online 1 hour ago "; }
            if (elapsed.Minutes > 1) { return "online 1 minute ago "; }
            return "just logged in";
        }

        /// <summary>
        /// Returns the message link markup or an empty string.
        /// </summary>
        private static string getChatMsgLink(string strUser, User u)
        {
            // One particular display name never gets a link.
            if (u.DisplayName == "Sam Sample")
            {
                return ""; // no message link
            }
            else
            {
                // The comparison is an ordinal, case-sensitive match between the requester string
                // and the listed user's display name.
                if (strUser != u.DisplayName)  // can't send message to yourself
                {
                    return "<a href=\"{url}\">send msg</a>";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// A user counts as online exactly when SessionID is neither null nor empty.
        /// </summary>
        private static bool isUserOnline(User u)
        {
            if (string.IsNullOrEmpty(u.SessionID))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Picks the green status icon for online users and the yellow one for the rest, from the
        /// same test that the online count uses.
        /// </summary>
        private static string getUserStatusImage(User u)
        {
            if (isUserOnline(u))
            {
                return "images/StatusGreen.png";
            }
            else
            {
                return "images/StatusYellow.png";
            }
        }

        /// <summary>
        /// Rebuilds programs.xml in the user's folder with one program entry per program file, each
        /// with an empty grade. The user folder is created on first use, so a new user gets an
        /// empty list.
        /// </summary>
        static String UpdateProgramsList(String strUser)
        {
            s_Logger.DebugFormat("UpdateProgramsList Entered. request={0}", strUser);

            String strPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", SafeName(strUser)) + Path.DirectorySeparatorChar;

            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }

            // Only files directly in the user folder are listed; subfolders are not searched.
            string[] arrFiles = Directory.GetFiles(strPath, "*.garretra");

            var builderOutputFile = new StringBuilder(10000);
            builderOutputFile.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            builderOutputFile.AppendLine("<programs>");

            foreach (var filename in arrFiles)
            {
                builderOutputFile.AppendLine("<program>");
                // Only the base name goes into the entry, so users/ann/p1 with the program
                // extension is listed as p1.
                builderOutputFile.AppendLine("<name>" + Path.GetFileNameWithoutExtension(filename) + "</name>");
                builderOutputFile.AppendLine("<grade></grade>");
                builderOutputFile.AppendLine("</program>");
            }
            builderOutputFile.AppendLine("</programs>");
            // StreamWriter truncates any existing programs.xml, so each call replaces the index
            // entirely.
            StreamWriter objStreamWriter3 = new StreamWriter(strPath + "programs.xml");
            objStreamWriter3.Write(builderOutputFile.ToString());
            objStreamWriter3.Close();

            s_Logger.Debug("UpdateProgramsList Exited");

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "UpdateProgramsList");
            // The payload echoes the user name that was passed in.
            XElement dataPayload = new XElement("payload", strUser);

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Rebuilds the professor's programs.xml from the program files inside each immediate
        /// subfolder, which TurnInAssignment fills one per student.
        /// </summary>
        static String UpdateAssignmentsList(String strProf)
        {
            s_Logger.DebugFormat("UpdateAssignmentsList Entered. request={0}", strProf);

            // Unlike UpdateProgramsList, this does not create the folder, so an unknown professor
            // makes GetDirectories throw DirectoryNotFoundException.
            String strPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", SafeName(strProf)) + Path.DirectorySeparatorChar;

            var builderOutputFile = new StringBuilder(10000); // initial size of 10000
            builderOutputFile.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            builderOutputFile.AppendLine("<programs>");

            string[] arrDirectories = Directory.GetDirectories(strPath);
            foreach (var dir in arrDirectories)
            {
                string[] arrFiles = Directory.GetFiles(dir, "*.garretra");

                foreach (var filename in arrFiles)
                {
                    builderOutputFile.AppendLine("<program>");
                    // Only the file name is written, so the same program name turned in by two
                    // students shows up as two entries with no student shown.
                    builderOutputFile.AppendLine("<name>" + Path.GetFileNameWithoutExtension(filename) + "</name>");
                    builderOutputFile.AppendLine("<grade></grade>");
                    builderOutputFile.AppendLine("</program>");
                }
            }
            builderOutputFile.AppendLine("</programs>");
            StreamWriter objStreamWriter3 = new StreamWriter(strPath + "programs.xml");
            objStreamWriter3.Write(builderOutputFile.ToString());
            objStreamWriter3.Close();

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "UpdateAssignmentsList");
            // The payload is the full path of the index file that was just written.
            XElement dataPayload = new XElement("payload", strPath + "programs.xml");

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);
            s_Logger.Debug("UpdateAssignmentsList Exited");

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Replies with the first free untitled program name in the user's folder; no file is
        /// created.
        /// </summary>
        static String NewProgram(String strUser)
        {
            s_Logger.DebugFormat("NewProgram Entered. request={0}", strUser);

            // The user string is combined into the path exactly as received.
            String strPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", strUser) + Path.DirectorySeparatorChar;

            s_Logger.Debug("NewProgram Exited");

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "NewProgram");
            XElement dataPayload = new XElement("payload", newSAScodeFile(strPath));

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }
        
        /// <summary>
        /// Probes untitled1, untitled2 and so on until a name has no file, then returns that name
        /// without folder or extension. If untitled1 and untitled2 exist, the probes go 1, 2, 3,
        /// and the result is "untitled3".
        /// </summary>
        static String newSAScodeFile(String strPath)
        {
            // This placeholder is always overwritten, because the loop runs at least once while
            // bNameExists starts true.
            String strFilename = "cause compiler can't see while loop will always execute once";
            Boolean bNameExists = true;
            Int32 i = 1; // our dir names start at 1 (e.g. untitled1 )
            while (bNameExists == true) // quit after user limit reached
            {
                strFilename = strPath + "untitled" + i.ToString() + ".garretra";
                bNameExists = File.Exists(strFilename);
                i++;
                // At most 1000 names, untitled1 to untitled1000, are probed; after the 1000th
                // probe, the quota message is returned instead of a name.
                if (i > 1000) { return "You've exceeded your program quota, please contact TS."; }
            }
            return Path.GetFileNameWithoutExtension(strFilename);
        }

        /// <summary>
        /// Reads users/&lt;user&gt;/&lt;program&gt; with the program extension and returns its
        /// text, or an error message, as the payload.
        /// </summary>
        static String LoadProgram(String request)
        {
            s_Logger.DebugFormat("LoadProgram Entered. request={0}", request);

            request = Util.UnescapeXML(request);
            XDocument requestContent = XDocument.Load(new StringReader(request));
            XElement varRecordRequest = requestContent.Element("LoadProgram");
            string sUser = "";
            string sProgram = "";
            if (varRecordRequest.Element("user") != null)
            {
                sUser = varRecordRequest.Element("user").Value;
            }
            if (varRecordRequest.Element("program") != null)
            {
                sProgram = varRecordRequest.Element("program").Value;
            }

            // An ArgumentException from SafeName is not caught here, unlike read errors, and
            // propagates to the caller.
            String strPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", SafeName(sUser), SafeName(sProgram) + ".garretra");
            
            s_Logger.Debug("LoadProgram Exited");

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "LoadProgram");
            XElement dataPayload = new XElement("payload", loadSAScodeFile(strPath));

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Returns the whole file text. Any exception, such as a missing file or folder, is turned
        /// into an error message that ends with the exception text, so callers can tell failure
        /// only by the message content.
        /// </summary>
        static String loadSAScodeFile(String strFile)
        {
            String strRetVal;
            try
            {
                // StreamReader uses a byte-order mark if one is present and otherwise reads the
                // file as UTF-8.
                StreamReader sr = new StreamReader(strFile);
                strRetVal = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception ex)
            {
                return "Program could not be loaded, please contact TS.\n" + ex.Message;
            }
            return strRetVal;
        }

        /// <summary>
        /// Writes the code element's text to users/&lt;user&gt;/&lt;program&gt; with the program
        /// extension, replacing any existing file.
        /// </summary>
        static String SaveProgram(String request)
        {
            s_Logger.DebugFormat("SaveProgram Entered. request={0}", request);

            request = Util.UnescapeXML(request);
            XDocument requestContent = XDocument.Load(new StringReader(request));
            XElement varRecordRequest = requestContent.Element("SaveProgram");
            string sUser = "";
            string sProgram = "";
            string sCode = "";
            if (varRecordRequest.Element("user") != null)
            {
                sUser = varRecordRequest.Element("user").Value;
            }
            if (varRecordRequest.Element("program") != null)
            {
                sProgram = varRecordRequest.Element("program").Value;
            }
            if (varRecordRequest.Element("code") != null)
            {
                // Value concatenates all descendant text; with no code element, an empty file is
                // written.
                sCode = varRecordRequest.Element("code").Value;
            }

            String strPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", SafeName(sUser), SafeName(sProgram) + ".garretra");   

            s_Logger.Debug("SaveProgram Exited");

            // to make a message
            XElement dataDirectRequest = new XElement("directRequest");
            XElement dataFunction = new XElement("functionName", "SaveProgram");
            XElement dataPayload = new XElement("payload", saveSAScodeFile(strPath, sCode));

            dataDirectRequest.Add(dataFunction);
            dataDirectRequest.Add(dataPayload);

            return dataDirectRequest.ToString();
        }

        /// <summary>
        /// Creates or truncates the file and writes the code. On success it returns the program
        /// name; on any failure, such as a missing user folder, it returns an error message.
        /// </summary>
        static String saveSAScodeFile(String strFile, String strCode)
        {
            try
            {
                StreamWriter objStreamWriter3 = new StreamWriter(strFile);
                objStreamWriter3.Write(strCode);
                objStreamWriter3.Close();
            }
            catch (Exception ex)
            {
                return "Program could not be saved, please contact TS.\n" + ex.Message;
            }
            return Path.GetFileNameWithoutExtension(strFile);
        }

        /// <summary>
        /// Writes users/programs.xml, listing each program file found directly in the users folder
        /// (not in per-user folders) as a Program element with a name attribute. The request is
        /// only logged.
        /// </summary>
        static String SodaDirectRequest(String request)
        {
            s_Logger.DebugFormat("SodaDirectRequest Entered. request={0}", request);

            String strPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users") + Path.DirectorySeparatorChar;
            String[] arrFiles = Directory.GetFiles(strPath, "*.garretra");

            XElement programs = new XElement("Programs",
                                    from str in arrFiles
                                    select new XElement("Program",
                                        new XAttribute("name",Path.GetFileNameWithoutExtension(str)) ));
            // XElement.Save adds an XML declaration and overwrites any existing file at this path.
            programs.Save(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", "programs.xml"));

            s_Logger.Debug("SodaDirectRequest Exited");
            return "untitled96";
        }
    }
}
