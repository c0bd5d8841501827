/*
 * Serves chart-designer requests against a per-user XML model of a charting procedure, stored as
 * GCHART.xml in a working folder under the users directory of the PHOENIX_SYSTEM_FOLDER
 * environment path. Each request arrives as escaped XML and is unescaped and parsed; its user and
 * procName children choose the folder through CombineWithinBase. GetState creates the model from a
 * default copy when needed and exports one statement's options. The update methods edit option and
 * role values in place and save the model back, and GenerateTaskGARRETRACode reads the whole model
 * to build procedure code text, which it caches in the model. Every entry point catches exceptions
 * and reports them as DirectRequestUtilities failure results instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using GARRETRA.EC.Utilities;
using log4net;
using System.Xml.Linq;

namespace GARRETRA.EC.Task.Responders
{
    using Directory = System.IO.Directory;
    /// <summary>
    /// Holds no state besides the logger; each request reloads the model from disk and, when it
    /// changes anything, saves it again before returning.
    /// </summary>
    internal static class ProcGCHART
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ProcGCHART));

        /// <summary>
        /// Returns a fixed designer page address wrapped as a success result; the request text is
        /// only logged and has no effect on the answer.
        /// </summary>
        private static string getOptionsURL(string request)
        {
            try
            {
                s_Logger.DebugFormat("getOptionsURL Entered. request={0}", request);
                string strSuccessResult;
                string urlToRender = "http://designer-host.example/phoenixdev/BarOptions/designer.html";
                s_Logger.Debug("getOptionsURL Exited");
                strSuccessResult = DirectRequestUtilities.GetSuccessReturn("getOptionsURL", urlToRender);
                return strSuccessResult;
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("getOptionsURL", ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as getOptionsURL, but for the properties designer page; only
        /// building the success result can throw here, and that becomes a failure result.
        /// </summary>
        private static string getPropertiesURL(string request)
        {
            try
            {
                s_Logger.DebugFormat("getPropertiesURL Entered. request={0}", request);

                string strSuccessResult;
                string urlToRender = "http://designer-host.example/phoenixdev/GCHARTPanel3/designer.html";

                s_Logger.Debug("getPropertiesURL Exited");
                strSuccessResult = DirectRequestUtilities.GetSuccessReturn("getPropertiesURL", urlToRender);
                return strSuccessResult;
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("getPropertiesURL", ex.Message);
            }
        }

        /// <summary>
        /// Delegates to GetState and passes its own name, which GetState uses both as the expected
        /// root element of the request XML and to apply the panel-two filter.
        /// </summary>
        private static string GetOptionsState(string request)
        {
            try
            {
                s_Logger.DebugFormat("GetOptionsState Entered. request={0}", request);
                s_Logger.Debug("GetOptionsState Exited");
                string returnString = GetState(request, "GetOptionsState");
                return returnString;
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("getOptionsState", ex.Message);
            }
        }

        /// <summary>
        /// Like GetOptionsState, but the name passed to GetState makes it export every statement
        /// option rather than only the panel-two ones.
        /// </summary>
        private static string GetPropertiesState(string request)
        {
            
            try
            {
                s_Logger.DebugFormat("GetPropertiesState Entered. request={0}", request);
                s_Logger.Debug("GetPropertiesState Exited");
                string returnString = GetState(request, "GetPropertiesState");
                return returnString;
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("GetPropertiesState", ex.Message);
            }
        }

        /// <summary>
        /// Passes its own name, so GetStatementDeltas expects a GetOptionsStatementDeltas root
        /// element and keeps only panel-two options.
        /// </summary>
        private static string GetOptionsStatementDeltas(string request)
        {
            return GetStatementDeltas(request, "GetOptionsStatementDeltas");
        }

        /// <summary>
        /// Passes the properties name, which makes GetStatementDeltas consider every option of the
        /// statement.
        /// </summary>
        private static string GetPropertiesStatementDeltas(string request)
        {
            return GetStatementDeltas(request, "GetPropertiesStatementDeltas");
        }

        /// <summary>
        /// Writes OptionDeltas.xml, listing the chosen statement's options whose current value
        /// differs from the default, and returns a relative URL to that file. The function name
        /// must match the request's root element; otherwise docRoot is null and the resulting
        /// exception becomes a failure result. If GCHART.xml does not exist yet, nothing is
        /// written, but the same success URL is still returned.
        /// </summary>
        private static string GetStatementDeltas(string request, string functionName)
        {
            try
            {

                // The request arrives escaped, so it has to be unescaped before XDocument can
                // parse it.
                request = Util.UnescapeXML(request);
                XDocument doc = XDocument.Load(new System.IO.StringReader(request));
                XElement docRoot = doc.Element(functionName);

                // Request elements that are missing leave these values as empty strings; an empty
                // user and an empty procName resolve to a folder named Proc directly under users.
                string strUserName = "";
                string strProcName = "";
                string strStatementName = "";
                string strPanelID = "";    // 'option' or 'properties'

                if (docRoot.Element("user") != null)
                {
                    strUserName = docRoot.Element("user").Value;
                }
                if (docRoot.Element("procName") != null)
                {
                    strProcName = docRoot.Element("procName").Value;
                }
                if (docRoot.Element("statementName") != null)
                {
                    strStatementName = docRoot.Element("statementName").Value;
                }
                if (docRoot.Element("panelID") != null)
                {
                    strPanelID = docRoot.Element("panelID").Value;
                }

                // The base is PHOENIX_SYSTEM_FOLDER/users and the relative part is user/Proc plus
                // procName, so user u1 with procName X gives .../users/u1/ProcX. CombineWithinBase
                // throws if the names resolve outside users, and the catch turns that into a
                // failure result.
                string strWorkingDir = CombineWithinBase(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), Path.Combine(strUserName, "Proc" + strProcName));
                string strWorkingXMLPath = Path.Combine(strWorkingDir, "GCHART.xml");
                string strOutputXMLPath = Path.Combine(strWorkingDir, "OptionDeltas.xml");

                if (File.Exists(strWorkingXMLPath))
                {
                    //Load the model.
                    string strWorkingXMLContents = File.ReadAllText(strWorkingXMLPath);
                    XDocument ModelXML = XDocument.Load(new System.IO.StringReader(strWorkingXMLContents));
                    XElement XProcedureWrapper = ModelXML.Element("ProcedureWrapper");
                    XElement XProcedure = XProcedureWrapper.Element("Procedure");
                    XElement XProcedureStatements = XProcedure.Element("ProcedureStatements");
                    XElement XCurrentStatement = GetStatementByName(strStatementName, XProcedureStatements);


                    //Initialize the output model.
                    string strOutPutModel = @"<?xml version=""1.0"" encoding=""UTF-8""?> <StatementOptions></StatementOptions>";
                    XDocument OutputModelXML = XDocument.Load(new System.IO.StringReader(strOutPutModel));
                    XElement XResultStatementOptions = OutputModelXML.Element("StatementOptions");

                    //Pull up the StatementOptions
                    IEnumerable<XElement> xStmtOptions = XCurrentStatement.Element("StatementOptions").Elements("StatementOption");
                    // A properties request considers every option. An options request keeps only
                    // names that IsAPanelTwoOption accepts, so TYPE= is kept, while an option
                    // outside that list is dropped even when its value changed. Each option is
                    // copied as a whole element, so the delta file keeps the name, syntax, default
                    // and current values together.
                    foreach (XElement el in xStmtOptions)
                    {
                        //Discern if options or properties functions to determine what the output should include. Options should include all changed values. Properties should include only properties that are a part of Panel2.
                        if (string.Equals(functionName, "GetPropertiesStatementDeltas") || IsAPanelTwoOption(el.Element("StatementOptionName").Value))
                        {
                            string strValue = el.Element("StatementOptionCurrentValue").Value;
                            string strDefaultValue = el.Element("StatementOptionDefaultValue").Value;

                            // The raw text is compared ordinally, so an option counts as a delta
                            // whenever its current value differs character for character from the
                            // default, including a change of case only.
                            if (!string.Equals(strValue, strDefaultValue))
                            {
                                XResultStatementOptions.Add(el);
                            }
                        }
                    }

                    // Saving overwrites any earlier OptionDeltas.xml; when no option has changed,
                    // the file holds an empty StatementOptions element.
                    XResultStatementOptions.Save(strOutputXMLPath);
                }
                // The URL is built from the raw request names with forward slashes, not from the
                // resolved path, so it follows the folder layout relative to the system root.
                string relativeURL = "system/users/" + strUserName + @"/Proc" + strProcName + @"/OptionDeltas.xml";
                return DirectRequestUtilities.GetSuccessReturn(functionName, relativeURL);
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn(functionName, ex.Message);
            }
        }
        /// <summary>
        /// Sets one named statement option to a new value in every statement of the model that has
        /// that option, whichever statement the request names. It then applies the
        /// ascending/descending rule and saves GCHART.xml. The returned URL points at the
        /// StatementOptions export written by GetState, which this method does not write again.
        /// </summary>
        private static string UpdateProcProperty(string request)
        {
            try
            {
                request = Util.UnescapeXML(request);
                XDocument doc = XDocument.Load(new System.IO.StringReader(request));
                XElement docRoot = doc.Element("UpdateProcProperty");

                string strUserName = "";
                string strProcName = "";
                string strStatementName = "";
                string strPropertyName = "";
                string strPropertyValue = "";

                if (docRoot.Element("user") != null)
                {
                    strUserName = docRoot.Element("user").Value;
                }
                if (docRoot.Element("procName") != null)
                {
                    strProcName = docRoot.Element("procName").Value;
                }
                if (docRoot.Element("statementName") != null)
                {
                    strStatementName = docRoot.Element("statementName").Value;
                }
                if (docRoot.Element("propertyName") != null)
                {
                    strPropertyName = docRoot.Element("propertyName").Value;
                }
                if (docRoot.Element("propertyValue") != null)
                {
                    strPropertyValue = docRoot.Element("propertyValue").Value;
                }

                string strWorkingDir = CombineWithinBase(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), Path.Combine(strUserName, "Proc" + strProcName));
                string strWorkingXMLPath = Path.Combine(strWorkingDir, "GCHART.xml");

                // Without a working model there is nothing to update, and the method still reports
                // success.
                if (File.Exists(strWorkingXMLPath))
                {
                    string strWorkingXMLContents = File.ReadAllText(strWorkingXMLPath);
                    XDocument ModelXML = XDocument.Load(new System.IO.StringReader(strWorkingXMLContents));
                    XElement XProcedureWrapper = ModelXML.Element("ProcedureWrapper");
                    XElement XProcedure = XProcedureWrapper.Element("Procedure");
                    XElement XProcedureStatements = XProcedure.Element("ProcedureStatements");

                    // Designer labels are converted to model values before anything is written, so
                    // TYPE= with Percentage becomes PERCENT; all other properties pass through
                    // unchanged.
                    strPropertyValue = MapUIValueToModelValue(strPropertyName, strPropertyValue);

                    // ASCENDING and DESCENDING exclude each other. A case-insensitive match on
                    // either name turns it into upper case and clears the other one in every
                    // statement, so a request for ascending with value X leaves ASCENDING=X and
                    // DESCENDING empty.
                    if (strPropertyName.ToLower().Equals("ascending"))
                    {
                        strPropertyName = "ASCENDING";
                        UpdateAllStatementOptionsByName("DESCENDING", "", XProcedureStatements);

                    }
                    else if (strPropertyName.ToLower().Equals("descending"))
                    {
                        strPropertyName = "DESCENDING";
                        UpdateAllStatementOptionsByName("ASCENDING", "", XProcedureStatements);
                    }

                    // An exact match on Data Order empties both ASCENDING and DESCENDING and
                    // writes no other option.
                    if (strPropertyName.Equals("Data Order"))
                    {
                        UpdateAllStatementOptionsByName("DESCENDING", "", XProcedureStatements);
                        UpdateAllStatementOptionsByName("ASCENDING", "", XProcedureStatements);
                    }
                    else
                    {
                        UpdateAllStatementOptionsByName(strPropertyName, strPropertyValue, XProcedureStatements);
                    }

                    //Now Save the current model
                    ModelXML.Save(strWorkingXMLPath);
                }
                string relativeURL = "system/users/" + strUserName + @"/Proc" + strProcName + @"/" + strProcName + @"StatementOptions.xml";
                return DirectRequestUtilities.GetSuccessReturn("UpdateProcProperty", relativeURL);
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("UpdateProcProperty", ex.Message);
            }
        }

        /// <summary>
        /// Records a dropped variable in one role of the model and keeps the rest of the model
        /// consistent with it. Only the Add action changes anything; any other action loads the
        /// model and saves it back unchanged. The 'By' Grouping value also controls a sort step. A
        /// non-empty By value adds or refreshes a ProcSort pre-statement and points the DATA=
        /// procedure option at the sorted work table. An empty one points DATA= back at
        /// CurrentLibrary.CurrentDataSet.
        /// </summary>
        private static string UpdateRoleProperty(String request)
        {

            try
            {
                request = Util.UnescapeXML(request);
                XDocument doc = XDocument.Load(new System.IO.StringReader(request));
                XElement docRoot = doc.Element("UpdateRoleProperty");

                string strUserName = "";
                string strProcName = "";
                string strStatementName = "";
                string strRoleName = "";
                string strRoleValue = "";
                string strAction = "";    // 'Add' or 'Remove'

                if (docRoot.Element("user") != null)
                {
                    strUserName = docRoot.Element("user").Value;
                }
                if (docRoot.Element("procName") != null)
                {
                    strProcName = docRoot.Element("procName").Value;
                }
                if (docRoot.Element("statementName") != null)
                {
                    strStatementName = docRoot.Element("statementName").Value;
                }
                if (docRoot.Element("roleName") != null)
                {
                    strRoleName = docRoot.Element("roleName").Value;
                }
                if (docRoot.Element("roleValue") != null)
                {
                    strRoleValue = docRoot.Element("roleValue").Value;
                }
                if (docRoot.Element("action") != null)
                {
                    strAction = docRoot.Element("action").Value;
                }


                string strWorkingDir = CombineWithinBase(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), Path.Combine(strUserName, "Proc" + strProcName));
                string strWorkingXMLPath = Path.Combine(strWorkingDir, "GCHART.xml");

                if (File.Exists(strWorkingXMLPath))
                {
                    //Load the model.
                    string strWorkingXMLContents = File.ReadAllText(strWorkingXMLPath);
                    XDocument ModelXML = XDocument.Load(new System.IO.StringReader(strWorkingXMLContents));
                    XElement XProcedureWrapper = ModelXML.Element("ProcedureWrapper");
                    XElement XProcedureRoles = XProcedureWrapper.Element("Roles");

                    //If role is being added (which is the only option for now), cache the value
                    if (string.Equals(strAction, "Add"))
                    {
                        // XRole is null when the role name is not in the model; AddRoleValue then
                        // throws, so the change is reported as a failure and the model is not
                        // saved.
                        XElement XRole = GetRoleByName(strRoleName, XProcedureRoles);

                        XElement XProcedure = XProcedureWrapper.Element("Procedure");
                        XElement XProcedureStatements = XProcedure.Element("ProcedureStatements");

                        // The By role is fetched whichever role is being added, because the sort
                        // and DATA= decision below always depends on its current value.
                        XElement XByRole = GetRoleByName("'By' Grouping", XProcedureRoles);

                        //  Update the associated statement options, or cache the 'By' Grouping value directly.
                        if (!string.Equals(strRoleName, "'By' Grouping"))
                        {
                            // Any other role is copied into the matching statement option of each
                            // statement; for example, Sum of on HBAR or VBAR sets SUMVAR=.
                            UpdateStatementsForRoleChange(strRoleName, strRoleValue, XProcedureStatements);
                        }
                        else
                        {
                            XByRole.Element("RoleValue").Value = strRoleValue;
                        }

                        //Get the assoicated role element, and add the drag drop value
                        AddRoleValue(strRoleValue, XRole);

                        //ProcOptions are handled different because GCHART must select the right Procedure Option when
                        //user adds or removes a By Role.
                        XElement XProcOptions = XProcedure.Element("ProcedureOptions");
                        XElement XDataProcOption = GetProcOptionByName("DATA=", XProcOptions);
                        // The By value checked here comes from the model, so adding a By variable
                        // YEAR takes the sort path. Adding another role while a By value already
                        // exists also regenerates the sort code, with the new role included in
                        // KEEP.
                        if (!string.IsNullOrEmpty(XByRole.Element("RoleValue").Value))
                        {
                            XElement XPreProcStatements = XProcedureWrapper.Element("PreProcedureStatements");
                            XElement XProcSort = GetPreProcStatementByName("ProcSort", XPreProcStatements);
                            // An existing ProcSort element is reused, so repeated adds replace its
                            // code instead of stacking several sorts; a new element is attached
                            // only after its value is set.
                            if (XProcSort == null)
                            {
                                XProcSort = new XElement("ProcSort");
                            }
                            XProcSort.Value = GenerateProcSortCode(XProcedureRoles,
                                                                   XByRole.Element("RoleValue").Value,
                                                                   XProcedureWrapper.Element("CurrentLibrary").Value,
                                                                   XProcedureWrapper.Element("CurrentDataSet").Value);
                            if (XProcSort.Parent == null)
                            {
                                XPreProcStatements.Add(XProcSort);
                            }
                            if (XDataProcOption != null)
                            {
                                // DATA= then names the output table written by the generated sort,
                                // so the chart reads the sorted data.
                                XDataProcOption.Element("ProcedureOptionCurrentValue").SetValue("WORK.SORTTempTableSorted");
                            }
                        }
                        else
                        {
                            if (XDataProcOption != null)
                            {
                                // With no By value, DATA= falls back to the original library and
                                // dataset joined with a dot; for example, LIB and DS give LIB.DS.
                                XDataProcOption.Element("ProcedureOptionCurrentValue").SetValue(XProcedureWrapper.Element("CurrentLibrary").Value + "." + XProcedureWrapper.Element("CurrentDataSet").Value);
                            }
                        }



                    }

                    //Now Save the current model
                    ModelXML.Save(strWorkingXMLPath);
                }
                return DirectRequestUtilities.GetSuccessReturn("UpdateRoleProperty", "TOBEIMPLEMENTED");
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("UpdateRoleProperty", ex.Message);
            }
        }

        /// <summary>
        /// Makes sure a working model exists, can reset it to the default, and exports one
        /// statement's options to &lt;procName&gt;StatementOptions.xml in the working folder,
        /// returning its relative URL. functionName must equal the request's root element and
        /// decides the filtering: GetPropertiesState exports every option, and any other name
        /// exports only panel-two options.
        /// </summary>
        private static string GetState(string request, string functionName)
        {

            try
            {
                request = Util.UnescapeXML(request);
                XDocument doc = XDocument.Load(new System.IO.StringReader(request));
                XElement docRoot = doc.Element(functionName);

                string strUserName = "";
                string strProcName = "";
                string strStatementName = "";
                string strUseDefaultModel = "";     // 'true' or 'false'

                if (docRoot.Element("user") != null)
                {
                    strUserName = docRoot.Element("user").Value;
                }
                if (docRoot.Element("procName") != null)
                {
                    strProcName = docRoot.Element("procName").Value;
                }
                if (docRoot.Element("statementName") != null)
                {
                    strStatementName = docRoot.Element("statementName").Value;
                }
                if (docRoot.Element("useDefaultModel") != null)
                {
                    strUseDefaultModel = docRoot.Element("useDefaultModel").Value;
                }

                string strWorkingDir = CombineWithinBase(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), Path.Combine(strUserName, "Proc" + strProcName));
                string strWorkingXMLPath = Path.Combine(strWorkingDir, "GCHART.xml");

                // CreateDirectory also creates any missing parent folders, so a new user gets both
                // the user folder and the Proc folder here.
                if (! Directory.Exists(strWorkingDir))
                {
                    System.IO.Directory.CreateDirectory(strWorkingDir);
                }

                // When useDefaultModel is exactly the lower-case text true, the default model
                // overwrites the working copy and discards earlier edits. Otherwise the default is
                // copied only when the working file is missing.
                if (!File.Exists(strWorkingXMLPath) || string.Equals(strUseDefaultModel, "true"))
                {
                    File.Copy(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "DefaultProcXML", "ProcGCHART", "DefaultProc.xml"), strWorkingXMLPath, true);
                }

                string strWorkingXMLContents = File.ReadAllText(strWorkingXMLPath);
                XDocument ModelXML = XDocument.Load(new System.IO.StringReader(strWorkingXMLContents));
                XElement XProcedureWrapper = ModelXML.Element("ProcedureWrapper");
                XElement XProcedure = XProcedureWrapper.Element("Procedure");
                XElement XProcedureStatements = XProcedure.Element("ProcedureStatements");
                // An unknown statement name yields null and leads to the explicit not-found
                // failure below, after the folder and the model file have already been created.
                XElement XProcedureStatementToProcess = GetStatementByName(strStatementName, XProcedureStatements);

                //Create the OptionsState
                if (XProcedureStatementToProcess != null)
                {
                    XElement XStatementOptions = XProcedureStatementToProcess.Element("StatementOptions");

                    //Initialize the output model.
                    string strOutputModel = @"<?xml version=""1.0"" encoding=""UTF-8""?><StatementOptions></StatementOptions>";
                    XDocument OutputModelXML = XDocument.Load(new System.IO.StringReader(strOutputModel));
                    XElement XResultStatementOptions = OutputModelXML.Element("StatementOptions");

                    if (string.Equals(functionName, "GetPropertiesState"))
                    {

                        XResultStatementOptions.Add(XStatementOptions.Elements());
                    }
                    else
                    {
                        //Pull up the StatementOptions
                        foreach (XElement el in XStatementOptions.Elements())
                        {
                            if (IsAPanelTwoOption(el.Element("StatementOptionName").Value))
                            {
                                XResultStatementOptions.Add(el);
                            }
                        }
                    }
                    // The export path is also checked against the working folder, because procName
                    // forms part of the file name; the file is overwritten on every call.
                    string strOptionStatePath = CombineWithinBase(strWorkingDir, strProcName + @"StatementOptions.xml");
                    OutputModelXML.Save(strOptionStatePath);
                    string relativeURL = "system/users/" + strUserName + @"/Proc" + strProcName + @"/" + strProcName + @"StatementOptions.xml";
                    return DirectRequestUtilities.GetSuccessReturn(functionName, relativeURL);
                }

                return DirectRequestUtilities.GetFailureReturn(functionName, string.Format("Statement {0} could not be found.", strStatementName));

            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn(functionName, ex.Message);
            }
        }

        /// <summary>
        /// Builds the full code text from the model in a fixed order: each pre-procedure statement
        /// on its own line, the PROC line with the procedure options, the statement name, the Chart
        /// Variable(s) values one per line, a slash line, the statement options, an optional BY
        /// clause and RUN. The result is stored in the model's CachedCode element and also returned
        /// in the success result.
        /// </summary>
        private static string GenerateTaskGARRETRACode(String request)
        {

            try
            {
                request = Util.UnescapeXML(request);
                XDocument doc = XDocument.Load(new System.IO.StringReader(request));
                XElement docRoot = doc.Element("GenerateTaskGARRETRACode");

                string strUserName = "";
                string strProcName = "";
                string strStatementName = "";

                if (docRoot.Element("user") != null)
                {
                    strUserName = docRoot.Element("user").Value;
                }
                if (docRoot.Element("procName") != null)
                {
                    strProcName = docRoot.Element("procName").Value;
                }
                if (docRoot.Element("statementName") != null)
                {
                    strStatementName = docRoot.Element("statementName").Value;
                }

                StringBuilder taskCode = new StringBuilder();

                string strWorkingDir = CombineWithinBase(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "users"), Path.Combine(strUserName, "Proc" + strProcName));
                string strWorkingXMLPath = Path.Combine(strWorkingDir, "GCHART.xml");

                if (!Directory.Exists(strWorkingDir))
                {
                    System.IO.Directory.CreateDirectory(strWorkingDir);
                }

                // Unlike in GetState, this copy has no overwrite flag and happens only when the
                // file is missing, so an existing model is never reset here.
                if (!File.Exists(strWorkingXMLPath))
                {
                    File.Copy(Path.Combine(Environment.GetEnvironmentVariable("PHOENIX_SYSTEM_FOLDER"), "DefaultProcXML", "ProcGCHART", "DefaultProc.xml"), strWorkingXMLPath);
                }

                string strWorkingXMLContents = File.ReadAllText(strWorkingXMLPath);
                XDocument ModelXML = XDocument.Load(new System.IO.StringReader(strWorkingXMLContents));
                XElement XProcedureWrapper = ModelXML.Element("ProcedureWrapper");
                XElement XProcedure = XProcedureWrapper.Element("Procedure");

                //Append the PreProcedureStatements
                XElement XPreProcedureStatements = XProcedureWrapper.Element("PreProcedureStatements");
                // Pre-procedure statements, such as the ProcSort added by UpdateRoleProperty, are
                // written first so that their output exists before the PROC step; a model without
                // this element skips them.
                if (XPreProcedureStatements != null)
                {
                    IEnumerable<XElement> XPreProcedureStmtToProcess = XPreProcedureStatements.Elements();
                    foreach (XElement el in XPreProcedureStmtToProcess)
                    {
                        taskCode.AppendLine(el.Value);
                    }
                }
                //Append the PROC statement.
                XElement XProcName = XProcedure.Element("Name");
                XElement XChartType = XProcedure.Element("ChartType");
                string strActualStmtName = strStatementName;

                XElement XRoles = XProcedureWrapper.Element("Roles");
                XElement XChartVariableRole = GetRoleByName("Chart Variable(s)", XRoles);

                XElement XProcOptions = XProcedure.Element("ProcedureOptions");
                // Each option is built on its own line, so the PROC line can span several lines
                // before its closing semicolon.
                string strProcOptionsSyntax = BuildProcedureOptionsSyntax(XProcOptions);

                XElement XProcedureStatements = XProcedure.Element("ProcedureStatements");
                string strStatementOptionSyntax = BuildStatementOptionsSyntax(XProcedureStatements, strActualStmtName);

                //PROC [Procedure-name] <option(s)>;
                taskCode.Append("PROC ");
                taskCode.Append(XProcName.Value);
                // With procedure Name X and one option that renders as DATA=LIB.DS, this produces
                // PROC X DATA=LIB.DS, then a line break, then the semicolon.
                taskCode.Append(string.Format(" {0};", strProcOptionsSyntax));
                taskCode.AppendLine();
                //[<Statement-name> <variable(s)>/<option(s)>;]  
                taskCode.AppendLine(strActualStmtName);
                //Unqualified chart roles will always be first so don't need to reformat syntax.
                IEnumerable<XElement> xChartRoleValues = XChartVariableRole.Element("RoleValues").Elements("RoleValue");
                // Each value of the chart role is written on its own line, ahead of the slash that
                // starts the statement options.
                foreach (XElement el in xChartRoleValues)
                {
                    taskCode.AppendLine(el.Value);
                }

                taskCode.AppendLine("/");


                //BY [Group-expression]
                string leftoverRoleValue = "";
                //check the leftover role and apply
                XElement XByGroupRole = GetRoleByName("'By' Grouping", XRoles);
                // An empty By value leaves out the BY clause; a value of YEAR adds BY YEAR;
                // directly after the semicolon that ends the options.
                if (!string.IsNullOrEmpty(XByGroupRole.Element("RoleValue").Value))
                {
                    leftoverRoleValue = string.Format("BY {0};", XByGroupRole.Element("RoleValue").Value);
                }

                //[<option(s)>;]
                taskCode.Append(string.Format("{0};{1} RUN;", strStatementOptionSyntax, leftoverRoleValue));

                //Save the model's Cached Code
                XProcedureWrapper.Element("CachedCode").SetValue(taskCode.ToString());
                // Saving rewrites the whole model file so that CachedCode holds the latest text,
                // even though only CachedCode changed.
                ModelXML.Save(strWorkingXMLPath);

                return DirectRequestUtilities.GetSuccessReturn("GenerateTaskGARRETRACode", taskCode.ToString());
            }
            catch (Exception ex)
            {
                return DirectRequestUtilities.GetFailureReturn("GenerateTaskGARRETRACode", ex.Message);
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////
        //  Helper Functions
        //////////////////////////////////////////////////////////////////////////////////////////////////

        //  Combines a base folder with a relative path and makes sure the result stays inside the base folder
        private static string CombineWithinBase(string baseDir, string relativePath)
        {
            // The path is normalized and exactly one separator is added back, so the bases
            // /data/users/ and /data/users both become /data/users/. This stops the prefix test
            // below from accepting a sibling folder such as /data/usersX.
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(fullBase + relativePath);
            // GetFullPath has already collapsed any .. segments, so a user name of ../other
            // resolves outside the base and is rejected; the prefix match ignores case.
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path is outside of its base folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Names must match exactly and case-sensitively, including any trailing equals sign, so
        /// Type= or TYPE is not treated as a panel-two option.
        /// </summary>
        private static bool IsAPanelTwoOption(string optionName)
        {
            //This function tells the reponder which ProcOptions/StatementOptions should be returned to the desinger for Panel 2.  
            //This is for PHX-4924. Declare panel 2 options here so that they are the only ones sent to designer.
            switch(optionName) 
            {
                case "ASCENDING":
                case "DESCENDING":
                case "MISSING":
                case "NOLEGEND":
                case "SPACE=":
                case "TYPE=":
                case "WIDTH=":
                    return true;
                default:
                    return false;
            }
        }
        // Returns a ProcedureOption element based on its name, otherwise returns null  
        private static XElement GetProcOptionByName(string optionName, XElement XProcedureOptions)
        {
            // Scans the options in order and returns the first one whose name matches exactly; an
            // option without a ProcedureOptionName child throws instead of being skipped.
            IEnumerable<XElement> xoptions = XProcedureOptions.Elements("ProcedureOption");
            foreach (XElement el in xoptions)
            {
                string strOptionName = (string)el.Element("ProcedureOptionName").Value;
                if (string.Equals(strOptionName, optionName))
                {
                    return el;
                }
            }
            return null;
        }

        // Returns a ProcedureSatement element based on its name, otherwise returns null
        private static XElement GetStatementByName(string statementName, XElement XProcedureStatements)
        {

            // The first exact match wins, so duplicate statement names resolve to the earliest
            // statement in document order.
            IEnumerable<XElement> xStatements = XProcedureStatements.Elements("ProcedureStatement");
            foreach (XElement el in xStatements)
            {
                string strCurrentStatementName = (string)el.Element("StatementName").Value;
                if (string.Equals(strCurrentStatementName, statementName))
                {
                    return el;
                }
            }
            return null;
        }

        //  Returns a Role element based on its name, otherwise returns null
        private static XElement GetRoleByName(string roleName, XElement XRoles)
        {
            // Role lookups are exact and case-sensitive, so callers must pass names such as 'By'
            // Grouping with the quotes included.
            IEnumerable<XElement> xRoles = XRoles.Elements("Role");
            foreach (XElement el in xRoles)
            {
                string strCurrentRoleName = (string)el.Element("RoleName").Value;
                if (string.Equals(strCurrentRoleName, roleName))
                {
                    return el;
                }
            }
            return null;
        }

        private static XElement GetPreProcStatementByName(string stmtName, XElement XPreProcStatements)
        {
            // Matches on the element's own tag name rather than a child value, because
            // pre-procedure statements are stored as elements such as ProcSort whose text is the
            // code.
            IEnumerable<XElement> xPreProcStmts = XPreProcStatements.Elements();
            foreach (XElement el in xPreProcStmts)
            {
                if (string.Equals(el.Name.LocalName, stmtName))
                {
                    return el;
                }
            }
            return null;
        }

        //Updates the Role element to reflect the value that was part of the drag-drop operation.
        private static void AddRoleValue(string roleValue, XElement roleElement)
        {
            // Roles come in two shapes. In those with a RoleValues list, the first RoleValue is
            // overwritten, not appended to; the others have a single RoleValue child. A RoleValues
            // list with no RoleValue children makes ElementAt throw.
            XElement roleValues = roleElement.Element("RoleValues");

            if (roleValues != null)
            {
                XElement roleValElement = roleValues.Elements("RoleValue").ElementAt(0);
                roleValElement.Value = roleValue;
            }
            else
            {
                XElement roleValElement = roleElement.Element("RoleValue");
                roleValElement.Value = roleValue;
            }

        }

        //  Returns a StatementOption element based on its name
        private static XElement GetStatementOptionByName(string propertyName, XElement statementOptions)
        {
            // Returns null when no option matches, which the update methods treat as the statement
            // not having that option and skip it.
            IEnumerable<XElement> xStatementOptions = statementOptions.Elements("StatementOption");
            foreach (XElement el in xStatementOptions)
            {
                string strCurrentStatementOptionName = (string)el.Element("StatementOptionName").Value;
                if (string.Equals(propertyName, strCurrentStatementOptionName))
                {
                    return el;
                }
            }
            return null;
        }

        //  Sets the respective StatementOptions so that all statements are guaranteed to chart the correct data
        private static void UpdateStatementsForRoleChange(string roleName, string roleValue, XElement procStatements)
        {

            string strStatementOptionName = "";
            IEnumerable<XElement> xStatements = procStatements.Elements("ProcedureStatement");
            // Each statement is checked separately, so one role change can update several
            // statements, such as both HBAR and VBAR when the model holds both.
            foreach (XElement el in xStatements)
            {
                
                
                strStatementOptionName = MapRolenameToPropertyName(el.Element("StatementName").Value, roleName);
                //Only returns a StatementOption name so long as the Role is valid for the current Statement
                if (!string.IsNullOrEmpty(strStatementOptionName))
                {
                    XElement statementOptions = el.Element("StatementOptions");
                    XElement statementOption = GetStatementOptionByName(strStatementOptionName, statementOptions);

                    //Update the CurrentValue for the Statement's StatementOption
                    if (statementOption != null)
                    {
                        statementOption.Element("StatementOptionCurrentValue").Value = roleValue;
                    }

                }


            }
        }

        //  Maps the RoleName to the Statement's StatementOption for setting the value of the right property
        private static string MapRolenameToPropertyName(string statementName, string roleName)
        {
             
            // Only HBAR and VBAR statements accept options driven by roles: Sum of maps to
            // SUMVAR=, Size to SUBGROUP= and 'Group' By to GROUP=. Any other role or statement
            // gives the empty string, which tells the caller to skip that statement.
            switch (roleName)
            {
                case "Sum of":
                    if (string.Equals(statementName, "HBAR") || string.Equals(statementName, "VBAR"))
                        return "SUMVAR=";
                    break;
                case "Size":
                    if (string.Equals(statementName, "HBAR") || string.Equals(statementName, "VBAR"))
                        return "SUBGROUP=";
                    break;
                case "'Group' By":
                    //must be HBAR or VBAR
                    switch (statementName)
                    {
                        case "HBAR":
                        case "VBAR":
                            return "GROUP=";
                        default:
                            break;

                    }

                    break;
            }

            return "";
        }
        /// <summary>
        /// Returns model value that maps to the UI Control.
        /// </summary>
        private static string MapUIValueToModelValue(string strPropertyName, string strPropertyValue)
        {
            // Only TYPE= values are translated; an unrecognized label such as Count passes through
            // unchanged.
            if (strPropertyName == "TYPE=")
            {
                switch (strPropertyValue)
                {
                    case "Frequency":
                        return "FREQ";
                    case "Cumulative Frequency":
                        return "CFREQ";
                    case "Percentage":
                        return "PERCENT";
                    case "Cumulative Percentage":
                        return "CPERCENT";
                    default:
                        break;
                }
            }
            return strPropertyValue;
        }

        //  Loops over all the procedure's statements
        private static void UpdateAllStatementOptionsByName(string propertyName, string propertyValue, XElement procStatements)
        {

            // Unlike UpdateStatementsForRoleChange, no names are mapped here, so the property name
            // must already equal the StatementOptionName.
            IEnumerable<XElement> xStatements = procStatements.Elements("ProcedureStatement");
            foreach (XElement el in xStatements)
            {
                XElement statementOptions = el.Element("StatementOptions");
                XElement statementOption = GetStatementOptionByName(propertyName, statementOptions);

                //Update the CurrentValue for the Statement's StatementOption
                if (statementOption != null)
                {
                    statementOption.Element("StatementOptionCurrentValue").Value = propertyValue;
                }
            }
        }

        //  Builds the proc options syntax string so that the proc call is syntactically valid
        private static string BuildProcedureOptionsSyntax(XElement XProcedureOptions)
        {
            StringBuilder strbldProcOptions = new StringBuilder();

            IEnumerable<XElement> xProcOptions = XProcedureOptions.Elements("ProcedureOption");
            foreach (XElement el in xProcOptions)
            {
                //Append whenever CurrentValue has a value
                if (! string.IsNullOrEmpty((string)el.Element("ProcedureOptionCurrentValue").Value))
                {
                    // Each option's syntax is a format string filled with its current value; for
                    // example, syntax WIDTH={0} with value 5 gives WIDTH=5. Options with empty
                    // values are skipped so they write nothing, and syntax text containing other
                    // braces makes string.Format throw.
                    strbldProcOptions.AppendLine(string.Format(el.Element("ProcedureOptionSyntax").Value, (string)el.Element("ProcedureOptionCurrentValue").Value));
                }
            }
            return strbldProcOptions.ToString();
        }

        //  Builds the statement options syntax string so that the chart statement is syntactically valid
        private static string BuildStatementOptionsSyntax(XElement XProcedureStatements, string strCurrentStatement)
        {
            StringBuilder strbldStmtOptions = new StringBuilder();

            // An unknown statement name returns an empty string, which leaves only the closing
            // semicolon for the statement options in the generated code.
            XElement XCurrentStatement = GetStatementByName(strCurrentStatement, XProcedureStatements);
            if (XCurrentStatement != null)
            {
                XElement XStatementOptions = XCurrentStatement.Element("StatementOptions");

                IEnumerable<XElement> xStatementOptions = XStatementOptions.Elements("StatementOption");
                foreach (XElement el in xStatementOptions)
                {
                    //Only append whenever CurrentValue has a value
                    if (! string.IsNullOrEmpty((string)el.Element("StatementOptionCurrentValue").Value))
                    {
                        strbldStmtOptions.AppendLine(string.Format(el.Element("StatementOptionSyntax").Value, (string)el.Element("StatementOptionCurrentValue").Value));
                    }
                }
            }

            return strbldStmtOptions.ToString();
        }
        //  Builds the PROC SORT syntax to adhere to the By statement values
        private static string GenerateProcSortCode(XElement XRoles, string byRoleValue, string Library, string Dataset)
        {
            // Builds a sort step that keeps only the variables used by the roles plus the By
            // variable and writes WORK.SORTTempTableSorted, the table that UpdateRoleProperty then
            // names in DATA=.
            StringBuilder strbldProcSort = new StringBuilder();
            //Build out the sort code.
            strbldProcSort.Append("PROC SORT ");

            strbldProcSort.AppendFormat("DATA={0}.{1}(KEEP=", Library, Dataset);

            IEnumerable<XElement> xRoles = XRoles.Elements("Role");

            String strRoleName;
            XElement XRoleValues;
            String strRoleValue;
            foreach (XElement el in xRoles)
            {
                strRoleName = (string)el.Element("RoleName").Value;
                XRoleValues = el.Element("RoleValues");
                strRoleValue = "";
                if (XRoleValues != null)
                {
                    // A role with several values contributes only its first value to KEEP, and a
                    // role whose RoleValues list is empty makes ElementAt throw.
                    strRoleValue = XRoleValues.Elements("RoleValue").ElementAt(0).Value;
                }
                else
                {
                    strRoleValue = el.Element("RoleValue").Value;
                }


                // The By role is skipped in this loop because byRoleValue is appended once after
                // it, which keeps the By variable last in the KEEP list.
                if (!string.IsNullOrEmpty(strRoleValue) && !("'By' Grouping".Equals(strRoleName)))
                {
                    strbldProcSort.AppendFormat(" {0}", strRoleValue);
                }

            }

            // With Library LIB, Dataset DS, role values REGION and SALES, and By value YEAR, the
            // result is PROC SORT DATA=LIB.DS(KEEP= REGION SALES YEAR)
            // OUT=WORK.SORTTempTableSorted; BY YEAR; QUIT; RUN;
            strbldProcSort.AppendFormat(" {0}) ", byRoleValue);

            strbldProcSort.Append("OUT=");

            strbldProcSort.Append("WORK.SORTTempTableSorted; ");

            //PROC SORT DATA=library.dataset;
            //   BY variable(s);
            //   QUIT;
            //   RUN;
            strbldProcSort.AppendFormat("BY {0}; QUIT; RUN;", byRoleValue);

            return strbldProcSort.ToString();

        }
    }
}
