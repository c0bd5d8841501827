// Stand-in for the native GTL renderer manager (C++/CLI WrapGTLRendererManager): draws no chart;
// it records each call it is given in Calls so a host can see them.
using System;
using System.Collections;
using System.Collections.Generic;

public unsafe class WrapGTLRendererManager : IDisposable
{
    public readonly List<string> Calls = new List<string>();

    public WrapGTLRendererManager(HWND__* hwnd, bool showTransitions, bool showConstructionTransition)
    {
        Calls.Add("create " + (IntPtr)hwnd + " " + showTransitions + " " + showConstructionTransition);
    }

    public void setRendererModel(object model) { Calls.Add("setRendererModel"); }
    public void setShouldRetainBuffers(bool value) { Calls.Add("setShouldRetainBuffers " + value); }
    public void setShouldShowConstructionTransition(bool value) { Calls.Add("setShouldShowConstructionTransition " + value); }
    public void setShouldShowTransitions(bool value) { Calls.Add("setShouldShowTransitions " + value); }
    public void setShouldShowSelectionAnimation(bool value) { Calls.Add("setShouldShowSelectionAnimation " + value); }

    // force: a full repaint (WM_PAINT) rather than an animation frame.
    public void render(bool force) { Calls.Add("render " + force); }

    public void resize(int width, int height) { Calls.Add("resize " + width + " " + height); }

    // Adds the hits inside the aperture to results; the stand-in draws no chart, so nothing is hit.
    public void pick(IList results, double x, double y, double width, double height, bool select)
    {
        Calls.Add("pick " + x + " " + y + " " + width + " " + height + " " + select);
    }

    public void Dispose() { Calls.Add("Dispose"); }
}

// Native window handle type.
public struct HWND__
{
    public int unused;
}
