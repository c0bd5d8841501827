using System.IO;

namespace GARRETRA.Shared.FileSelectionDialogs.Utilities
{
    /// <summary>The file a "save as" writes to.</summary>
    public class SaveAsPath
    {
        public FileInfo fileInfo;

        public SaveAsPath(FileInfo file)
        {
            fileInfo = file;
        }
    }
}
