/*
 * Producers that turn escaped XML request strings into task descriptions, each task being a
 * name/value collection. Email, GARRETRACode and GARRETRASubmit each return one task built from
 * the Request element's children. ProcessFlow builds one task per Step by rebuilding a Request
 * from that step's Inputs, Outputs and Parameters and invoking the step's producer through
 * reflection. ProcessFlow and ProcessTempNames share one placeholder dictionary, so a given "$..."
 * temporary name or "@..." pipe name resolves to the same value in every step of a flow. A step
 * can depend only on steps listed before it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARRETRA.EC.Execution;
using GARRETRA.EC.Session;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Workspace;

namespace GARRETRA.EC.Task.Producers
{
    internal static class PhoenixV1
    {
        /// <summary>
        /// Trimming these from both ends turns a placeholder into its type, e.g. "$localfile2"
        /// upper-cased to "$LOCALFILE2" trims to "LOCALFILE".
        /// </summary>
        private static char[] c_TrimChars = new char[] { '$', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' };
        /// <summary>
        /// Separator for both the producer text in a step and the step's dependency list.
        /// </summary>
        private static char[] c_Comma = new char[] { ',' };
        private static Random s_Random = new Random();

        #region Inquire

        // Phoeniz Protocol: EMAIL
        //
        // <Request>
        //     <Admin>email</Admin>
        //     <To> % required %</To>
        //     <From> % required %</From>
        //     <Subject></Subject>
        // <Inputs>
        //     <Input>Attachment 1</Input>
        //     <Input>Attachment 2</Input>
        // </Inputs>
        // </Request>
        //
        private static Collection<NameValueCollection> Email(string inData)
        {
            // The request arrives escaped, so it is unescaped before it is parsed.
            inData = Util.UnescapeXML(inData);
            var input = XDocument.Load(new StringReader(inData));

            var pstate = input.Element("Request");

            var email = new NameValueCollection();
            email["Jobname"] = "Send Email";
            email["Processor"] = "Email";
            // A missing To, From or Subject element throws NullReferenceException; an empty
            // element gives an empty string.
            email["To"] = pstate.Element("To").Value;
            email["From"] = pstate.Element("From").Value;
            email["Subject"] = pstate.Element("Subject").Value;
            // Server configuration
            email["Hostname"] = RemoteSession.MailHostname;
            email["Account"] = RemoteSession.MailAccount;
            email["Password"] = RemoteSession.MailPassword;

            // Add keeps every attachment under the one key; reading "Attachments" back returns
            // them joined with commas.
            if (pstate.Element("Inputs") != null)
                foreach (var element in pstate.Element("Inputs").Elements())
                    email.Add("Attachments", element.Value);

            return new Collection<NameValueCollection>() { email };
        }
        #endregion

        #region GARRETRACode

        private static Collection<NameValueCollection> GARRETRACode(string inData)
        {
            inData = Util.UnescapeXML(inData);
            var input = XDocument.Load(new StringReader(inData));

            var pstate = input.Element("Request");

            var jobname = pstate.Element("JobName") != null ? pstate.Element("JobName").Value : "GARRETRACode";
            
            // bool.TryParse accepts "true" or "false" in any case; anything else, e.g. "yes",
            // leaves keepCodeLog false.
            var keepCodeLogExists = pstate.Element("KeepCodeLog") != null ? pstate.Element("KeepCodeLog").Value : bool.FalseString;
            bool keepCodeLog;
            if (!bool.TryParse(keepCodeLogExists, out keepCodeLog))
                keepCodeLog = false;

            // Code is checked before Server, so a request missing both reports the Code parameter.
            if (pstate.Element("Code") == null)
                throw new ArgumentException("Required parameter is missing", "Code");
            var code = pstate.Element("Code").Value;

            if (pstate.Element("Server") == null)
                throw new ArgumentException("Required parameter is missing", "Server");
            var server = pstate.Element("Server").Value;

            // The "\r\n" makes the epilogue start on a new line even when the supplied code has no
            // trailing line break.
            code = TaskUtilities.GetPrologueCode() + TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None)
                + pstate.Element("Code").Value + "\r\n" + TaskUtilities.GetEpilogCode();

            var map = new Collection<NameValueCollection>();
            var garretra = new NameValueCollection();
            garretra["Jobname"] = jobname;
            garretra["Processor"] = "GARRETRACode";
            garretra["Code"] = code;
            garretra["Server"] = server;
            // bool.ToString gives "True" or "False".
            garretra["KeepCodeLog"] = keepCodeLog.ToString();

            map.Add(garretra);

            return map;
        }
        #endregion

        #region GARRETRASubmit

        private static Collection<NameValueCollection> GARRETRASubmit(string inData)
        {
            inData = Util.UnescapeXML(inData);
            var input = XDocument.Load(new StringReader(inData));

            var pstate = input.Element("Request");

            // Maps each placeholder (the tempName attribute) to its resolved value; Add throws
            // ArgumentException if the same tempName occurs twice across Inputs and Outputs.
            Dictionary<string, string> map = new Dictionary<string, string>();

            // Map all TEMP names
            var inputs = pstate.Element("Inputs");
            if (inputs != null)
            {
                var elements = inputs.Elements();
                if (elements != null)
                    foreach (var element in elements)
                    {
                        var temp = element.Attribute("tempName");
                        // Only elements carrying tempName are mapped; ProcessTempNames adds that
                        // attribute and sets the element's text to the resolved name when this
                        // producer runs as a ProcessFlow step.
                        if (temp != null)
                            map.Add(temp.Value, element.Value);
                    }
            }
            // Map all Task names
            var outputs = pstate.Element("Outputs");
            if (outputs != null)
            {
                var elements = outputs.Elements();
                if (elements != null)
                    foreach (var element in elements)
                    {
                        var temp = element.Attribute("tempName");
                        if (temp != null)
                            map.Add(temp.Value, element.Value);
                    }
            }

            // Collect additional information for Execution
            var ods = eODSDestinations.XML;
            var odsElement = pstate.Element("Ods");
            if (odsElement != null)
                Enum.TryParse(odsElement.Value, out ods);

            var jobname = pstate.Element("JobName") != null ? pstate.Element("JobName").Value : "GARRETRACode";

            var keepCodeLogExists = pstate.Element("KeepCodeLog") != null ? pstate.Element("KeepCodeLog").Value : bool.FalseString;
            bool keepCodeLog;
            if (!bool.TryParse(keepCodeLogExists, out keepCodeLog))
                keepCodeLog = false;

            if (pstate.Element("Code") == null)
                throw new ArgumentException("Required parameter is missing", "Code");
            var code = pstate.Element("Code").Value;
            // Every "{placeholder}" in the code becomes its resolved value, e.g. "data
            // {$SASDATASET1};" with $SASDATASET1 mapped to "USR.UDK3F9A2QZ" becomes "data
            // USR.UDK3F9A2QZ;".
            foreach (var key in map.Keys)
            {
                string replace = "{" + key + "}";
                code = code.Replace(replace, map[key]);
            }

            if (pstate.Element("Server") == null)
                throw new ArgumentException("Required parameter is missing", "Server");
            var server = pstate.Element("Server").Value;

            // Wrap code with ODS output
            var wrapped = TaskUtilities.GetPrologueCode();
            switch (ods)
            {
            case eODSDestinations.HTML:
                wrapped += TaskUtilities.GetODSCode(eODSDestinations.HTML, eODSOptions.None);
                break;
            default: // eODSDestinations.XML:
                wrapped += TaskUtilities.GetODSCode(eODSDestinations.XML, eODSOptions.None);
                break;
            }

            wrapped += code + "\r\n" + TaskUtilities.GetEpilogCode();

            var task = new Collection<NameValueCollection>();
            var garretra = new NameValueCollection();
            garretra["Jobname"] = jobname;
            garretra["Processor"] = "GARRETRACode";
            garretra["Code"] = wrapped;
            garretra["Server"] = server;
            garretra["KeepCodeLog"] = keepCodeLog.ToString();

            task.Add(garretra);

            return task;
        }
        #endregion

        #region ProcessFlow

        // Uses hash based on pointer values defined sequentially
        private static Collection<NameValueCollection> ProcessFlow(string inData)
        {
            inData = Util.UnescapeXML(inData);
            var input = XDocument.Load(new StringReader(inData));

            var request = input.Element("Request");
            var processFlow = request.Element("ProcessFlow");

            var pflow = processFlow.Attribute("id") != null ? processFlow.Attribute("id").Value : null;

            #region No steps defined - lookup stored definition

            // A flow with no Step elements is loaded from the user's workspace by its id; the
            // stored document's root must be ProcessFlow rather than Request.
            if (processFlow.Elements("Step").Count() == 0)
            {
                var session = Util.CurrentSession;
                var workspace = session.GetService("UserWorkspace") as UserWorkspace;
                var pdefn = Util.UnescapeXML(workspace.GetProcessFlow(pflow));
                // Parse the XML message
                input = XDocument.Load(new StringReader(pdefn));
                // Retrieve the request element
                processFlow = input.Element("ProcessFlow");
            }
            #endregion

            // Shared by the temporary-name and pipe resolution of every step, so a name used by
            // several steps resolves once.
            var pointers = new StringDictionary();
            // Maps each step id to its position in the flow, used to turn dependency ids into task
            // indexes.
            var hash = new Dictionary<string, int>();
            var map = new Collection<NameValueCollection>();
            int pos = 0;

            #region Resolve temp names, create Tasks from Steps and resolve temporary references
            foreach (var step in processFlow.Elements("Step"))
            {
                // The elements are changed in place before nstate is built, so the producer sees
                // resolved names plus a tempName attribute.
                if (step.Element("Inputs") != null)
                    ProcessTempNames(pointers, step.Element("Inputs"));

                if (step.Element("Outputs") != null)
                    ProcessTempNames(pointers, step.Element("Outputs"));

                // A step missing its id attribute, Producer element or Parameters element throws
                // NullReferenceException.
                var sid = step.Attribute("id").Value;
                var producer = step.Element("Producer").Value;

                // Elements that already have a parent are cloned when added, so the step stays
                // intact; the Parameters children, such as Code and Server, become direct children
                // of the new Request.
                var nstate = new XElement("Request",
                    step.Element("Inputs"),
                    step.Element("Outputs"),
                    step.Element("Parameters").Elements());

                // Adjust the dependency indexes. Elements in the map have a strict ordering
                // and increasing index value - the actual value is intended to break deadlocks
                hash[sid] = pos++;

                // Invoke producer
                var parameters = producer.Split(c_Comma, StringSplitOptions.RemoveEmptyEntries);
                // The producer text needs at least three comma-separated parts: the first two go
                // to Util.ClassLoader and the third names a static non-public method that takes
                // the request XML, e.g.
                // "Task,GARRETRA.EC.Task.Producers.PhoenixV1,GARRETRASubmit". Fewer parts throw
                // IndexOutOfRangeException.
                var retVal = Util.ClassLoader(parameters[0].Trim(), parameters[1].Trim(), null);
                var task = ((Collection<NameValueCollection>)retVal.InvokeMember(
                    parameters[2].Trim(), BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic,
                    null, null, new object[] { nstate.ToString() }, CultureInfo.InvariantCulture))[0];
                // Overwrites any ReturnData the producer set, so results are keyed by step id.
                task["ReturnData"] = sid;
                task["QueueType"] = "net";
                task["Producer"] = producer;

                if (step.Element("Dependencies") != null)
                {
                    // Dependency ids become positions, e.g. with steps a, b, c, a Dependencies
                    // value of "a,b" on c becomes "0,1". An id that is unknown or belongs to a
                    // later step throws KeyNotFoundException.
                    var nDependencies = step.Element("Dependencies").Value.Split(c_Comma, StringSplitOptions.RemoveEmptyEntries);
                    for (var i = 0; i < nDependencies.Length; i++)
                    {
                        // The assumption here is that dependent jobs are provided
                        // on the set, so the hash is representative by this point
                        nDependencies[i] = hash[nDependencies[i]].ToString();
                    }
                    task["dependencies"] = string.Join(",", nDependencies);
                }

                // Adjust input PIPEs
                if (step.Element("Inputs") != null)
                {
                    foreach (var input1 in step.Element("Inputs").Elements())
                    {
                        // Values starting with "@" are pipes; a name first seen here gets a random
                        // suffix, and later steps reuse it, so an OutPipe and a matching InPipe
                        // carry the same value.
                        if (input1.Value.StartsWith("@", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!pointers.ContainsKey(input1.Value))
                                pointers[input1.Value] = string.Format("{0}{1}", input1.Value, s_Random.Next());
                            // Add keeps every pipe, so a step with several pipe inputs has several
                            // InPipe values.
                            task.Add("InPipe", pointers[input1.Value]);
                        }
                    }
                }

                // Adjust output PIPEs
                if (step.Element("Outputs") != null)
                {
                    foreach (var output in step.Element("Outputs").Elements())
                    {
                        if (output.Value.StartsWith("@", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!pointers.ContainsKey(output.Value))
                                pointers[output.Value] = string.Format("{0}{1}", output.Value, s_Random.Next());
                            task.Add("OutPipe", pointers[output.Value]); 
                        }
                    }
                }

                map.Add(task);
            }
            #endregion

            return map;
        }
        #endregion

        #region ProcessTempFile

        private static void ProcessTempNames(StringDictionary map, XElement section)
        {
            foreach (var element in section.Elements())
            {
                var temp = element.Value;
                // Only values starting with "$" are placeholders; all other values are left
                // unchanged.
                if (temp.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                {
                    string name;
                    if (!map.ContainsKey(temp))
                    {
                        var type = temp.ToUpperInvariant().Trim(c_TrimChars);
                        switch (type)
                        {
                        // Becomes "<session temp folder>/<8-character unique key>.tmp".
                        case "LOCALFILE":
                            name = string.Format("{0}/{1}.tmp",
                                Util.CurrentSession.TempFolderPath, Util.GetUniqueKey(8));
                            break;
                        case "SASFILE":
                        case "SASDATASET":
                            var server = element.Attribute("server") != null
                                ? element.Attribute("server").Value
                                : null;

                            // The server file and dataset cases need the element's server
                            // attribute to choose the server the name is made for.
                            if (string.IsNullOrEmpty(server))
                                throw new ArgumentException("Server attribute is required for server temporary file/dataset", "section");

                            var garretra = new TaskAPI(server);

                            // A file becomes a server path for "<key>.txt"; a dataset becomes
                            // "<user library>.UD<key>".
                            if (type == "SASFILE")
                                name = garretra.MakeServerPath(string.Format("{0}.txt", Util.GetUniqueKey(8)));
                            else
                                name = string.Format("{0}.UD{1}", garretra.UserLibraryName, Util.GetUniqueKey(8));
                            break;
                        default:
                            throw new InvalidOperationException("Unexpected temporary file/dataset specified");
                        }
                        // Cached so the same placeholder gets the same name in later sections and
                        // later steps.
                        map[temp] = name;
                    }
                    else
                    {
                        name = map[temp];
                    }

                    // Save the source temp value and new temp value for later look up
                    element.Add(new XAttribute("tempName", temp));
                    element.Value = name;
                }
            }
        }
        #endregion
    }
}
