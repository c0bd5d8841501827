/*
 * Checks Pool: low-priority requests block once as many as the Directory.WSLowLimit setting are in
 * use while high ones are still served, a returned object goes straight to the waiting request,
 * and an expired idle object is disposed and replaced.
 */
using System;
using System.Threading.Tasks;
using GARRETRA.EC.Utilities;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>
    /// Pooled only records its priority, state and disposal so the test can see what the pool did,
    /// and Expire raises Expired on demand.
    /// </summary>
    public class Pooled : IPoolable
    {
        public ePriority Priority { get; set; }
        public eState Status { get; set; }
        public bool Disposed { get; private set; }
        public event EventHandler<EventArgs> Expired;
        public void Expire() { Expired(this, EventArgs.Empty); }
        public void Dispose() { Disposed = true; }
    }

    public class PoolTests
    {
        [Fact]
        public void PoolLimitsPrioritiesReusesAndDropsExpiredObjects()
        {
            int created = 0;
            var pool = new Pool(p => { created++; return new Pooled(); });
            int lowLimit = int.Parse(SystemSettings.Get("Directory.WSLowLimit"));

            var lows = new IPoolable[lowLimit];
            for (int i = 0; i < lowLimit; i++)
                lows[i] = pool.Get(ePriority.Low);
            Task<IPoolable> waiting = System.Threading.Tasks.Task.Run(() => pool.Get(ePriority.Low));
            // The extra low request is still blocked after 300 ms, while the high one is served at
            // once.
            Assert.False(waiting.Wait(300));
            var high = (Pooled)pool.Get(ePriority.High);
            Assert.Equal(eState.InUse, high.Status);

            pool.Return(lows[0]);
            Assert.True(waiting.Wait(5000));
            Assert.Same(lows[0], waiting.Result);
            // The woken request got lows[0] back instead of a new object, so only lowLimit objects
            // plus the high one were created.
            Assert.Equal(lowLimit + 1, created);

            pool.Return(high);
            Assert.Equal(eState.Idle, high.Status);
            high.Expire();
            Assert.True(high.Disposed);
            var workspace = pool.Get(ePriority.Workspace);
            // The expired object is not handed out again; a new one is created with the requested
            // Workspace priority.
            Assert.NotSame(high, workspace);
            Assert.Equal(ePriority.Workspace, workspace.Priority);
            pool.Dispose();
        }
    }
}
