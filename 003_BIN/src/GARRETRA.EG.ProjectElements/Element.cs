using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

namespace GARRETRA.EG.ProjectElements
{
    /// <summary>
    /// An item of a project: its identity, its label, the container (process flow) it is in and
    /// the named values the project file keeps for it.
    /// </summary>
    public abstract class Element
    {
        /// <summary>
        /// Ordinal keys: property names are case-sensitive, so "Label" and "label" are different
        /// entries.
        /// </summary>
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>(StringComparer.Ordinal);
        private ProjectCollection _project;
        private string _id;

        /// <summary>The name the project file gives this kind of element.</summary>
        internal abstract string Kind { get; }

        public abstract ElementType Type { get; }

        public string ID
        {
            get { return _id; }
        }

        public string Label
        {
            get { return GetProperty("Label", string.Empty); }
            set { SetProperty("Label", value); }
        }

        public ProjectCollection Project
        {
            get { return _project; }
        }

        public ContainerElement Container
        {
            get
            {
                string id = GetProperty("Container", null);
                // Container is stored as an id. Null when the element is unattached, has no
                // Container value, or the id names something that is not a ContainerElement.
                return (_project == null || id == null) ? null : _project.GetElement(id) as ContainerElement;
            }
        }

        /// <summary>The elements linked to this one, or its container when nothing links to it.</summary>
        public IList<Element> GetParents()
        {
            // Needs the element to be attached to a project.
            return _project.GetParents(this);
        }

        public virtual bool CanSendToMailRecipient
        {
            get { return this is IExportable; }
        }

