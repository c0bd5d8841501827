/*
 * Base for input controllers. It keeps the view user control given at construction and the
 * renderer manager set later through SetGTLRendererManager. Dispose drops the manager reference,
 * and subclasses extend that by overriding Dispose(bool).
 */
using System;
using System.Runtime.InteropServices;

namespace gtl
{
    // Base of the controllers that turn the user control's input into GTL events.
    public abstract class AbstractInputController : IDisposable
    {
        protected GTLViewUserControl        _viewUserControl;
        protected WrapGTLRendererManager    _wrapRendererManager;

        protected AbstractInputController(GTLViewUserControl vuc)
        {
            _viewUserControl = vuc;
        }

        public void SetGTLRendererManager(WrapGTLRendererManager rendererManager)
        {
            _wrapRendererManager = rendererManager;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            _wrapRendererManager = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
