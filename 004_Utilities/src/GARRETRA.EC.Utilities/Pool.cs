/*
 * Hands out reusable IPoolable objects under three levels of admission control. Low callers first
 * take a slot from the low semaphore and Normal callers from the normal one, and every caller then
 * takes a slot from the overall pool semaphore. Idle objects are kept on a stack and reused
 * last-in first-out; when none is idle, the factory creates one. Each Get must be matched by a
 * Return, which puts the object back and releases the same slots using the priority recorded on
 * the object. Idle objects that raise Expired are dropped and disposed, and events report
 * creation, checkout, return and expiry.
 */
namespace GARRETRA.EC.Utilities {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    public class PoolEventArgs : EventArgs {
        public IPoolable PooledObject { get; set; }
    }

    public class Pool : IDisposable {
        private bool m_fDisposed;
        /// <summary>
        /// Caps on objects out at once: m_PoolSize for all callers together, with m_LowLimit and
        /// m_NormalLimit applying to Low and Normal callers in addition.
        /// </summary>
        private int m_PoolSize = Convert.ToInt32(SystemSettings.Get("Directory.WSPoolSize"), CultureInfo.InvariantCulture);
        private int m_LowLimit = Convert.ToInt32(SystemSettings.Get("Directory.WSLowLimit"), CultureInfo.InvariantCulture);
        private int m_NormalLimit = Convert.ToInt32(SystemSettings.Get("Directory.WSNormalLimit"), CultureInfo.InvariantCulture);
        /// <summary>
        /// Counts objects created by the factory minus those dropped on expiry.
        /// </summary>
        private int m_Count;
        private Stack<IPoolable> m_Pool = new Stack<IPoolable>();
        private Semaphore m_LowSem;
        private Semaphore m_NormalSem;
        private Semaphore m_PoolSem;
        private ReaderWriterLockSlim m_PoolLock = new ReaderWriterLockSlim();
        private Func<ePriority, IPoolable> m_Factory;

        /// <summary>
        /// Each semaphore starts full. The DomainUnload handler disposes the pool when the
        /// application domain unloads, even without a Dispose call.
        /// </summary>
        public Pool(Func<ePriority, IPoolable> factory) {
            m_LowSem = new Semaphore(m_LowLimit, m_LowLimit);
            m_NormalSem = new Semaphore(m_NormalLimit, m_NormalLimit);
            m_PoolSem = new Semaphore(m_PoolSize, m_PoolSize);
            m_Factory = factory;
            AppDomain.CurrentDomain.DomainUnload += DomainUnload;
        }

        /// <summary>
        /// From the finalizer only the disposed flag is set; managed members are not touched.
        /// </summary>
        ~Pool() {
            Dispose(false);
        }

        /// <summary>
        /// Low and Normal take their own slot and then jump to the High branch. With a pool size of
        /// 10 and a low limit of 3, at most 3 Low callers hold objects at once, and all callers
        /// together never exceed 10. Every WaitOne blocks with no timeout.
        /// </summary>
        public IPoolable Get(ePriority priority) {
            IPoolable ip;
            switch (priority) {
                case ePriority.Low:
                    m_LowSem.WaitOne();
                    goto case ePriority.High;
                case ePriority.Normal:
                    m_NormalSem.WaitOne();
                    goto case ePriority.High;
                case ePriority.High:
                    m_PoolSem.WaitOne();
                    ip = null;
                    // Only the pop runs under the lock, so other threads can take or return
                    // objects while the factory runs.
                    m_PoolLock.EnterWriteLock();
                    if (m_Pool.Count > 0)
                        ip = m_Pool.Pop();
                    m_PoolLock.ExitWriteLock();

                    if (ip == null) {
                        try {
                            ip = m_Factory(priority);
                        }
                        catch {
                            // A failed creation gives back every slot this call took before
                            // rethrowing, so capacity does not shrink; a High caller holds only
                            // the pool slot.
                            m_PoolSem.Release();
                            switch (priority) {
                                case ePriority.Low:
                                    m_LowSem.Release();
                                    break;
                                case ePriority.Normal:
                                    m_NormalSem.Release();
                                    break;
                            }
                            throw;
                        }

                        ip.Expired += OnExpired;
                        Interlocked.Increment(ref m_Count);
                        if (Created != null)
                            Created(this, new PoolEventArgs() { PooledObject = ip });
                    }

                    ip.Status = eState.InUse;
                    // Return reads this priority to decide which slots to release.
                    ip.Priority = priority;

                    if (InUse != null)
                        InUse(this, new PoolEventArgs() { PooledObject = ip });

                    return ip;
                default:
                    throw new InvalidOperationException("Invalid priority");
            }
        }

