// Stand-in for the SAS IOM type library (namespace GARRETRA): a workspace on a SAS engine.
// It is a plain stand-in of the engine, not the engine: it runs no SAS, it only lets the client
// code's server paths run. Its language service lists what is submitted in the log, its file
// service works on the local file system and its data service maps librefs to local folders.
// Parts of the code base that need more of the IOM add to it here.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GARRETRA
{
    /// <summary>A session on the engine.</summary>
    public interface IWorkspace
    {
        /// <summary>Identifies this workspace among all workspaces of the engine.</summary>
        string UniqueIdentifier { get; }

        /// <summary>The utility services of the workspace.</summary>
        IUtilities Utilities { get; }

        /// <summary>Runs submitted code and hands back its log.</summary>
        ILanguageService LanguageService { get; }

        /// <summary>Assigns and deassigns librefs.</summary>
        DataService DataService { get; }

        /// <summary>Filerefs and the server's file system.</summary>
        IFileService FileService { get; }

        /// <summary>Ends the session; its filerefs and librefs go, temporary files are deleted.</summary>
        void Close();
    }

    /// <summary>The utility services of a workspace.</summary>
    public interface IUtilities
    {
        IFormatService FormatService { get; }
    }

    /// <summary>The stand-in workspace.</summary>
    public class Workspace : IWorkspace
    {
        /// <summary>HRESULT of a call on a closed workspace: the object has disconnected from its clients.</summary>
        internal const int c_Disconnected = unchecked((int)0x80010108);

        private readonly string _id = Guid.NewGuid().ToString("D").ToUpperInvariant();
        private readonly Utilities _utilities = new Utilities();
        private readonly LanguageServiceImpl _languageService;
        private readonly DataServiceImpl _dataService;
        private readonly FileServiceImpl _fileService;
        private string _workFolder;
        private bool _closed;

        public Workspace()
        {
            _languageService = new LanguageServiceImpl(this);
            _dataService = new DataServiceImpl(this);
            _fileService = new FileServiceImpl(this);
        }

        public string UniqueIdentifier
        {
            get { return _id; }
        }

        public IUtilities Utilities
        {
            get { return _utilities; }
        }

        public ILanguageService LanguageService
        {
            get { CheckOpen(); return _languageService; }
        }

        public DataService DataService
        {
            get { CheckOpen(); return _dataService; }
        }

        public IFileService FileService
        {
            get { CheckOpen(); return _fileService; }
        }

        public void Close()
        {
            if (_closed)
                return;
            _fileService.DeassignAll();
            _dataService.DeassignAll();
            _closed = true;
            if (_workFolder != null && Directory.Exists(_workFolder))
                Directory.Delete(_workFolder, true);
        }

        /// <summary>The workspace's own folder for temporary files (made when first needed).</summary>
        internal string WorkFolder
        {
            get
            {
                if (_workFolder == null)
                {
                    _workFolder = Path.Combine(Path.GetTempPath(), "garretra-work-" + _id);
                    Directory.CreateDirectory(_workFolder);
                    // A session the client never closes ends with the client's process, and its folder with it.
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => Close();
                }
                return _workFolder;
            }
        }

        internal void CheckOpen()
        {
            if (_closed)
                throw new COMException("The object invoked has disconnected from its clients.", c_Disconnected);
        }
    }

    /// <summary>The stand-in utility services.</summary>
    public class Utilities : IUtilities
    {
        private readonly FormatService _formatService = new FormatService();

        public IFormatService FormatService
        {
            get { return _formatService; }
        }
    }
}
