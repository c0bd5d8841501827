// Stand-in for the native GTL library's plain types and C++ runtime helpers (Module1: operator new/delete,
// the NativeToManagedDelegation constructor/destructor), kept in unmanaged memory as the native code does.
using System;
using System.Runtime.InteropServices;

public static unsafe class Module1
{
    public static void* @new(ulong size)
    {
        IntPtr p = Marshal.AllocHGlobal((IntPtr)(long)size);
        for (ulong i = 0; i < size; i++) ((byte*)p)[i] = 0;
        return (void*)p;
    }

    public static void delete(void* p) { Marshal.FreeHGlobal((IntPtr)p); }

    // NativeToManagedDelegation(getState, saveState)
    public static NativeToManagedDelegation* lse(NativeToManagedDelegation* d, Delegate getState, Delegate saveState)
    {
        d->getState = Marshal.GetFunctionPointerForDelegate(getState);
        d->saveState = Marshal.GetFunctionPointerForDelegate(saveState);
        return d;
    }

    // ~NativeToManagedDelegation()
    public static void lsf(NativeToManagedDelegation* d)
    {
        d->getState = IntPtr.Zero;
        d->saveState = IntPtr.Zero;
    }

    // ~NativeLayout77(): holds nothing to release.
    public static void DestroyPointerBase(StandardTr1.NativeLayout77* p) { }
}

// Native callbacks into managed code for URL state (GTLGraphView calls them).
public struct NativeToManagedDelegation
{
    public IntPtr getState;
    public IntPtr saveState;
}

// A native graph model: its size and opacity.
public struct GraphHolder
{
    public int width;
    public int height;
    public bool opaque;
}

public struct EventDispatcher { }
public struct EventSignal { }

namespace StandardTr1
{
    public struct NativeObject { }
    public struct NativeLayout77 { }
    public struct EventPayload { }

    // A native string holding a URL or its saved state.
    public unsafe struct UrlState
    {
        public IntPtr text;

        public static UrlState* Create(string value)
        {
            UrlState* p = (UrlState*)Module1.@new((ulong)sizeof(UrlState));
            p->text = Marshal.StringToHGlobalUni(value);
            return p;
        }

        public static string ToManaged(UrlState* p) { return p == null ? null : Marshal.PtrToStringUni(p->text); }

        public static void Destroy(UrlState* p)
        {
            if (p == null) return;
            Marshal.FreeHGlobal(p->text);
            Module1.delete(p);
        }
    }
}
