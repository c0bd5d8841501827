// Stand-in for the SAS IOM type library (namespace GARRETRA): a workspace on a SAS engine.
// It is a plain stand-in of the engine, not the engine: it runs no SAS, it only lets the client
// code's server paths run. Parts of the code base that need more of the IOM add to it here.
using System;

namespace GARRETRA
{
    /// <summary>A session on the engine.</summary>
    public interface IWorkspace
    {
        /// <summary>Identifies this workspace among all workspaces of the engine.</summary>
        string UniqueIdentifier { get; }

        /// <summary>The utility services of the workspace.</summary>
        IUtilities Utilities { get; }
    }

    /// <summary>The utility services of a workspace.</summary>
    public interface IUtilities
    {
        IFormatService FormatService { get; }
    }

    /// <summary>The stand-in workspace.</summary>
    public class Workspace : IWorkspace
    {
        private readonly string _id = Guid.NewGuid().ToString("D").ToUpperInvariant();
        private readonly Utilities _utilities = new Utilities();

        public string UniqueIdentifier
        {
            get { return _id; }
        }

        public IUtilities Utilities
        {
            get { return _utilities; }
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
