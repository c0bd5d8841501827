using System.Reflection;

using log4net;

using GARRETRA.EC.Directory.Metadata.Utilities;
using GARRETRA.EC.Utilities.Misc;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// This class provides a null object implementation of the Provider,
    /// which is the base class for all Providers supported in Metadata.
    /// As such, it acts as a facility provided to the MetadataDirectory
    /// consumer to connect to a null Provider instead of an implementation.
    /// For instance, in scenarios where the consumer wants to return the
    /// object instance without connecting to a Provider, and yet, returning
    /// an object is the valid behavior. In such cases, the consumer will
    /// retrieve a MetadataDirectory Null Provider object, and then set the
    /// MetadataDirectory instance as the parent of the returned object.
    /// Behind the scenes, MetadataDirectory will detect the object belongs
    /// to a null Provider (all of the MetadataDirectory operations will
    /// automatically detect that a connection is not required), whereas
    /// consumer's will attempt connecting to a network target.
    /// </summary>
    public class NullProvider : Provider
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        internal NullProvider() : base()
        {
            m_ProviderName = "Null Provider";
        }

        public override void Connect()
        {
            s_Logger.Info("No current connection to a profile. Metadata will "
                + "not be available");
            m_Connection = new object();
            FireProviderConnected();
        }

        public override string DisplayName { get { return m_ProviderName; } }
    }
}
