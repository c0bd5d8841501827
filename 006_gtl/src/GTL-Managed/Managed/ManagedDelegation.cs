/*
 * Lets native code call back into two managed methods, GetStateForUrlCallbackNative and
 * SaveStateForUrlCallbackNative. The constructor wraps each method in a delegate and holds a
 * GCHandle to each one, so the garbage collector keeps them alive while native code may call them.
 * It then passes a 16-byte native block and both delegates to Module1.lse. The result is stored as
 * m_Callback, which GetNativeToManagedDelegation returns to callers. Dispose, or forceCleanup,
 * gives that pointer to Module1.lsf and Module1.delete and then sets it to null.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using GTL_Managed_Windows_Interfaces;

namespace GTL
{
    public partial class ManagedDelegation :IDisposable
    {
        private IClientResourceManagerServices m_services;
        private unsafe NativeToManagedDelegation* m_Callback;
        private GetStateForUrlCallbackDelegate getStateDelegate;
        private SaveStateForUrlCallbackDelegate saveStateDelegate;
        private GCHandle getStateDelegateHandle;
        private GCHandle saveStateDelegateHandle;

        public unsafe ManagedDelegation(IClientResourceManagerServices services) {
            m_services = services;
            getStateDelegate = new GetStateForUrlCallbackDelegate(GetStateForUrlCallbackNative);
            saveStateDelegate = new SaveStateForUrlCallbackDelegate(SaveStateForUrlCallbackNative);
            // GCHandle.Alloc keeps each delegate reachable even when only native code still refers
            // to it.
            getStateDelegateHandle = GCHandle.Alloc(getStateDelegate);
            saveStateDelegateHandle = GCHandle.Alloc(saveStateDelegate);


            // If this allocation returns null, m_Callback stays null and construction still
            // completes normally.
            NativeToManagedDelegation* callback = (NativeToManagedDelegation*)Module1.@new(16);
            bool constructed = false;
            try {
                if (callback != null) {
                    m_Callback = Module1.lse(callback, getStateDelegate, saveStateDelegate);
                }
                constructed = true;
            }
            finally {
                // Reached only when Module1.lse throws, so the raw block is freed instead of
                // leaking.
                if (!constructed) {
                    Module1.delete(callback);
                }
            }
        }

        private unsafe void forceCleanup() {
            // Resetting the pointer to null below makes a second call do nothing.
            if (m_Callback != null) {
                Module1.lsf(m_Callback);
                Module1.delete(m_Callback);
                m_Callback = null;
            }
        }

        /// <summary>
        /// Returns null after Dispose, or when the native allocation failed.
        /// </summary>
        public unsafe NativeToManagedDelegation* GetNativeToManagedDelegation() {
            return m_Callback;
        }

        #region Dispose Logic

        /// <summary>
        /// Override this if you need to add additional cleanup.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (m_Callback != null)
                {
                    Module1.lsf(m_Callback);
                    Module1.delete(m_Callback);
                    m_Callback = null;
                }
            }
            else
            {
                forceCleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            // Prevent garbage collector from calling Finalize
            // since we have already done the cleanup
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
