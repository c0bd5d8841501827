/*
 * Wraps one native object pointer and releases it through a fixed two-step sequence:
 * DestroyPointerBase on the object viewed as NativeLayout77, then delete on the raw memory.
 * Dispose(true), Reset and the private release helpers each run that sequence when the field is
 * non-null and then clear or replace the field. op_PointerDereference hands out the raw pointer
 * while ownership stays here. The trailing namespace declares LayoutEngineWrapper, which has only
 * an empty default constructor.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

public unsafe class NativeOwner : IDisposable
{
    /// <summary>
    /// The owned native pointer; null means nothing is held, and each release path checks for null
    /// before destroying.
    /// </summary>
    private StandardTr1.NativeObject* _ptr;

    #region Dispose pattern implementation, All handles cleaned up automatically in one spot

    #region IDisposable Members

    /// <summary>
    /// Dispose of this object
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            {
                StandardTr1.NativeObject* pointerToRelease = this._ptr;
                if (pointerToRelease != null)
                {
                    // The destroy call runs before delete, so the object is torn down while its
                    // memory is still allocated.
                    Module1.DestroyPointerBase((StandardTr1.NativeLayout77*)pointerToRelease);
                    Module1.delete((void*)pointerToRelease);
                }
                // Clearing the field makes a repeated Dispose(true) skip the release instead of
                // freeing the same memory twice.
                this._ptr = null;
            }
        }
        else
        {
            // On the non-disposing path the pointer is still released, through the helper that
            // runs the same destroy-then-delete pair.
            this.DisposeUnmanagedResources();
        }
    }

    /// <summary>
    /// Disposes all of the outstanding resources held by this object.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Takes ownership of the given native pointer.
    /// </summary>
    public NativeOwner(StandardTr1.NativeObject* ptr)
        : base()
    {
        // Takes ownership: this object will later destroy and delete ptr, so the caller must not
        // free it.
        this._ptr = ptr;
    }

    #endregion

    private void DisposeManagedResources()
    {
        {
            if (_ptr != null)
            {
                StandardTr1.NativeObject* pointerToReleaseBase = _ptr;
                Module1.DestroyPointerBase((StandardTr1.NativeLayout77*)pointerToReleaseBase);
                Module1.delete((void*)pointerToReleaseBase);
            }
            _ptr = null;
        }
    }

    private void DisposeUnmanagedResources()
    {
        {
            if (_ptr != null)
            {
                StandardTr1.NativeObject* pointerToReleaseBase = _ptr;
                Module1.DestroyPointerBase((StandardTr1.NativeLayout77*)pointerToReleaseBase);
                Module1.delete((void*)pointerToReleaseBase);
            }
            _ptr = null;
        }
    }
    #endregion

    #region Get ref-counted pointer

    /// <summary>
    /// Returns the held pointer unchanged, possibly null; the owner keeps it, so the result must
    /// not be used after Dispose or Reset.
    /// </summary>
    public StandardTr1.NativeObject* op_PointerDereference()
    {
        return _ptr;
    }
    #endregion

    #region Reset

    /// <summary>
    /// Releases whatever is currently held, then adopts ptr, which may be null, as the new owned
    /// pointer.
    /// </summary>
    public void Reset(StandardTr1.NativeObject* ptr)
    {
        StandardTr1.NativeObject* pointerToRelease = _ptr;
        if (pointerToRelease != null)
        {
            Module1.DestroyPointerBase((StandardTr1.NativeLayout77*)pointerToRelease);
            Module1.delete((void*)pointerToRelease);
        }
        _ptr = ptr;
    }
    /// <summary>
    /// Runs the same release as Reset(ptr) but adopts nothing, leaving the owner empty.
    /// </summary>
    public void Reset()
    {
        StandardTr1.NativeObject* pointerToRelease = _ptr;
        if (pointerToRelease != null)
        {
            Module1.DestroyPointerBase((StandardTr1.NativeLayout77*)pointerToRelease);
            Module1.delete((void*)pointerToRelease);
        }
        _ptr = null;
    }
    #endregion
}

namespace GTL_CALRIRA_Interfaces
{
    public class LayoutEngineWrapper
    {
        public LayoutEngineWrapper()
        {
        }
    }
}
