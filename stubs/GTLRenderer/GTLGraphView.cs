// Stand-in for the native GTL library's static GTLGraphView (platform settings, report parsing).
// It keeps the DPI and lock it is given and records each call; it parses no report, so it yields no graphs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using StandardTr1;

public static class GTLGraphView
{
    public static readonly List<string> Calls = new List<string>();
    private static float _dpi = 96.0f;
    private static bool _resourceOwnershipLocked;
    private static IntPtr _delegation;

    public static void setDPI(float dpi) { _dpi = dpi; Calls.Add("setDPI " + dpi); }
    public static float getDPI() { return _dpi; }
    public static void setUseThreadedFetch(bool useThreadedFetch) { Calls.Add("setUseThreadedFetch " + useThreadedFetch); }
    public static bool resourceOwnershipIsLocked() { return _resourceOwnershipLocked; }
    public static void setResourceOwnershipLock() { _resourceOwnershipLocked = true; Calls.Add("setResourceOwnershipLock"); }
    public static void initializeOnMainThread() { Calls.Add("initializeOnMainThread"); }

    // The native side reads and saves URL state (a report's view state) through these callbacks.
    public static unsafe void setNativeToManagedDelegation(NativeToManagedDelegation* delegation)
    {
        _delegation = (IntPtr)delegation;
        Calls.Add("setNativeToManagedDelegation");
    }

    private unsafe delegate UrlState* GetStateFn(UrlState* context, UrlState* url);
    private unsafe delegate void SaveStateFn(UrlState* url, UrlState* state);

    // Mono hands back the managed delegate behind a function pointer, whatever its type, so it is called late-bound.
    private static object call(IntPtr function, Type signature, params object[] args)
    {
        return Marshal.GetDelegateForFunctionPointer(function, signature).DynamicInvoke(args);
    }

    public static unsafe string getStateForUrl(string context, string url)
    {
        NativeToManagedDelegation* d = (NativeToManagedDelegation*)_delegation;
        UrlState* c = UrlState.Create(context), u = UrlState.Create(url);
        UrlState* state = (UrlState*)Pointer.Unbox(call(d->getState, typeof(GetStateFn), (IntPtr)c, (IntPtr)u));
        string result = UrlState.ToManaged(state);
        UrlState.Destroy(state); UrlState.Destroy(c); UrlState.Destroy(u);
        return result;
    }

    public static unsafe void saveStateForUrl(string url, string state)
    {
        NativeToManagedDelegation* d = (NativeToManagedDelegation*)_delegation;
        UrlState* u = UrlState.Create(url), s = UrlState.Create(state);
        call(d->saveState, typeof(SaveStateFn), (IntPtr)u, (IntPtr)s);
        UrlState.Destroy(u); UrlState.Destroy(s);
    }

    // Parses a report (view file, with an optional separate data file) into graphs of the given size.
    public static List<IntPtr> parse(string viewFile, string dataFile, int width, int height)
    {
        Calls.Add("parse " + viewFile + " " + dataFile + " " + width + " " + height);
        return new List<IntPtr>();
    }

    // Parses the named visual element of one section of a report (links resolved against baseURL) into its graphs.
    public static List<IntPtr> parseVisualElement(string reportFile, string visualElement, int section, string baseURL)
    {
        Calls.Add("parseVisualElement " + reportFile + " " + visualElement + " " + section + " " + baseURL);
        return new List<IntPtr>();
    }

    // Parses the graph in the cell at row and column of the named table of one section of a report; zero if none.
    public static IntPtr parseTableElement(string reportFile, string tableElement, int section, int rowIndex, int columnIndex)
    {
        Calls.Add("parseTableElement " + reportFile + " " + tableElement + " " + section + " " + rowIndex + " " + columnIndex);
        return IntPtr.Zero;
    }
}
