// Stand-in for the SAS IOM file service (namespace GARRETRA): IFileService, IFileref, IFileInfo, ITextStream,
// IBinaryStream and their enums. It works on the local file system under the paths it is given: filerefs
// name real files (TEMP ones live in the workspace's own folder), streams read and write them, and
// DeleteFile, RenameFile, MakeDirectory and ListFiles act on real files and folders.
// Text files hold one record per line (ended by the local line end); a text stream joins records with its Separator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace GARRETRA
{
    /// <summary>How a stream opens its file.</summary>
    public enum StreamOpenMode
    {
        StreamOpenModeForReading = 0,
        StreamOpenModeForWriting = 1,
    }

    /// <summary>What ListFiles lists.</summary>
    public enum FileServiceListFilesMode
    {
        /// <summary>Everything in the folder.</summary>
        fileServiceListAll = 0,
        /// <summary>The folder itself (as ".") and everything in it.</summary>
        fileServiceListEntryAndSubEntries = 1,
        /// <summary>Everything but load modules (the local file system has none).</summary>
        fileServiceRestrictLoads = 2,
    }

    /// <summary>The kind of a listed entry.</summary>
    public enum FileServiceTypeCategory
    {
        fileServiceFile = 0,
        fileServicePhysicalFolder = 1,
        /// <summary>A partitioned data set (MVS); the local file system has none.</summary>
        fileServicePartitionedData = 2,
    }

    /// <summary>Reads or writes a file as text records.</summary>
    public interface ITextStream
    {
        /// <summary>The text that ends each record read and separates the records written.</summary>
        string Separator { get; set; }

        /// <summary>Reads whole records (each followed by the Separator) up to numChars characters; empty at the end.</summary>
        string Read(int numChars);

        /// <summary>Writes text as records: it is split at the Separator, and its end ends the last record.</summary>
        void Write(string text);

        void Close();
    }

    /// <summary>Reads or writes a file as bytes.</summary>
    public interface IBinaryStream
    {
        /// <summary>Reads up to numBytes bytes (byte[]); none at the end.</summary>
        void Read(int numBytes, out Array bytes);

        /// <summary>Writes the bytes (byte[]).</summary>
        void Write(Array bytes);

        void Close();
    }

    /// <summary>A fileref: a name for a file.</summary>
    public interface IFileref
    {
        /// <summary>Opens the file as text; bufferSize is the record buffer the engine uses.</summary>
        ITextStream OpenTextStream(StreamOpenMode openMode, int bufferSize);

        IBinaryStream OpenBinaryStream(StreamOpenMode openMode);
    }

    /// <summary>Information on the file of a fileref.</summary>
    public interface IFileInfo
    {
        /// <summary>Size of the file in bytes.</summary>
        long Filesize { get; }
    }

    /// <summary>Filerefs and the server's file system.</summary>
    public interface IFileService
    {
        /// <summary>
        /// Assigns a fileref to path with engine "DISK" (or empty), or to a new temporary file with "TEMP"; an empty name
        /// gets a generated one. assignedName is the fileref's name.
        /// </summary>
        IFileref AssignFileref(string name, string engine, string path, string options, out string assignedName);

        /// <summary>Deassigns a fileref; the file of a TEMP fileref is deleted.</summary>
        void DeassignFileref(string name);

        /// <summary>The fileref of that name and the path of its file.</summary>
        IFileref FindFileref(string name, out string path);

        /// <summary>Deletes a file or an empty folder.</summary>
        void DeleteFile(string path);

        /// <summary>Renames (moves) a file or folder.</summary>
        void RenameFile(string oldPath, string newPath);

        /// <summary>Makes the folder name in parentPath and returns its path.</summary>
        string MakeDirectory(string parentPath, string name);

        /// <summary>
        /// Lists a folder ("." the current folder, "$" the root of it). attributeFilter (bool[6]) says which of names,
        /// typeNames, typeCategories, sizes, modTimes and engines to fill; the others come back empty. directoryPath is
        /// the full path of the folder listed. Arrays: string[], string[], FileServiceTypeCategory[], long[], DateTime[], string[].
        /// </summary>
        void ListFiles(string directoryName, FileServiceListFilesMode listFilesMode, ref Array attributeFilter, out string directoryPath,
            out Array names, out Array typeNames, out Array typeCategories, out Array sizes, out Array modTimes, out Array engines);
    }

    internal sealed class FileServiceImpl : IFileService
    {
        private readonly Workspace m_Workspace;
        private readonly Dictionary<string, Fileref> m_Filerefs = new Dictionary<string, Fileref>(StringComparer.OrdinalIgnoreCase);
        private int m_Generated;

        internal FileServiceImpl(Workspace workspace)
        {
            m_Workspace = workspace;
        }

        public IFileref AssignFileref(string name, string engine, string path, string options, out string assignedName)
        {
            m_Workspace.CheckOpen();
            bool temp = String.Equals(engine, "TEMP", StringComparison.OrdinalIgnoreCase);
            if (!temp && !String.IsNullOrEmpty(engine) && !String.Equals(engine, "DISK", StringComparison.OrdinalIgnoreCase))
                throw new COMException("Unknown fileref engine: " + engine, unchecked((int)0x80004005));
            if (!temp && String.IsNullOrEmpty(path))
                throw new COMException("A path is required for a DISK fileref.", unchecked((int)0x80070057));
            lock (m_Filerefs)
            {
                if (String.IsNullOrEmpty(name))
                {
                    do
                        name = String.Format(CultureInfo.InvariantCulture, "#LN{0:D5}", ++m_Generated);
                    while (m_Filerefs.ContainsKey(name));
                }
                name = name.ToUpperInvariant();
                if (temp)
                    path = Path.Combine(m_Workspace.WorkFolder, name + ".dat");
                var fileref = new Fileref(m_Workspace, Path.GetFullPath(path), temp);
                m_Filerefs[name] = fileref;
                assignedName = name;
                return fileref;
            }
        }

        public void DeassignFileref(string name)
        {
            m_Workspace.CheckOpen();
            Fileref fileref;
            lock (m_Filerefs)
            {
                if (name == null || !m_Filerefs.TryGetValue(name, out fileref))
                    throw new COMException(String.Format("Fileref {0} is not assigned.", name), unchecked((int)0x80004005));
                m_Filerefs.Remove(name);
            }
            fileref.Release();
        }

        public IFileref FindFileref(string name, out string path)
        {
            m_Workspace.CheckOpen();
            Fileref fileref;
            lock (m_Filerefs)
            {
                if (name == null || !m_Filerefs.TryGetValue(name, out fileref))
                    throw new COMException(String.Format("Fileref {0} is not assigned.", name), unchecked((int)0x80004005));
            }
            path = fileref.Path;
            return fileref;
        }

        public void DeleteFile(string path)
        {
            m_Workspace.CheckOpen();
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                else if (Directory.Exists(path))
                    Directory.Delete(path, false);
                else
                    throw new FileNotFoundException("Not found: " + path, path);
            }
            catch (Exception e) when (!(e is COMException))
            {
                throw Fail(e);
            }
        }

        public void RenameFile(string oldPath, string newPath)
        {
            m_Workspace.CheckOpen();
            try
            {
                if (File.Exists(oldPath))
                    File.Move(oldPath, newPath);
                else if (Directory.Exists(oldPath))
                    Directory.Move(oldPath, newPath);
                else
                    throw new FileNotFoundException("Not found: " + oldPath, oldPath);
            }
            catch (Exception e) when (!(e is COMException))
            {
                throw Fail(e);
            }
        }

        public string MakeDirectory(string parentPath, string name)
        {
            m_Workspace.CheckOpen();
            try
            {
                if (!Directory.Exists(parentPath))
                    throw new DirectoryNotFoundException("Not found: " + parentPath);
                string path = Path.Combine(parentPath, name);
                if (Directory.Exists(path) || File.Exists(path))
                    throw new IOException("Already exists: " + path);
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception e) when (!(e is COMException))
            {
                throw Fail(e);
            }
        }

        public void ListFiles(string directoryName, FileServiceListFilesMode listFilesMode, ref Array attributeFilter, out string directoryPath,
            out Array names, out Array typeNames, out Array typeCategories, out Array sizes, out Array modTimes, out Array engines)
        {
            m_Workspace.CheckOpen();
            string current = Environment.CurrentDirectory;
            string folder = directoryName == "." ? current : directoryName == "$" ? Path.GetPathRoot(current) : directoryName;
            DirectoryInfo dir;
            List<FileSystemInfo> entries;
            try
            {
                dir = new DirectoryInfo(folder);
                if (!dir.Exists)
                    throw new DirectoryNotFoundException("Not found: " + directoryName);
                entries = dir.GetFileSystemInfos().OrderBy(e => e.Name, StringComparer.Ordinal).ToList();
            }
            catch (Exception e) when (!(e is COMException))
            {
                throw Fail(e);
            }
            var listed = entries.Select(e => new KeyValuePair<string, FileSystemInfo>(e.Name, e)).ToList();
            if (listFilesMode == FileServiceListFilesMode.fileServiceListEntryAndSubEntries)
                listed.Insert(0, new KeyValuePair<string, FileSystemInfo>(".", dir));

            directoryPath = dir.FullName;
            names = Wanted(attributeFilter, 0) ? listed.Select(e => e.Key).ToArray() : new string[0];
            typeNames = Wanted(attributeFilter, 1) ? listed.Select(e => e.Value is DirectoryInfo ? "Directory" : "File").ToArray() : new string[0];
            typeCategories = Wanted(attributeFilter, 2)
                ? listed.Select(e => e.Value is DirectoryInfo ? FileServiceTypeCategory.fileServicePhysicalFolder : FileServiceTypeCategory.fileServiceFile).ToArray()
                : new FileServiceTypeCategory[0];
            sizes = Wanted(attributeFilter, 3) ? listed.Select(e => e.Value is FileInfo ? ((FileInfo)e.Value).Length : 0L).ToArray() : new long[0];
            modTimes = Wanted(attributeFilter, 4) ? listed.Select(e => e.Value.LastWriteTime).ToArray() : new DateTime[0];
            engines = Wanted(attributeFilter, 5) ? listed.Select(e => String.Empty).ToArray() : new string[0];
        }

        internal void DeassignAll()
        {
            List<Fileref> all;
            lock (m_Filerefs)
            {
                all = m_Filerefs.Values.ToList();
                m_Filerefs.Clear();
            }
            foreach (Fileref fileref in all)
                fileref.Release();
        }

        private static bool Wanted(Array filter, int column)
        {
            return filter == null || filter.Length <= column || Convert.ToBoolean(filter.GetValue(column), CultureInfo.InvariantCulture);
        }

        internal static COMException Fail(Exception e)
        {
            return new COMException(e.Message, e.HResult < 0 ? e.HResult : unchecked((int)0x80004005));
        }
    }

    internal sealed class Fileref : IFileref, IFileInfo
    {
        private readonly Workspace m_Workspace;
        private readonly bool m_Temp;

        internal Fileref(Workspace workspace, string path, bool temp)
        {
            m_Workspace = workspace;
            Path = path;
            m_Temp = temp;
        }

        internal string Path { get; private set; }

        public long Filesize
        {
            get
            {
                m_Workspace.CheckOpen();
                try
                {
                    return new FileInfo(Path).Length;
                }
                catch (Exception e)
                {
                    throw FileServiceImpl.Fail(e);
                }
            }
        }

        public ITextStream OpenTextStream(StreamOpenMode openMode, int bufferSize)
        {
            m_Workspace.CheckOpen();
            try
            {
                return new TextStream(Path, openMode);
            }
            catch (Exception e)
            {
                throw FileServiceImpl.Fail(e);
            }
        }

        public IBinaryStream OpenBinaryStream(StreamOpenMode openMode)
        {
            m_Workspace.CheckOpen();
            try
            {
                return new BinaryStream(Path, openMode);
            }
            catch (Exception e)
            {
                throw FileServiceImpl.Fail(e);
            }
        }

        /// <summary>The fileref is deassigned: a temporary file goes with it.</summary>
        internal void Release()
        {
            if (m_Temp && File.Exists(Path))
                File.Delete(Path);
        }
    }

    internal sealed class TextStream : ITextStream
    {
        private static readonly Encoding s_Encoding = new UTF8Encoding(false);
        private readonly List<string> m_Records;
        private readonly StreamWriter m_Writer;
        private int m_Next;
        private string m_Pending;

        internal TextStream(string path, StreamOpenMode openMode)
        {
            Separator = Environment.NewLine;
            if (openMode == StreamOpenMode.StreamOpenModeForReading)
            {
                string text = File.ReadAllText(path, s_Encoding);
                m_Records = text.Replace("\r\n", "\n").Split('\n').ToList();
                if (m_Records[m_Records.Count - 1].Length == 0)
                    m_Records.RemoveAt(m_Records.Count - 1);    // the line end of the last record opens no record
            }
            else
            {
                m_Writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write), s_Encoding);
            }
        }

        public string Separator { get; set; }

        public string Read(int numChars)
        {
            if (m_Records == null)
                throw new COMException("The stream is not open for reading.", unchecked((int)0x80004005));
            var text = new StringBuilder();
            while (true)
            {
                if (m_Pending == null)
                {
                    if (m_Next >= m_Records.Count)
                        break;
                    m_Pending = m_Records[m_Next++] + Separator;
                }
                if (text.Length + m_Pending.Length <= numChars)
                {
                    text.Append(m_Pending);
                    m_Pending = null;
                }
                else
                {
                    if (text.Length == 0 && numChars > 0)
                    {   // a record longer than asked for comes in parts
                        text.Append(m_Pending, 0, numChars);
                        m_Pending = m_Pending.Substring(numChars);
                    }
                    break;
                }
            }
            return text.ToString();
        }

        public void Write(string text)
        {
            if (m_Writer == null)
                throw new COMException("The stream is not open for writing.", unchecked((int)0x80004005));
            text = text ?? String.Empty;
            string separator = String.IsNullOrEmpty(Separator) ? Environment.NewLine : Separator;
            if (text.EndsWith(separator, StringComparison.Ordinal))
                text = text.Substring(0, text.Length - separator.Length);
            foreach (string record in text.Split(new[] { separator }, StringSplitOptions.None))
            {
                m_Writer.Write(record);
                m_Writer.Write(Environment.NewLine);
            }
        }

        public void Close()
        {
            if (m_Writer != null)
                m_Writer.Dispose();
        }
    }

    internal sealed class BinaryStream : IBinaryStream
    {
        private readonly FileStream m_Stream;

        internal BinaryStream(string path, StreamOpenMode openMode)
        {
            m_Stream = openMode == StreamOpenMode.StreamOpenModeForReading
                ? new FileStream(path, FileMode.Open, FileAccess.Read)
                : new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public void Read(int numBytes, out Array bytes)
        {
            var buffer = new byte[Math.Max(0, numBytes)];
            int total = 0, n;
            while (total < buffer.Length && (n = m_Stream.Read(buffer, total, buffer.Length - total)) > 0)
                total += n;
            Array.Resize(ref buffer, total);
            bytes = buffer;
        }

        public void Write(Array bytes)
        {
            byte[] data = bytes as byte[] ?? bytes.Cast<object>().Select(b => Convert.ToByte(b, CultureInfo.InvariantCulture)).ToArray();
            m_Stream.Write(data, 0, data.Length);
        }

        public void Close()
        {
            m_Stream.Dispose();
        }
    }
}
