// Stand-in for the SAS IOM data service (namespace GARRETRA): DataService/IDataService and ILibref.
// A libref names an existing local folder; nothing reads SAS data sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace GARRETRA
{
    /// <summary>A library assigned in a workspace.</summary>
    public interface ILibref
    {
        /// <summary>True if the library may not be written.</summary>
        bool IsReadOnly { get; }
    }

    /// <summary>Assigns and deassigns librefs.</summary>
    public interface IDataService
    {
        /// <summary>Assigns name to the folder physicalName with the engine (empty: the default engine) and libname options.</summary>
        ILibref AssignLibref(string name, string engine, string physicalName, string options);

        /// <summary>Deassigns a libref.</summary>
        void DeassignLibref(string name);
    }

    /// <summary>The data service of a workspace.</summary>
    public interface DataService : IDataService
    {
    }

    internal sealed class DataServiceImpl : DataService
    {
        private readonly Workspace m_Workspace;
        private readonly Dictionary<string, Libref> m_Librefs = new Dictionary<string, Libref>(StringComparer.OrdinalIgnoreCase);

        internal DataServiceImpl(Workspace workspace)
        {
            m_Workspace = workspace;
        }

        public ILibref AssignLibref(string name, string engine, string physicalName, string options)
        {
            m_Workspace.CheckOpen();
            if (String.IsNullOrEmpty(name))
                throw new COMException("A libref name is required.", unchecked((int)0x80070057));
            if (String.IsNullOrEmpty(physicalName) || !Directory.Exists(physicalName))
                throw new COMException(String.Format("Library {0} does not exist: {1}", name.ToUpperInvariant(), physicalName), unchecked((int)0x80004005));
            bool readOnly = (options ?? String.Empty).ToUpperInvariant().Replace(" ", "").Contains("ACCESS=READONLY")
                || (new DirectoryInfo(physicalName).Attributes & FileAttributes.ReadOnly) != 0;
            var libref = new Libref(readOnly);
            lock (m_Librefs)
                m_Librefs[name] = libref;
            return libref;
        }

        public void DeassignLibref(string name)
        {
            m_Workspace.CheckOpen();
            lock (m_Librefs)
            {
                if (name == null || !m_Librefs.Remove(name))
                    throw new COMException(String.Format("Libref {0} is not assigned.", name), unchecked((int)0x80004005));
            }
        }

        internal void DeassignAll()
        {
            lock (m_Librefs)
                m_Librefs.Clear();
        }

        private sealed class Libref : ILibref
        {
            private readonly bool m_ReadOnly;

            internal Libref(bool readOnly)
            {
                m_ReadOnly = readOnly;
            }

            public bool IsReadOnly
            {
                get { return m_ReadOnly; }
            }
        }
    }
}
