using GARRETRA.EC.Session;

namespace GARRETRA.EC.Directory.Model
{
    public sealed partial class Broker
    {
        /// <summary>The broker of this session's directory service (the one its LoginWith made), or null before a login.</summary>
        public static Broker Instance
        {
            get
            {
                var service = LocalSession.Instance.GetService("Directory") as DirectoryService;
                return service != null ? service.Broker : null;
            }
        }
    }
}