        /// <summary>
        /// Acts only on objects idle in the stack; an object that is checked out is left alone.
        /// Stack.CopyTo copies in pop order, so pushing back in that order leaves the remaining
        /// objects reversed. No semaphore or count changes here.
        /// </summary>
        public void Remove(IPoolable pooledObject) {
            try {
                m_PoolLock.EnterWriteLock();

                IPoolable[] temp = new IPoolable[m_Pool.Count];
                m_Pool.CopyTo(temp, 0);
                m_Pool.Clear();

                foreach (IPoolable ip in temp) {
                    if (ip == pooledObject) {
                        ip.Expired -= OnExpired;
                        ip.Dispose();
                    }
                    else
                        m_Pool.Push(ip);
                }
            }
            finally {
                m_PoolLock.ExitWriteLock();
            }
        }

        public void Return(IPoolable pooledObject) {
            if (pooledObject == null)
                throw new ArgumentException("Pooled object cannot be null.", "pooledObject");

            pooledObject.Status = eState.Idle;
            m_PoolLock.EnterWriteLock();
            // The Contains check keeps an object from being stacked twice.
            if (!m_Pool.Contains(pooledObject))
                m_Pool.Push(pooledObject);
            m_PoolLock.ExitWriteLock();

            // The overall slot is released first. Low and Normal release their own slot and then
            // fall through to High, so Returned fires for every priority.
            m_PoolSem.Release();

            switch (pooledObject.Priority) {
                case ePriority.Low:
                    m_LowSem.Release();
                    goto case ePriority.High;
                case ePriority.Normal:
                    m_NormalSem.Release();
                    goto case ePriority.High;
                case ePriority.High:
                    if (Returned != null)
                        Returned(this, new PoolEventArgs() { PooledObject = pooledObject });
                    break;
                default:
                    throw new InvalidOperationException("Invalid priority");
            }
        }

        public event EventHandler<PoolEventArgs> Created;
        public event EventHandler<PoolEventArgs> InUse;
        public event EventHandler<PoolEventArgs> Returned;
        public event EventHandler<PoolEventArgs> Expired;

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeat calls, including the one from DomainUnload, do nothing. Only idle
        /// objects are disposed; checked-out objects are left to their holders.
        /// </summary>
        private void Dispose(bool disposing) {
            if (!m_fDisposed) {
                m_fDisposed = true;
                if (disposing) {
                    ReleasePool();
                    m_LowSem.Close();
                    m_NormalSem.Close();
                    m_PoolSem.Close();
                    m_PoolLock.Dispose();
                }
            }
        }

        private void ReleasePool() {
            try {
                m_PoolLock.EnterWriteLock();

                IPoolable ip;
                while (m_Pool.Count > 0) {
                    ip = m_Pool.Pop();
                    ip.Expired -= OnExpired;
                    ip.Dispose();
                }
            }
            finally {
                m_PoolLock.ExitWriteLock();
            }
        }

        private void DomainUnload(object sender, EventArgs args) {
            Dispose(true);
        }

        private void OnExpired(object sender, EventArgs args) {
            // pooled item has timed out so remove it from the pool
            if (m_fDisposed)
                return;

            // Pops objects until the sender is found, raises Expired, and disposes it. The objects
            // popped before it go onto temp and are pushed back, so the stack keeps its order. If
            // the sender is checked out rather than idle, every object is put back and nothing is
            // disposed.
            Stack<IPoolable> temp = new Stack<IPoolable>();

            try {
                m_PoolLock.EnterWriteLock();
                while (m_Pool.Count > 0) {
                    IPoolable ip = m_Pool.Pop();
                    if (ip == sender) {
                        if (Expired != null)
                            Expired(this, new PoolEventArgs() { PooledObject = ip });
                        ip.Expired -= OnExpired;
                        ip.Dispose();
                        Interlocked.Decrement(ref m_Count);
                        break;
                    }
                    temp.Push(ip);
                }

                while (temp.Count > 0)
                    m_Pool.Push(temp.Pop());
            }
            finally {
                m_PoolLock.ExitWriteLock();
            }
        }
    }
}
