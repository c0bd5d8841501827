using System;
using System.Collections.ObjectModel;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// Store holding the content of metadata objects (project files, documents), addressed by SBIP.
    /// </summary>
    public interface IContentService
    {
        void RenameFolder(String sbip, String newName);
        void RenameItem(String sbip, String newName);
        void DeleteFolder(String sbip);
        void DeleteItem(String sbip);
        void CreateOrUpdateItem(String sbip, String contentPath);
        void DownloadItemToPath(String sbip, String destPath);
        ReadOnlyCollection<String> FolderContents(String sbip, eContentType typesToInclude);
    }

    /// <summary>
    /// Which entries <see cref="IContentService.FolderContents"/> lists.
    /// </summary>
    public enum eContentType
    {
        Files,
        Folders,
        Both
    }

    /// <summary>
    /// The content store the setting "Directory.ContentService" chooses.
    /// </summary>
    public enum eContentService
    {
        WIP,
        DAV,
        File,
        OptionalLocalFiles
    }
}
