/*
 * Provides the WinForms surface the native renderer draws into, plus an event source that turns
 * input callbacks into managed events. GTLViewUserControl renders through the manager it is given.
 * A paint renders with argument true and then enables a 17 ms DispatcherTimer whose ticks render
 * with false, and size changes forward the new size to the manager. Background painting is
 * suppressed so only the renderer draws. GTLMouseEventSource exposes click, double-click,
 * right-button-up, move and focus events; its OnFire methods raise them and then return false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace gtl
{
    #region Dispose pattern implementation, All handles cleaned up automatically in one spot

    // Make a control
    public class GTLViewUserControl : UserControl
    {
        /// <summary>
        /// Guards DisposeManagedResources so that the container, event and timer teardown runs only
        /// once.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Set by SetGTLRendererManager and not owned here; while it is null, paint, resize and
        /// timer ticks do nothing.
        /// </summary>
        private WrapGTLRendererManager _wrapRendererManager;
        /// <summary>
        /// Created disabled; the first paint with a manager present enables it, and after that it
        /// keeps firing until disposal.
        /// </summary>
        private DispatcherTimer _timer;
        private Container components = null;

        public GTLViewUserControl()
        {
            bool fullyConstructed = false;
            try
            {
                components = new Container();

                SizeChanged += new EventHandler(ResizeView);
                // With UserPaint and AllPaintingInWmPaint all drawing goes through OnPaint, and
                // ResizeRedraw invalidates the control on every resize so the renderer repaints.
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);

                _wrapRendererManager = null;

                _timer = new DispatcherTimer();
                _timer.Tick += new EventHandler(OnTimedEvent);
                // 17 ms gives 1000 / 17 ≈ 58.8 ticks per second, just under 60.
                TimeSpan timespan = new TimeSpan(0, 0, 0, 0, 17);
                _timer.Interval = timespan; // update at 60 Hz;
                // The timer stays off until a paint happens while a manager is set.
                _timer.IsEnabled = false;

                fullyConstructed = true;
            }
            finally
            {
                if (!fullyConstructed)
                {
                    // On a failed construction only the base control is disposed.
                    base.Dispose(true);
                }
            }
        }

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    // The base control is disposed even if the teardown above throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeManagedResources()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                // Removal with a new delegate works because delegates compare equal by target and
                // method.
                SizeChanged -= new EventHandler(ResizeView);

                if (_timer != null)
                {
                    // Ticks are stopped before the handler is detached.
                    _timer.IsEnabled = false;
                }
                _timer.Tick -= new EventHandler(OnTimedEvent);
                // The as-cast disposes the timer only if its type implements IDisposable;
                // otherwise detaching it and dropping the reference is the whole teardown.
                IDisposable disposeee = _timer as IDisposable;
                if (disposeee != null)
                {
                    disposeee.Dispose();
                }
                _timer = null;
            }
            // This runs outside the guard, so every Dispose(true) drops the manager reference; the
            // control never disposes the manager itself.
            _wrapRendererManager = null;
        }

        #endregion
        #endregion

        #region public methods

        public void SetGTLRendererManager(WrapGTLRendererManager rendererManager)
        {
            _wrapRendererManager = rendererManager;
        }

        /// <summary>
        /// Converts the control's window handle to the native HWND__ pointer the renderer manager
        /// is constructed with.
        /// </summary>
        public unsafe HWND__* getHWND()
        {
            IntPtr ptr = this.Handle;
            return (HWND__*)ptr.ToPointer();
        }

        #endregion

        #region protected methods

        /// <summary>
        /// The empty override means no background is drawn under or over the renderer's output.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Don't evaluate() anything!!!
        }

        /// <summary>
        /// Renders with true on each paint and enables the timer the first time; with no manager,
        /// nothing is drawn and the timer stays off.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_wrapRendererManager != null)
            {
                _wrapRendererManager.render(true);
                if( !_timer.IsEnabled )
                    _timer.IsEnabled = true;
            }
        }

        /// <summary>
        /// Zero sizes are skipped; for example, a resize to 0 by 120 makes no resize call, while
        /// 300 by 120 passes both values on.
        /// </summary>
        protected void ResizeView(System.Object sender, EventArgs e)
        {
            if (_wrapRendererManager != null && Width != 0 && Height != 0) 
            {
                _wrapRendererManager.resize(Size.Width, Size.Height);
            }
        }

        #endregion
        #region private methods

        /// <summary>
        /// Timer ticks render with argument false, in contrast to the true passed from OnPaint.
        /// </summary>
        private void OnTimedEvent(Object sender, EventArgs e)
        {
            if (_wrapRendererManager != null)
            {
                _wrapRendererManager.render(false);
            }
        }

        #endregion

    }

    /// <summary>
    /// Turns the OnFire calls from the input controller into managed events that users of the view
    /// subscribe to.
    /// </summary>
    public class GTLMouseEventSource : GTL_Managed_Windows_Interfaces.IGTLMouseEventSource
    {
        #region Events

        public virtual event GTL_Managed_Windows_Interfaces.GTLMouseEventHandler   OnClick;
        public virtual event GTL_Managed_Windows_Interfaces.GTLMouseEventHandler   OnDblClick;
        public virtual event GTL_Managed_Windows_Interfaces.GTLMouseEventHandler   OnRightMouseButtonUp;
        public virtual event GTL_Managed_Windows_Interfaces.GTLMouseEventHandler   OnMouseMove;
        public virtual event GTL_Managed_Windows_Interfaces.GTLFocusEventHandler   OnGotFocus;
        public virtual event GTL_Managed_Windows_Interfaces.GTLFocusEventHandler   OnLostFocus;

        protected virtual void raise_OnClick(int value0, int value1)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            GTL_Managed_Windows_Interfaces.GTLMouseEventHandler handler = OnClick;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected virtual void raise_OnDblClick(int value0, int value1)
        {
            GTL_Managed_Windows_Interfaces.GTLMouseEventHandler handler = OnDblClick;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected virtual void raise_OnRightMouseButtonUp(int value0, int value1)
        {
            GTL_Managed_Windows_Interfaces.GTLMouseEventHandler handler = OnRightMouseButtonUp;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected virtual void raise_OnMouseMove(int value0, int value1)
        {
            GTL_Managed_Windows_Interfaces.GTLMouseEventHandler handler = OnMouseMove;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected virtual void raise_OnGotFocus()
        {
            GTL_Managed_Windows_Interfaces.GTLFocusEventHandler handler = OnGotFocus;
            if (handler != null)
            {
                handler();
            }
        }

        protected virtual void raise_OnLostFocus()
        {
            GTL_Managed_Windows_Interfaces.GTLFocusEventHandler handler = OnLostFocus;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Each OnFire method raises its event and always returns false; the result carries no
        /// status.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnFireClickEvent([MarshalAs(UnmanagedType.I4)] int X, [MarshalAs(UnmanagedType.I4)] int Y) { raise_OnClick(X, Y); return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnFireDblClickEvent([MarshalAs(UnmanagedType.I4)] int X, [MarshalAs(UnmanagedType.I4)] int Y) { raise_OnDblClick(X, Y); return false; }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnFireRightMouseButtonUpEvent([MarshalAs(UnmanagedType.I4)] int X, [MarshalAs(UnmanagedType.I4)] int Y) { raise_OnRightMouseButtonUp(X, Y); return false; }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnFireMouseMoveEvent([MarshalAs(UnmanagedType.I4)] int X, [MarshalAs(UnmanagedType.I4)] int Y) { raise_OnMouseMove(X, Y); return false; }
        /// <summary>
        /// DLLExport user events are not allowed to have a void return type, BOOL it is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnFireGotFocusEvent() { raise_OnGotFocus(); return false; }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OnFireLostFocusEvent() { raise_OnLostFocus(); return false; }

        #endregion
    }
}
