/*
 * Contract for a WPF graph view that renders, captures a BitmapSource image, and hit-tests a Rect
 * aperture. pick returns the pick results inside the aperture and pickAndSelect returns them as
 * well, while Width and Height here are doubles, unlike the integer sizes on IGTLGraph.
 */
using GTL_gtl_Interfaces;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GTL_Managed_Windows_Interfaces
{
    public interface IGTLGraphView
    {
        BitmapSource getScreenCaptureImage();
        void render();
        void Cleanup();
        double Width { get; set; }
        double Height { get; set; }
        IGTLGraph Graph { get; }
        System.Collections.Generic.List<IPickResult> pick(Rect aperture);
        System.Collections.Generic.List<IPickResult> pickAndSelect(Rect aperture);
        IGTLMouseEventSource getUserMouseEventSource();
        void SetKeyboardFocus();
    }
}
