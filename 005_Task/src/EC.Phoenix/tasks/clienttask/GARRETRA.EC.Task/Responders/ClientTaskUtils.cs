/*
 * Serves XML requests that keep per-user data in folders under the PHOENIX_SYSTEM_FOLDER
 * environment variable's path: log entries, task files with their task list, and a one-off rewrite
 * of sample procedure files into model XML. Each request handler parses the request string with
 * DTD processing ignored and no resolver, reads the user name and other values from child
 * elements, and builds a path from them. Before touching the file system, that path is checked
 * with IsInsideFolder against the shared users folder. The task handlers report through
 * DirectRequestUtilities success or failure strings. The log handler returns nothing.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Xml.XPath;

namespace GARRETRA.EC.Task.Responders
{
    using Directory = System.IO.Directory;
    internal static class ClientTaskUtilities
    {
        /// <summary>
        /// Appends one LoggedAction (Action text plus TimeStamp) to the session's log file at
        /// users/&lt;user&gt;/Log/LOG-&lt;session&gt;.txt, creating the folder and file as needed.
        /// If the request lacks any of user, sessionTimeStamp, logEntry or actionTimeStamp, it
        /// returns without writing anything and without reporting an error.
        /// </summary>
        private static void AddLogEntry(string request)
        {
            XDocument reqXDoc = XDocument.Load(XmlReader.Create(new StringReader(request), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            XElement addLogEntry = reqXDoc.Element("AddLogEntry");

            string user = "";
            string sess = "";
            string log = "";
            string time = "";

            if (addLogEntry.Element("user") != null)
            {
                user = addLogEntry.Element("user").Value;
            }
            else
            {
                return;
            }
            if (addLogEntry.Element("sessionTimeStamp") != null)
            {
                sess = addLogEntry.Element("sessionTimeStamp").Value;
            }
            else
            {
                return;
            }
            if (addLogEntry.Element("logEntry") != null)
            {
                log = addLogEntry.Element("logEntry").Value;
            }
            else
            {
                return;
            }
            if (addLogEntry.Element("actionTimeStamp") != null)
            {
                time = addLogEntry.Element("actionTimeStamp").Value;
            }
            else
            {
                return;
            }
            string userPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", user, "Log");
            // Colons in the session stamp become dashes for the file name, so a session of
            // 10:15:30 gives LOG-10-15-30.txt.
            string logPath = Path.Combine(userPath, string.Format("LOG-{0}.txt", sess.Replace(":", "-")));

            // The first check keeps the user folder under users, so a user of ../x or a rooted
            // path, which Path.Combine lets replace the base, is rejected. The second check keeps
            // the file name built from the session stamp inside that user folder.
            if (!IsInsideFolder(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), userPath) || !IsInsideFolder(userPath, logPath))
            {
                return;
            }

            XDocument innerLogXDoc;
            XElement logActions;
            // A missing folder or missing file starts a fresh LoggedActions document. Otherwise
            // the existing file is parsed and extended, so an existing file must hold a
            // LoggedActions root or the Add at the end fails on null. CreateDirectory does nothing
            // if the folder already exists.
            if (!Directory.Exists(userPath) || !File.Exists(logPath))
            {
                Directory.CreateDirectory(userPath);
                string newLog = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><LoggedActions></LoggedActions>";
                innerLogXDoc = XDocument.Load(new StringReader(newLog));
                logActions = innerLogXDoc.Element("LoggedActions");
            }
            else
            {
                string logText = File.ReadAllText(logPath);
                innerLogXDoc = XDocument.Load(new StringReader(logText));
                logActions = innerLogXDoc.Element("LoggedActions");
            }

            XElement loggedAction = new XElement("LoggedAction");
            loggedAction.Add(new XElement("Action", log));
            loggedAction.Add(new XElement("TimeStamp", time));


            logActions.Add(loggedAction);
            // The whole document is rewritten as XML, despite the .txt extension.
            innerLogXDoc.Save(logPath);
        }

        /// <summary>
        /// Copies the default procedure template into the next free TaskN.xml in
        /// users/&lt;user&gt;/Tasks and records its name in that folder's TaskList.xml. On success
        /// it returns the new file's full path. Any exception, including a missing template or task
        /// list, becomes a failure return carrying the exception message.
        /// </summary>
        private static string CreateNewTask(string request)
        {
            try
            {
                XDocument reqXDoc = XDocument.Load(XmlReader.Create(new StringReader(request), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
                XElement newTask = reqXDoc.Element("CreateNewTask");

                string user = "";
                // The user element is optional. Without it the user name is empty, and
                // Path.Combine skips the empty segment.
                if (newTask.Element("user") != null)
                {
                    user = newTask.Element("user").Value;
                }

                string userPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", user, "Tasks");
                string taskListFile = Path.Combine(userPath, "TaskList.xml");

                if (!IsInsideFolder(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), userPath))
                {
                    return (DirectRequestUtilities.GetFailureReturn("CreateNewTask", "Invalid user name."));
                }

                XElement taskListElement;
                // A new Tasks folder gets an empty TaskList root saved first, so the read below
                // always finds a file in that case.
                if (! Directory.Exists(userPath))
                {
                    Directory.CreateDirectory(userPath);
                    taskListElement = new XElement("TaskList");
                    taskListElement.Save(taskListFile);
                }

                string taskListXMLString = File.ReadAllText(taskListFile);

                taskListElement = XElement.Parse(taskListXMLString);
                string baseFileName = "Task";
                int counter = 0;
                string newTaskFile = Path.Combine(userPath, string.Format("{0}{1}.xml", baseFileName, counter.ToString()));

                // Probes upward from 0 for the first unused name. If Task0.xml and Task1.xml
                // exist, counter ends at 2 and the file is Task2.xml, which is also the TaskName
                // recorded below.
                while (File.Exists(newTaskFile))
                {
                    counter++;
                    newTaskFile = Path.Combine(userPath, string.Format("{0}{1}.xml", baseFileName, counter.ToString()));
                }

                File.Copy(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "DefaultProcXML", "ProcGCHART", "DefaultProc.xml"), newTaskFile);
                XElement newTaskXElem = new XElement("Task");
                XElement newTaskName = new XElement("TaskName", string.Format("Task{0}.xml", counter));

                newTaskXElem.Add(newTaskName);

                taskListElement.Add(newTaskXElem);
                taskListElement.Save(taskListFile);

                return (DirectRequestUtilities.GetSuccessReturn("CreateNewTask", newTaskFile));

            }
            catch (Exception e)
            {

                return (DirectRequestUtilities.GetFailureReturn("CreateNewTask", e.Message));
            }

        }

        /// <summary>
        /// Lists the files in users/&lt;user&gt;/Tasks as Task/TaskName entries, writes that list
        /// to LOG.xml in the same folder, and returns the path as
        /// system/users/&lt;user&gt;/Tasks/LOG.xml rather than the absolute path. A missing folder
        /// is reported as a failure naming the user.
        /// </summary>
        private static string GetTaskList(string request)
        {
            try
            {
                XDocument reqXDoc = XDocument.Load(XmlReader.Create(new StringReader(request), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
                XElement taskListRequest = reqXDoc.Element("GetTaskList");

                string user = "";
                if (taskListRequest.Element("user") != null)
                {
                    user = taskListRequest.Element("user").Value;
                }

                XElement taskListElement = new XElement("TaskList");

                string userPath = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", user, "Tasks");

                if (!IsInsideFolder(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), userPath))
                {
                    return (DirectRequestUtilities.GetFailureReturn("GetTaskList", "Invalid user name."));
                }

                if (!Directory.Exists(userPath))
                {
                    return (DirectRequestUtilities.GetFailureReturn("GetTaskList", string.Format("There are no tasks for {0}.", user)));
                }

                string emptyLogXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><TaskList></TaskList>";

                XDocument logXDoc = XDocument.Load(new StringReader(emptyLogXml));
                XElement LOGElement = logXDoc.Element("TaskList");

                // The list is rebuilt from the directory on every call, not read from
                // TaskList.xml, so it reflects whatever files are on disk.
                var taskFiles = Directory.GetFiles(userPath);

                foreach (var file in taskFiles) {
                    // The test is a substring match on the full path. It skips the generated
                    // LOG.xml and the TaskList.xml index, so only task files are listed. The order
                    // follows whatever Directory.GetFiles returns.
                    if (!file.Contains("LOG.xml") && !file.Contains("TaskList.xml")) {
                        var test = Path.GetFileName(file);

                        var newTaskElem = new XElement("Task");
                        var newTaskName = new XElement("TaskName", test);

                        newTaskElem.Add(newTaskName);

                        LOGElement.Add(newTaskElem);
                    }
                }

                logXDoc.Save(Path.Combine(userPath, "LOG.xml"));

                return (DirectRequestUtilities.GetSuccessReturn("GetTaskList", Path.Combine("system", "users", user, "Tasks", "LOG.xml")));

            }
            catch (Exception e)
            {

                return (DirectRequestUtilities.GetFailureReturn("GetTaskList", e.Message));
            }

        }

        /// <summary>
        /// Ignores the request and rewrites every file in the sampleuser CreateProcs folder in
        /// place. Each file's Procedure root is wrapped in a ProcedureWrapper with empty companion
        /// sections and the roles template, and placeholder children are added to each procedure
        /// option and statement. An exception stops the loop; files already saved stay rewritten,
        /// and the failure string is returned.
        /// </summary>
        private static string CreateModelXML(string request)
        {
            try
            {
                string baseDir = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users", "sampleuser", "CreateProcs");
                if (Directory.Exists(baseDir))
                {
                    var txmlFiles = Directory.GetFiles(baseDir);
                    foreach (var startTXML in txmlFiles)
                    {
                        string xmlString = File.ReadAllText(startTXML);
                        XDocument txmlDoc = XDocument.Load(new StringReader(xmlString));
                        XElement procedureElem = txmlDoc.Element("Procedure");

                        string xmlStringNew = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ProcedureWrapper></ProcedureWrapper>";
                        XDocument newWrapperDoc = XDocument.Load(new StringReader(xmlStringNew));
                        XElement wrapperElem = newWrapperDoc.Element("ProcedureWrapper");
                        // Adding an element that already has a parent clones it in LINQ to XML.
                        // For that reason procedureElem is fetched again from the wrapper before
                        // it is edited, so the changes land in the saved document.
                        wrapperElem.Add(procedureElem);

                        // May be null when the roles template file is absent; XContainer.Add
                        // ignores null content, so the wrapper then simply has no roles element.
                        var newRolesXElement = CreateNewRolesElement();

                        wrapperElem.Add(new XElement("CachedCode"));
                        wrapperElem.Add(newRolesXElement);
                        wrapperElem.Add(new XElement("PreProcedureStatements"));
                        wrapperElem.Add(new XElement("PostProcedureStatements"));
                        wrapperElem.Add(new XElement("CurrentLibrary"));
                        wrapperElem.Add(new XElement("CurrentDataSet"));

                        // A file whose root is not Procedure, such as one already rewritten by
                        // this method, leaves this null. The next Add then throws, and the
                        // exception is returned as a failure.
                        procedureElem = wrapperElem.Element("Procedure");
                        procedureElem.Add(new XElement("ProcType"));
                        XElement procOptions = procedureElem.Element("ProcedureOptions");
                        foreach (var option in procOptions.Elements())
                        {
                            var newOptionSyntaxChild = new XElement("ProcedureOptionSyntax");
                            option.Add(new XElement("ProcedureOptionCurrentValue"));
                            option.Add(new XElement("ProcedureOptionDefaultValue"));
                            option.Add(newOptionSyntaxChild);

                            var procName = option.Element("ProcedureOptionName").Value;

                            // Text from the first pipe onward is dropped, both locally and in the
                            // element. For example, OUTDATA|dsn becomes OUTDATA.
                            if (procName.Contains("|"))
                            {
                                procName = procName.Substring(0, procName.IndexOf("|"));
                                option.Element("ProcedureOptionName").Value = procName;
                            }


                            if (option.Element("ProcedureOptionType").Value.Equals("S"))
                            {
                                newOptionSyntaxChild.Value = "{0}";
                            }
                            else if (option.Element("ProcedureOptionType").Value.Equals("V") ||
                                     option.Element("ProcedureOptionType").Value.Equals("C") ||
                                     option.Element("ProcedureOptionType").Value.Equals("DV"))
                            {
                                var val = "{0}";
                                newOptionSyntaxChild.Value = string.Format("{0}{1}", procName, val);
                            }
                            else
                            {
                                newOptionSyntaxChild.Value = "TODO";
                            }

                        }

                        XElement procStatements = procedureElem.Element("ProcedureStatements");

                        // Each statement gets a GenerateCode block (empty FormatString, Method set
                        // to NotImplemented) and an empty VarList. Its name and options are then
                        // normalised the same way as the procedure options above.
                        foreach (var stmt in procStatements.Elements())
                        {
                            var varList = new XElement("VarList");

                            var genCode = new XElement("GenerateCode");
                            var format = new XElement("FormatString");
                            var method = new XElement("Method");
                            method.SetValue("NotImplemented");
                            genCode.Add(format);
                            genCode.Add(method);
                            stmt.Add(genCode);
                            stmt.Add(varList);

                            var stmtName = stmt.Element("StatementName").Value;

                            if (stmtName.Contains("|"))
                            {
                                stmt.Element("StatementName").Value = stmtName.Substring(0, stmtName.IndexOf("|"));
                            }



                            XElement stmtOptions = stmt.Element("StatementOptions");

                            // StatementOptions is optional per statement, so the null check avoids
                            // calling Elements on a missing element.
                            if (stmtOptions != null && stmtOptions.Elements().Count() > 0)
                            {
                                foreach (var stmtOpt in stmtOptions.Elements())
                                {
                                    var newStmtOptsyntax = new XElement("StatementOptionSyntax");
                                    stmtOpt.Add(new XElement("StatementOptionCurrentValue"));
                                    stmtOpt.Add(new XElement("StatementOptionDefaultValue"));
                                    stmtOpt.Add(newStmtOptsyntax);

                                    var stmtOptName = stmtOpt.Element("StatementOptionName").Value;

                                    if (stmtOptName.Contains("|"))
                                    {
                                        stmtOptName = stmtOptName.Substring(0, stmtOptName.IndexOf("|"));
                                        stmtOpt.Element("StatementOptionName").Value = stmtOptName;
                                    }

                                    if (stmtOpt.Element("StatementOptionType").Value.Equals("S"))
                                    {
                                        newStmtOptsyntax.Value = "{0}";
                                    }
                                    else if (stmtOpt.Element("StatementOptionType").Value.Equals("V") ||
                                             stmtOpt.Element("StatementOptionType").Value.Equals("C") ||
                                             stmtOpt.Element("StatementOptionType").Value.Equals("DV"))
                                    {
                                        var val = "{0}";
                                        newStmtOptsyntax.Value = string.Format("{0}{1}", stmtOptName, val);
                                    }
                                    else
                                    {
                                        newStmtOptsyntax.Value = "TODO";
                                    }
                                }
                            }
                        }

                        // Overwrites the source file with the wrapped document, so the original
                        // Procedure-rooted form is not kept.
                        newWrapperDoc.Save(startTXML);
                    }
                }

                return "FOO";
            }
            catch (Exception e)
            {
                var failMsg = DirectRequestUtilities.GetFailureReturn("CreateModelXML", e.Message);
                return failMsg;
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form, collapsing any .. segments, then tests for a
        /// case-insensitive prefix match. A separator is appended to the base so that a sibling
        /// such as /sys/usersX does not pass as being inside /sys/users. For example,
        /// /sys/users/../x/Tasks resolves to /sys/x/Tasks and is rejected.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses CreateProcFiles/RolesXElement.xml under the system folder into a new element for
        /// each call, or returns null when that file is absent. Malformed XML throws and ends up in
        /// the caller's catch.
        /// </summary>
        private static XElement CreateNewRolesElement()
        {
            string baseDir = Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "CreateProcFiles", "RolesXElement.xml");
            if (!File.Exists(baseDir))
            {
                return null;
            }

            string xmlString = File.ReadAllText(baseDir);
            var returnElement = XElement.Parse(xmlString);

            return returnElement;
        }


    }
}
