/*
 * Translates WinForms mouse, keyboard and focus events on the view control into tracked state and
 * user-facing events. The constructor subscribes handlers to the control given to the base class,
 * resets the button, key, gesture and point state, and creates the GTLMouseEventSource that
 * getUserMouseEventSource returns. Key handlers keep Ctrl, Shift, 2 and 3 as held flags, the Apps
 * key fires the right-button-up event at the click point, and focus changes are forwarded as focus
 * events. Dispose(true) stops and releases the idle timer and unsubscribes every handler the
 * constructor added, once.
 */
using System;
using System.Windows.Forms; // for Timer
using System.Drawing; // for Point
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace gtl
{
    #region Dispose pattern implementation, All handles cleaned up automatically in one spot

    public partial class MouseInputController : AbstractInputController
    {
        public MouseInputController(GTLViewUserControl vuc) :
            base(vuc)
        {
            // If setup throws, the finally block disposes the base before the exception leaves the
            // constructor.
            bool fullyConstructed = false;
            try
            {
                _disposed = false;

                // Each subscription here has a matching removal in DisposeManagedResources, so the
                // two lists must be kept in step when handlers are added or removed.
                _viewUserControl.MouseMove      += new System.Windows.Forms.MouseEventHandler(HandleMouseMove);
                _viewUserControl.MouseDown      += new System.Windows.Forms.MouseEventHandler(HandleMouseDown);
                _viewUserControl.MouseUp        += new System.Windows.Forms.MouseEventHandler(HandleMouseUp);
                _viewUserControl.MouseWheel     += new System.Windows.Forms.MouseEventHandler(HandleMouseWheel);

                _viewUserControl.MouseLeave     += new EventHandler(HandleMouseLeave);
                _viewUserControl.MouseEnter     += new EventHandler(HandleMouseEnter);
                
                _viewUserControl.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(HandleMouseDoubleClick);

                _viewUserControl.KeyDown        += new System.Windows.Forms.KeyEventHandler(HandleKeyDown);
                _viewUserControl.KeyUp          += new System.Windows.Forms.KeyEventHandler(HandleKeyUp);

                _viewUserControl.GotFocus       += new EventHandler(HandleGotFocus);
                _viewUserControl.LostFocus      += new EventHandler(HandleLostFocus);

                // Created here so the key and focus handlers, which call it without a null check,
                // always have an instance.
                _userMouseEvents = new GTLMouseEventSource();

                _CtrlKeyDown                    = false;
                _ShiftKeyDown                   = false;
                _2KeyDown                       = false;
                _3KeyDown                       = false;
                _leftButtonDown                 = false;
                _rightButtonDown                = false;
                _pinchActive                    = false;
                _panActive                      = false;
                _selectActive                   = false;
                _longPressActive                = false;
                _handlePrerecognizedTouches     = false;
                _numTouches                     = 1;
                _currPoint                      = new System.Drawing.Point(0, 0);
                _prevPoint                      = new System.Drawing.Point(0, 0);
                _clickPoint                     = new System.Drawing.Point(0, 0);
                _deltaXY                        = new System.Drawing.Point(0, 0);
                _previousTime                   = 0;
                _currentTime                    = 0;
                _deltaTime                      = 0;

                // The idle timer is created on first use by StartMouseMoveIdleTimer.
                _mouseMoveIdleTimer = null;

                fullyConstructed = true;
            }
            finally
            {
                if (!fullyConstructed)
                {
                    base.Dispose(true);
                }
            }
        }

        public GTLMouseEventSource getUserMouseEventSource()
        {
            return _userMouseEvents;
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
                    // The base controller is disposed even if the teardown above throws.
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
            // The teardown runs once; later Dispose(true) calls go straight to base disposal.
            if (!_disposed)
            {
                _disposed = true;

                if (_mouseMoveIdleTimer != null)
                {
                    // The timer is stopped and its handler detached before it is disposed, so no
                    // queued tick reaches a disposed controller.
                    _mouseMoveIdleTimer.Enabled = false;
                    _mouseMoveIdleTimer.Stop();
                    _mouseMoveIdleTimer.Tick -= new EventHandler(HandleMouseMoveIdleTimer);
                    IDisposable disposeee = _mouseMoveIdleTimer as IDisposable;
                    if (disposeee != null)
                    {
                        disposeee.Dispose();
                    }
                    _mouseMoveIdleTimer = null;
                }

                // Unsubscribing drops the control's references to this controller, so the control
                // no longer calls into it after disposal.
                _viewUserControl.MouseMove      -= new System.Windows.Forms.MouseEventHandler(HandleMouseMove);
                _viewUserControl.MouseDown      -= new System.Windows.Forms.MouseEventHandler(HandleMouseDown);
                _viewUserControl.MouseUp        -= new System.Windows.Forms.MouseEventHandler(HandleMouseUp);
                _viewUserControl.MouseWheel     -= new System.Windows.Forms.MouseEventHandler(HandleMouseWheel);

                _viewUserControl.MouseLeave     -= new EventHandler(HandleMouseLeave);
                _viewUserControl.MouseEnter     -= new EventHandler(HandleMouseEnter);
                
                _viewUserControl.MouseDoubleClick -= new System.Windows.Forms.MouseEventHandler(HandleMouseDoubleClick);

                _viewUserControl.KeyDown        -= new System.Windows.Forms.KeyEventHandler(HandleKeyDown);
                _viewUserControl.KeyUp          -= new System.Windows.Forms.KeyEventHandler(HandleKeyUp);

                _viewUserControl.GotFocus       -= new EventHandler(HandleGotFocus);
                _viewUserControl.LostFocus      -= new EventHandler(HandleLostFocus);
            }
        }

        #endregion
        #endregion

        #region mouse event processing

        private void HandleMouseLeave(Object sender, EventArgs e)
        {
            // Leaving the control turns off prerecognized touch handling.
            _handlePrerecognizedTouches = false;
        }

        /// <summary>
        /// Each tracked key sets its own flag and returns; auto-repeat only sets the same flag
        /// again, and other keys are ignored.
        /// </summary>
        private void HandleKeyDown(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                _CtrlKeyDown = true;
                return;
            }
            if (e.KeyCode == Keys.ShiftKey)
            {
                _ShiftKeyDown = true;
                return;
            }
            if (e.KeyCode == Keys.D2)
            {
                _2KeyDown = true;
                return;
            }
            if (e.KeyCode == Keys.D3)
            {
                _3KeyDown = true;
                return;
            }
            if (e.KeyCode == Keys.Apps)
            {
                // For context menu
                _userMouseEvents.OnFireRightMouseButtonUpEvent(_clickPoint.X, _clickPoint.Y);
                return;
            }
        }

        /// <summary>
        /// Mirrors HandleKeyDown to clear the flags; the Apps key has no key-up action.
        /// </summary>
        private void HandleKeyUp(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                _CtrlKeyDown = false;
                return;
            }
            if (e.KeyCode == Keys.ShiftKey)
            {
                _ShiftKeyDown = false;
                return;
            }
            if (e.KeyCode == Keys.D2)
            {
                _2KeyDown = false;
                return;
            }
            if (e.KeyCode == Keys.D3)
            {
                _3KeyDown = false;
                return;
            }
        }

        /// <summary>
        /// Focus changes are forwarded as events, and the returned false is ignored.
        /// </summary>
        private void HandleGotFocus(Object sender, EventArgs e)
        {
            _userMouseEvents.OnFireGotFocusEvent();
        }

        private void HandleLostFocus(Object sender, EventArgs e)
        {
            _userMouseEvents.OnFireLostFocusEvent();
        }

        /// <summary>
        /// Clamps to the inclusive range 0..Width by 0..Height. For example, on a 200 by 100
        /// control the point (-5, 130) becomes (0, 100), and (250, 40) becomes (200, 40).
        /// </summary>
        private System.Drawing.Point ConstrainPoint(System.Drawing.Point point)
        {
            System.Drawing.Point newPoint = point;
            if (newPoint.X < 0)
                newPoint.X = 0;
            if (newPoint.X > _viewUserControl.Size.Width)
                newPoint.X = _viewUserControl.Size.Width;
            if (newPoint.Y < 0)
                newPoint.Y = 0;
            if (newPoint.Y > _viewUserControl.Size.Height)
                newPoint.Y = _viewUserControl.Size.Height;
            return newPoint;
        }

        private void StartMouseMoveIdleTimer()
        {
            // Created lazily with a 510 ms interval and its tick handler attached only once, so
            // repeated calls do not stack handlers.
            if (_mouseMoveIdleTimer == null)
            {
                _mouseMoveIdleTimer = new Timer();
                _mouseMoveIdleTimer.Tick += new System.EventHandler(this.HandleMouseMoveIdleTimer);
                _mouseMoveIdleTimer.Interval = 510;
            }

            // Stop followed by Start restarts the countdown, so a tick comes 510 ms after the most
            // recent call, not after the first.
            _mouseMoveIdleTimer.Stop();
            _mouseMoveIdleTimer.Start();
        }

        #endregion

        /// <summary>
        /// Held-key flags, set in HandleKeyDown and cleared in HandleKeyUp.
        /// </summary>
        private bool                    _CtrlKeyDown;
        private bool                    _ShiftKeyDown;
        private bool                    _2KeyDown;
        private bool                    _3KeyDown;
        private bool                    _leftButtonDown;
        private bool                    _rightButtonDown;
        private bool                    _pinchActive;
        private bool                    _panActive;
        private bool                    _selectActive;
        private bool                    _longPressActive;
        private bool                    _handlePrerecognizedTouches;
        /// <summary>
        /// Guards DisposeManagedResources so the unsubscriptions and timer teardown happen once.
        /// </summary>
        private bool                    _disposed;
        private int                     _numTouches;
        private System.Drawing.Point    _currPoint;
        private System.Drawing.Point    _prevPoint;
        private System.Drawing.Point    _clickPoint;
        private System.Drawing.Point    _deltaXY;
        /// <summary>
        /// The single event source for this controller, created in the constructor and exposed
        /// through GTLView.getUserMouseEventSource.
        /// </summary>
        private GTLMouseEventSource     _userMouseEvents;
        /// <summary>
        /// Null until StartMouseMoveIdleTimer first runs; disposed and cleared in
        /// DisposeManagedResources.
        /// </summary>
        private System.Windows.Forms.Timer _mouseMoveIdleTimer;
        private double                  _previousTime;
        private double                  _currentTime;
        private double                  _deltaTime;
    }
}
