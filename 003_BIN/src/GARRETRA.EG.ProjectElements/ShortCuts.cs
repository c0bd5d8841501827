using System;

namespace GARRETRA.EG.ProjectElements
{
    /// <summary>An element that refers to something kept outside the project (data, files, maps).</summary>
    public abstract class ShortCutToElement : Element
    {
        public override ElementType Type { get { return ElementType.ShortCut; } }

        /// <summary>The server the referred item is on.</summary>
        public string Server
        {
            get { return GetProperty("Server", string.Empty); }
        }

        /// <summary>The path of the referred item.</summary>
        public string FileName
        {
            get { return GetProperty("FileName", string.Empty); }
        }

        /// <summary>The server the referred item is on, among the workspace servers of the metadata.</summary>
        internal GARRETRA.EC.Directory.Model.Server SourceServer
        {
            get
            {
                GARRETRA.EC.Directory.Model.Server source = GARRETRA.EC.Directory.Model.Broker.Instance.Root.Servers[Server] as GARRETRA.EC.Directory.Model.Server;
                if (source == null)
                {
                    throw new ElementException(ElementExceptionType.InvalidServer, "There is no server \"" + Server + "\".");
                }
                return source;
            }
        }
    }

    /// <summary>A data set (or data file) on a server, named LIBREF.MEMBER.</summary>
    public class ShortCutToData : ShortCutToElement, IExportable
    {
        internal override string Kind { get { return "Data"; } }

        public string LibrefString
        {
            get { return GetProperty("Libref", string.Empty); }
        }

        /// <summary>What kind of source the data is: a data set, or another source a data source manager reads.</summary>
        public object DataModel
        {
            get
            {
                return new GARRETRA.EG.DataAccess.DataModel.DataSourceManager((GARRETRA.EG.DataAccess.DataModel.DataSourceType)Enum.Parse(
                    typeof(GARRETRA.EG.DataAccess.DataModel.DataSourceType), GetProperty("Source", "DataSet")));
            }
        }

        /// <summary>
        /// Copies the data set to LIBREF.MEMBER on the named server: the library is looked up among the server's
        /// libraries (read through OLE DB) and the data set file is transferred from its server into the library's folder.
        /// </summary>
        public void Export(string server, string libref, string member)
        {
            GARRETRA.EC.Directory.Model.Server target = GARRETRA.EC.Directory.Model.Broker.Instance.Root.Servers[server] as GARRETRA.EC.Directory.Model.Server;
            if (target == null)
            {
                throw new ElementException(ElementExceptionType.InvalidServer, "There is no server \"" + server + "\".");
            }
            GARRETRA.EC.Directory.Model.Library library = target.Libraries[libref] as GARRETRA.EC.Directory.Model.Library;
            if (library == null)
            {
                throw new ElementException(ElementExceptionType.General, "The server \"" + server + "\" has no library \"" + libref + "\".");
            }
            string path = library.Path.TrimEnd(target.PathDelimiter) + target.PathDelimiter + member.ToLowerInvariant() + ".sas7bdat";
            target.TransferFile(path, SourceServer, FileName, GARRETRA.EC.Directory.Model.Server.eTransferMode.Binary);
        }

        /// <summary>
        /// Copies the data set's file from its server to a .sas7bdat file; other file types would need the rows, read
        /// through OLE DB, and are refused.
        /// </summary>
        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            if (!string.Equals(path.fileInfo.Extension, ".sas7bdat", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("\"" + LibrefString + "\" can be saved only as its data set file (.sas7bdat): other file types need its rows, read through OLE DB.");
            }
            SourceServer.GetFile(FileName, path.fileInfo.FullName, GARRETRA.EC.Directory.Model.Server.eTransferMode.Binary);
        }
    }

    /// <summary>An information map in the metadata repository.</summary>
    public class ShortCutToInfoMap : ShortCutToElement
    {
        internal override string Kind { get { return "InfoMap"; } }

        public GARRETRA.Shared.DNADecoder Decoder
        {
            get { return new GARRETRA.Shared.DNADecoder(FileName); }
        }
    }

    /// <summary>A file on a server or on this machine (server "Local").</summary>
    public class ShortCutToFile : ShortCutToElement, IExportable
    {
        internal override string Kind { get { return "File"; } }

        public string HostLocation
        {
            get { return Server; }
        }

        public string FriendlyFilepath
        {
            get { return FileName; }
        }

