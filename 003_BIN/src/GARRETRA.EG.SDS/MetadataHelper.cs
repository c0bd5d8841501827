/*
 * Thin static entry points over the ConfigurationManager singleton. One records which profile is
 * active; the other connects whichever profile is active, and skips the connect when that profile
 * is already connected.
 */
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EG.SDS.Configuration;

namespace GARRETRA.EG.SDS
{
    /// <summary>Chooses and connects the active metadata profile.</summary>
    public static class MetadataHelper
    {
        public static void SetActiveProvider(Provider provider)
        {
            ConfigurationManager.Instance.ActiveProvider = provider;
        }

        /// <summary>Connects the active profile.</summary>
        public static void ConnectToProvider()
        {
            Provider provider = ConfigurationManager.Instance.ActiveProvider;
            if (!provider.IsConnected)
            {
                provider.Connect();
            }
        }
    }
}