        /// <summary>
        /// Sends the element, exported to a file named by its label, as the attachment of a mail through Simple MAPI
        /// (showDialog is not offered: the mail goes as it is); a MAPI code other than success is thrown as a MapiException.
        /// </summary>
        public void SendToMailRecipient(string profile, string password, StringCollection toRecipients,
            StringCollection ccRecipients, string subject, string text, bool showDialog)
        {
            // A fresh folder per send, so two sends do not share attachment files. The whole
            // folder is deleted in finally, also when export or sending fails.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "egmail-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                Stubs.Mapi.MapiMessage message = new Stubs.Mapi.MapiMessage();
                message.Subject = subject;
                message.NoteText = text;
                foreach (string to in toRecipients)
                {
                    message.Recipients.Add(new Stubs.Mapi.MapiRecipient(Stubs.Mapi.MapiRecipient.MAPI_TO, to));
                }
                foreach (string cc in ccRecipients)
                {
                    message.Recipients.Add(new Stubs.Mapi.MapiRecipient(Stubs.Mapi.MapiRecipient.MAPI_CC, cc));
                }
                IExportable exportable = this as IExportable;
                if (exportable != null)
                {
                    string name = Label + AttachmentExtension;
                    // The label may hold any text, so characters invalid in file names become '_'.
                    // Example: a Code element labelled "Q1/Q2: sales" is attached as "Q1_Q2_
                    // sales.sas".
                    foreach (char invalid in System.IO.Path.GetInvalidFileNameChars())
                    {
                        name = name.Replace(invalid, '_');
                    }
                    // '/' and '\' are replaced explicitly because the platform's invalid-character
                    // list may lack one of them, and either would make a subfolder.
                    name = name.Replace('/', '_').Replace('\\', '_');
                    // A name made only of dots and spaces (an empty label with no extension, or
                    // "..") is not usable as a file name. A leading '_' makes it one: "" becomes
                    // "_".
                    if (name.Trim('.', ' ').Length == 0)
                    {
                        name = "_" + name;
                    }
                    System.IO.FileInfo file = new System.IO.FileInfo(System.IO.Path.Combine(folder, name));
                    exportable.Export(new GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath(file));
                    message.Files.Add(new KeyValuePair<string, string>(file.FullName, name));
                }
                // Sent while the exported file still exists; the folder is removed only
                // afterwards, in finally.
                int result = Stubs.Mapi.SimpleMapi.MAPISendMail(profile, password, message);
                if (result != GARRETRA.Shared.MapiConstants.SUCCESS_SUCCESS)
                {
                    throw new GARRETRA.Shared.MapiException(result, "Sending \"" + Label + "\" failed with MAPI code " + result + ".");
                }
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The extension of the file the element is mailed as: .log, .sas for code, .srx for a report, .htm for a document,
        /// .egp for a project, or that of the result's or referred file (none when the label ends with it).
        /// </summary>
        private string AttachmentExtension
        {
            get
            {
                if (this is Log)
                {
                    return ".log";
                }
                if (this is ODSResult || this is ShortCutToElement)
                {
                    string extension = System.IO.Path.GetExtension(GetProperty("FileName", string.Empty));
                    // The extension comes from FileName and is not added again when the label
                    // already ends with it (case ignored). So "out.html" is not mailed as
                    // "out.html.html".
                    return Label.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? string.Empty : extension;
                }
                return (this is Code || this is CodeTask) ? ".sas"
                    : this is ReportElement ? ".srx"
                    : this is DocBuilderElement ? ".htm"
                    : this is ProjectCollection ? ".egp" : string.Empty;
            }
        }

        internal IDictionary<string, string> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Until Attach runs, SetProperty marks nothing dirty, Container is null, and GetParents
        /// cannot be used.
        /// </summary>
        internal void Attach(ProjectCollection project, string id)
        {
            _project = project;
            _id = id;
        }

        internal string GetProperty(string name, string defaultValue)
        {
            string value;
            return _properties.TryGetValue(name, out value) ? value : defaultValue;
        }

        internal void SetProperty(string name, string value)
        {
            // old is read before the change, so the project is marked dirty only when the value
            // really differs. Null removes the property, and removing a missing one marks nothing.
            string old = GetProperty(name, null);
            if (value == null)
            {
                _properties.Remove(name);
            }
            else
            {
                _properties[name] = value;
            }
            if (_project != null && old != value)
            {
                _project.MarkDirty();
            }
        }

        internal bool GetBool(string name, bool defaultValue)
        {
            string value = GetProperty(name, null);
            // Values are stored as "true" or "false"; bool.Parse throws FormatException on
            // anything else.
            return value == null ? defaultValue : bool.Parse(value);
        }

        internal void SetBool(string name, bool value)
        {
            SetProperty(name, value ? "true" : "false");
        }

        internal int GetInt(string name, int defaultValue)
        {
            string value = GetProperty(name, null);
            // Invariant culture matches SetInt, so a stored number reads back the same under any
            // current culture.
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        internal void SetInt(string name, int value)
        {
            SetProperty(name, value.ToString(CultureInfo.InvariantCulture));
        }

        internal void WriteText(string fileName, string text)
        {
            // Null text writes an empty file; an existing file is overwritten.
            System.IO.File.WriteAllText(fileName, text ?? string.Empty);
        }
    }

    /// <summary>An element holding text (notes, code, logs).</summary>
    public abstract class TextElement : Element
    {
        public virtual string Text
        {
            get { return GetProperty("Text", string.Empty); }
            set { SetProperty("Text", value); }
        }
    }

    /// <summary>A note on a process flow, attached to the element its Owner names.</summary>
    public class Note : TextElement
    {
        internal override string Kind { get { return "Note"; } }
        public override ElementType Type { get { return ElementType.Note; } }

        internal string OwnerID
        {
            get { return GetProperty("Owner", null); }
        }
    }

    /// <summary>The code a task generated.</summary>
    public class Code : TextElement, IExportable
    {
        internal override string Kind { get { return "Code"; } }
        public override ElementType Type { get { return ElementType.Code; } }

        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            WriteText(path.fileInfo.FullName, Text);
        }
    }

    /// <summary>The log of a run.</summary>
    public class Log : TextElement, IExportable
    {
        internal override string Kind { get { return "Log"; } }
        public override ElementType Type { get { return ElementType.Log; } }

        public string UnformattedText
        {
            get { return Text; }
        }

        public void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path)
        {
            WriteText(path.fileInfo.FullName, UnformattedText);
        }
    }

    /// <summary>A link from one element to another on a process flow.</summary>
    public class Link : Element
    {
        internal override string Kind { get { return "Link"; } }
        public override ElementType Type { get { return ElementType.Link; } }

        public string FromID
        {
            get { return GetProperty("From", null); }
        }

        public string ToID
        {
            get { return GetProperty("To", null); }
        }
    }

    /// <summary>An element and what runs it, in the order a flow runs.</summary>
    public class ProcessObject
    {
        private readonly Element _runnable;

        public ProcessObject(Element runnable)
        {
            _runnable = runnable;
        }

        public Element Runnable
        {
            get { return _runnable; }
        }
    }
}