        /// <summary>Copies the file the item refers to: from its server, or on this machine.</summary>
        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            if (string.Equals(Server, "Local", StringComparison.OrdinalIgnoreCase))
            {
                System.IO.File.Copy(FileName, path.fileInfo.FullName, true);
            }
            else
            {
                SourceServer.GetFile(FileName, path.fileInfo.FullName, GARRETRA.EC.Directory.Model.Server.eTransferMode.Binary);
            }
        }
    }

    /// <summary>An OLAP cube on a server.</summary>
    public class Cube : Element
    {
        internal override string Kind { get { return "Cube"; } }
        public override ElementType Type { get { return ElementType.Cube; } }

        public string Server
        {
            get { return GetProperty("Server", string.Empty); }
        }
    }

    /// <summary>An ODS result (HTML, RTF, PDF, listing or report) a run produced.</summary>
    public class ODSResult : Element, IExportable
    {
        public enum ODSResultTypes
        {
            HTML,
            RTF,
            PDF,
            Listing,
            GARRETRAReport
        }

        internal override string Kind { get { return "Result"; } }
        public override ElementType Type { get { return ElementType.Result; } }

        public ODSResultTypes ResultType
        {
            get { return (ODSResultTypes)Enum.Parse(typeof(ODSResultTypes), GetProperty("ResultType", "HTML")); }
        }

        /// <summary>The file the result is kept in.</summary>
        public string FileName
        {
            get { return GetProperty("FileName", string.Empty); }
        }

        /// <summary>The name of the style the result is shown with; only a style the style finder knows is taken.</summary>
        public string ClientStyleName
        {
            get { return GetProperty("Style", string.Empty); }
            set
            {
                GARRETRA.EG.Controls.StyleEditor.StyleFinder finder = new GARRETRA.EG.Controls.StyleEditor.StyleFinder();
                finder.BuildStyleList();
                SetProperty("Style", finder.FindStyleByName(value).Name);
            }
        }

        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            System.IO.File.Copy(FileName, path.fileInfo.FullName, true);
        }
    }

    /// <summary>
    /// A stored process from the metadata repository, run with the prompt values kept with it. The
    /// project file keeps each prompt as an attribute "Prompt.&lt;name&gt;" (its default value) and the
    /// value last entered for it as "Value.&lt;name&gt;".
    /// </summary>
    public class StoredProcess : Element
    {
        private com.garretra.prompts.PromptValues _promptValues;

        internal override string Kind { get { return "StoredProcess"; } }
        public override ElementType Type { get { return ElementType.StoredProcess; } }

        /// <summary>Raised as a run of the stored process goes on (the job submission raises it).</summary>
        public event SubmitJobEventHandler JobStateChanged;

        internal void OnJobStateChanged(SubmitJobState state)
        {
            SubmitJobEventHandler handler = JobStateChanged;
            if (handler != null)
            {
                handler(this, new SubmitJobEventArgs(state));
            }
        }

        /// <summary>The workspace server the stored process runs on.</summary>
        internal string Server
        {
            get { return GetProperty("Server", string.Empty); }
        }

        /// <summary>The stored process's code (kept as its Text), after a %LET of each prompt's value.</summary>
        internal string GetSubmitString()
        {
            com.garretra.prompts.PromptValues values = (com.garretra.prompts.PromptValues)GetPromptValues();
            com.garretra.prompts.groups.PromptGroup group = (com.garretra.prompts.groups.PromptGroup)values.getPromptGroup();
            System.Text.StringBuilder code = new System.Text.StringBuilder();
            foreach (com.garretra.prompts.definitions.PromptDefinition d in group.getPromptDefinitions())
            {
                object value = values.getPromptValue(d);
                code.AppendLine("%LET " + d.getName() + "=" + Convert.ToString(value ?? d.getDefaultValue(), System.Globalization.CultureInfo.InvariantCulture) + ";");
            }
            return code.Append(GetProperty("Text", string.Empty)).ToString();
        }

        /// <summary>The prompts of the stored process, with the values last entered.</summary>
        public com.garretra.prompts.PromptValuesInterface GetPromptValues()
        {
            if (_promptValues == null)
            {
                com.garretra.prompts.groups.PromptGroup group = new com.garretra.prompts.groups.PromptGroup(Label);
                foreach (System.Collections.Generic.KeyValuePair<string, string> p in Properties)
                {
                    if (p.Key.StartsWith("Prompt.", StringComparison.Ordinal))
                    {
                        group.addPromptDefinition(new com.garretra.prompts.definitions.PromptDefinition(p.Key.Substring(7), p.Value));
                    }
                }
                com.garretra.prompts.PromptValues values = new com.garretra.prompts.PromptValues(group);
                foreach (com.garretra.prompts.definitions.PromptDefinition d in group.getPromptDefinitions())
                {
                    string last = GetProperty("Value." + d.getName(), null);
                    if (last != null)
                    {
                        values.setPromptValue(d, last);
                    }
                }
                _promptValues = values;
            }
            return _promptValues;
        }

        /// <summary>Keeps the values of promptValues as the values last entered (saved with the project).</summary>
        public void SaveLastEnteredValuesOnPromptValueInterface(com.garretra.prompts.PromptValues promptValues)
        {
            com.garretra.prompts.groups.PromptGroup group = (com.garretra.prompts.groups.PromptGroup)promptValues.getPromptGroup();
            foreach (com.garretra.prompts.definitions.PromptDefinition d in group.getPromptDefinitions())
            {
                SetProperty("Value." + d.getName(), Convert.ToString(promptValues.getPromptValue(d), System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Makes promptValues the values the next run uses.</summary>
        public void SetLastEnteredValuesOnPromptValueInterface(com.garretra.prompts.PromptValues promptValues)
        {
            _promptValues = promptValues;
        }
    }
}
