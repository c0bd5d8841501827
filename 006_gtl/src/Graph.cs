/*
 * Implements disposal for the Graph wrapper, which holds a native GraphHolder pointer. Both
 * Dispose paths end in the same Cleanup call, so the disposing flag does not change what is
 * released, and the public Dispose then suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace GTL
{
    public unsafe partial class Graph : GTL_Managed_Windows_Interfaces.IGTLGraph, IDisposable
    {
        private GraphHolder* pGraphHolder;

        #region Dispose pattern implementation, All handles cleaned up automatically in one spot

        #region IDisposable Members

        ///<summary>
        /// Dispose of this object
        ///</summary>
        [HandleProcessCorruptedStateExceptions]
	    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
            if (disposing) {
                DisposeManagedResources();
            } else {
                DisposeUnmanagedResources();
            }
        }

        /// <summary>
        /// Disposes all of the outstanding resources held by this object.
        /// </summary>
        public void  Dispose()
        {
            Dispose(true);
            // Finalization is suppressed only after Cleanup has run through Dispose(true).
            GC.SuppressFinalize(this);
        }

        #endregion

        private void DisposeManagedResources() { Cleanup(); }
        private void DisposeUnmanagedResources() { Cleanup(); }

        #endregion
    }
}
