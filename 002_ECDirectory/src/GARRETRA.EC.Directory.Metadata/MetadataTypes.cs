using System.Collections.ObjectModel;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Kinds of MetadataException.
    /// </summary>
    public enum eErrorCode
    {
        XMLParse,
        NoProvider,
        Connection,
        Authentication,
        ObjectNotSupported,
        FolderNotEmpty,
        UserCancel,
        UserNotDefined,
        CorruptMetadata,
        ProviderCall
    }

    /// <summary>
    /// Commands of the provider's metadata trace.
    /// </summary>
    public enum eTraceCmd { None, Start, Stop, Clear }

    /// <summary>
    /// Asks the application for credentials; the handler fills in or cancels the event arguments.
    /// </summary>
    public delegate void CredentialsDelegate(object sender, ref CredentialsEventArgs e);

    /// <summary>
    /// Metadata objects of a provider as OMSObject trees: query with templates, add, update and delete.
    /// </summary>
    public interface IOMSObject
    {
        Collection<OMSObject> GetObjects(string className, string options);
        OMSObject GetObject(string className, string id, string miniTemplate, string options);
        string AddObject(string inXML, string options);
        string AddObject(string repID, string inXML, string options);
        void UpdateObject(OMSObject oldObject, string inXML, string options);
        void DeleteObject(string className, string id, string options);
    }
}
