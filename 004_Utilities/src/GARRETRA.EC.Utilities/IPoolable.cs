using System;

namespace GARRETRA.EC.Utilities
{
    public enum ePriority
    {
        Low,
        Normal,
        High,
        Temporary,
        Workspace = Normal  // the default pooled workspace request
    }

    /// <summary>
    /// An object kept in a Pool.
    /// </summary>
    public interface IPoolable : IDisposable
    {
        ePriority Priority { get; set; }
        eState Status { get; set; }
        event EventHandler<EventArgs> Expired;
    }
}
