/*
 * Declares the shared vocabulary of the project model: element and task kinds, exception
 * categories and job states, an event argument and delegate that carry a job state to listeners,
 * an exception that carries its category, and interfaces for exportable and styled elements.
 */
namespace GARRETRA.EG.ProjectElements
{
    /// <summary>The kinds of element a project holds.</summary>
    public enum ElementType
    {
        Unknown,
        Note,
        Code,
        Task,
        Log,
        Container,
        Result,
        DocBuilder,
        Schedule,
        Cube,
        StoredProcess,
        ShortCut,
        /// <summary>
        /// An alias: ShortCutToElement has ShortCut's value (11), so Link follows at 12 rather than
        /// 13, and Enum.ToString of that value may give either name.
        /// </summary>
        ShortCutToElement = ShortCut,
        Link,
        Report,
        ClassicReport,
        OrderList
    }

    /// <summary>The kinds of submitable element (task).</summary>
    public enum TaskType
    {
        /// <summary>
        /// Invalid (0) and Unknown (1) are distinct values, so a default-initialised TaskType is
        /// Invalid, not Unknown.
        /// </summary>
        Invalid,
        Unknown,
        Task,
        FileReferenceDeassignment,
        Library,
        Macro,
        MacroProgram,
        Code,
        Query,
        PublishAction
    }

    public enum ElementExceptionType
    {
        General,
        NotMigrated,
        InvalidServer
    }

    public enum SubmitJobState
    {
        Pending,
        Running,
        Completed,
        Failed
    }

    public class SubmitJobEventArgs : System.EventArgs
    {
        /// <summary>
        /// Set once in the constructor; State only reads it, so the arguments cannot change between
        /// handlers.
        /// </summary>
        private readonly SubmitJobState _state;

        public SubmitJobEventArgs(SubmitJobState state)
        {
            _state = state;
        }

        public SubmitJobState State
        {
            get { return _state; }
        }
    }

    public delegate void SubmitJobEventHandler(object sender, SubmitJobEventArgs args);

    public class ElementException : System.Exception
    {
        private readonly ElementExceptionType _type;

        public ElementException(ElementExceptionType type, string message) : base(message)
        {
            _type = type;
        }

        public ElementExceptionType Type
        {
            get { return _type; }
        }
    }

    /// <summary>An element that can be written to a file of its own.</summary>
    public interface IExportable
    {
        void Export(GARRETRA.Shared.FileSelectionDialogs.Utilities.SaveAsPath path);
    }

    /// <summary>An element whose output refers to a client style.</summary>
    public interface IClientStyleCommands
    {
        bool SupportsClientStyle { get; }
        string StyleReference { get; set; }
    }
}
