using System;

namespace GARRETRA.EC.Object
{
    /// <summary>A user of the mid-tier as its sessions know it: name, picture, last access and session (empty when offline).</summary>
    public class User
    {
        public string DisplayName { get; internal set; }

        public string Image { get; internal set; }

        public DateTime LastAccess { get; internal set; }

        public string SessionID { get; internal set; }
    }
}
