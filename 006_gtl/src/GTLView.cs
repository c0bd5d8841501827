/*
 * Hosts a Windows Forms user control inside WPF and connects it to a native renderer manager. The
 * constructor builds the GTLViewUserControl, installs it as the hosted Child, attaches a
 * MouseInputController to it, and then creates a WrapGTLRendererManager from the control's window
 * handle, giving the same manager to both the control and the input controller. setGTLModel, the
 * animation setters and render forward to that manager when it exists; otherwise they only record
 * state. Dispose(true) tears down the control, input controller, renderer manager and model, in
 * that order, before the host's own disposal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using GTL_CALRIRA_Interfaces;

namespace gtl
{
    #region Dispose pattern implementation, All handles cleaned up automatically in one spot

    public partial class GTLView : System.Windows.Forms.Integration.WindowsFormsHost, GTL_Managed_Windows_Interfaces.IGTLGraphView
    {
        /// <summary>
        /// Current graph; the view disposes it in DisposeManagedResources, so it is treated as
        /// owned once set.
        /// </summary>
        protected GTL.Graph                     _model;
        /// <summary>
        /// Shared with the user control and the input controller; it stays null until
        /// createRendererManager runs.
        /// </summary>
        protected WrapGTLRendererManager        _wrapRendererManager;
        protected bool                          _rendererManagerNeedsPrerecognizedTouches;
        private   bool                          _skipConstructionAnimation;
        private   bool                          _animationsEnabled;
        private   bool                          _showAsSpark;
        private   gtl.GTLViewUserControl        theViewUserControl;
        private   gtl.MouseInputController      theInputController;

        public GTLView()
        {
            // If any step below throws, the finally block disposes the host before the exception
            // leaves the constructor.
            bool fullyConstructed = false;
            try
            {
                // These defaults must be set before createRendererManager runs, because it reads
                // them through the properties. With these values the renderer starts with
                // transitions on and the construction transition off.
                _skipConstructionAnimation                  = true;
                _animationsEnabled                          = true;
                _wrapRendererManager                        = null;

                theViewUserControl                          = new GTLViewUserControl();
                // The control becomes the hosted Child before the renderer is created;
                // createRendererManager takes its window handle.
                Child                                       = theViewUserControl;

                // The input controller must exist before createRendererManager, which passes the
                // new manager to it.
                theInputController                          = new gtl.MouseInputController(theViewUserControl);

                createRendererManager();

                fullyConstructed = true;
            }
            finally
            {
                if (!fullyConstructed)
                {
                    // Only the host base is disposed here; fields already created are not released
                    // individually.
                    base.Dispose(true);
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The finally block makes sure the host's own disposal still runs if releasing this view's
        /// resources throws.
        /// </summary>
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
                    base.Dispose(true);
                }
            }
            else
            {
                // On the non-disposing path only the base is disposed, and the managed children
                // are left alone.
                base.Dispose(false);
            }
        }

        private void DisposeManagedResources()
        {
            {
                if (theViewUserControl != null)
                {
                    theViewUserControl.Dispose(); theViewUserControl = null;
                }
                // Child is cleared after the control is disposed so the host no longer references
                // a disposed control.
                Child = null;

                if (theInputController != null)
                {
                    theInputController.Dispose(); theInputController = null;
                }

                // The manager is released after the control and the input controller, which both
                // hold it and could otherwise still render or route input through it.
                if (_wrapRendererManager != null)
                {
                    _wrapRendererManager.Dispose(); _wrapRendererManager = null;
                }

                if (_model != null)
                {
                    // A Graph passed to setGTLModel is disposed here, so callers must not use it
                    // after the view is disposed.
                    _model.Dispose(); _model = null;
                }
            }
        }

        #endregion
        #endregion

        #region GTL public methods

        /// <summary>
        /// Assigning the same reference again does nothing. A new model, including null, is
        /// forwarded to an existing manager. If there is no manager and the model is non-null, one
        /// is created from the current animation settings.
        /// </summary>
        public void setGTLModel(GTL.Graph model)
        {
            if (_model != model)
            {
                _model = model;
                if (_wrapRendererManager != null)
                {
                    _wrapRendererManager.setRendererModel(model);
                }
                else if (model != null)
                {
                    createRendererManager();
                }
            }
        }

        /// <summary>
        /// Dispose() here is the host's public dispose, which leads to the Dispose(true) override
        /// above.
        /// </summary>
        public virtual void Cleanup()
        {
            if (this != null)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Requests a render with argument true, the same call the control makes in OnPaint;
        /// without a manager it does nothing.
        /// </summary>
        public virtual void render()
        {
            if (_wrapRendererManager != null)
            {
                _wrapRendererManager.render(true);
            }
        }

        /// <summary>
        /// pick and pickAndSelect differ only in the flag they pass to multiPick: false here, true
        /// for pickAndSelect.
        /// </summary>
        public virtual System.Collections.Generic.List<GTL_gtl_Interfaces.IPickResult> pick(System.Windows.Rect aperture)
        {
            return multiPick(aperture, false);
        }

        public virtual System.Collections.Generic.List<GTL_gtl_Interfaces.IPickResult> pickAndSelect(System.Windows.Rect aperture)
        {
            return multiPick(aperture, true);
        }

        /// <summary>
        /// Resizing the control raises its SizeChanged handler, which forwards the size to the
        /// renderer when both sides are non-zero.
        /// </summary>
        public void setUserControlSize([MarshalAs(UnmanagedType.I4)] int width, [MarshalAs(UnmanagedType.I4)] int height)
        {
            theViewUserControl.Size = new System.Drawing.Size(width, height);
        }

        #region Optional capabilities provided by some views - provide defaults or no action

        [return: MarshalAs(UnmanagedType.U1)]
        public bool getSkipConstructionAnimation()
        {
            return _skipConstructionAnimation;
        }

        /// <summary>
        /// The flag is inverted for the manager: skipping the construction animation means the
        /// construction transition is off.
        /// </summary>
        public void setSkipConstructionAnimation([MarshalAs(UnmanagedType.U1)] bool value)
        {
            _skipConstructionAnimation = value;
            if (_wrapRendererManager != null)
            {
                _wrapRendererManager.setShouldShowConstructionTransition(!value);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool getAnimationsEnabled()
        {
            return _animationsEnabled;
        }
        /// <summary>
        /// One flag drives both the general transitions and the selection animation.
        /// </summary>
        public void setAnimationsEnabled([MarshalAs(UnmanagedType.U1)] bool value)
        {
            _animationsEnabled = value;
            if (_wrapRendererManager != null)
            {
                _wrapRendererManager.setShouldShowTransitions(value);
                _wrapRendererManager.setShouldShowSelectionAnimation(value);
            }
        }

        /// <summary>
        /// Returns the input controller's single event source, so every call yields the same
        /// instance.
        /// </summary>
        public virtual GTL_Managed_Windows_Interfaces.IGTLMouseEventSource getUserMouseEventSource()
        {
            return theInputController.getUserMouseEventSource();
        }

        public virtual void SetKeyboardFocus()
        {
            theViewUserControl.Focus();
        }

        #endregion
        #endregion

        #region GTL public properties

        public GTL.Graph                    model                       { get { return _model; } }
        public virtual GTL_Managed_Windows_Interfaces.IGTLGraph Graph  { get { return _model; } }
        /// <summary>
        /// The properties go through the get/set methods, so setting them also updates an existing
        /// manager.
        /// </summary>
        public bool                         skipConstructionAnimation   { [return: MarshalAs(UnmanagedType.U1)]
                                                                          get { return getSkipConstructionAnimation();  }
                                                                          [param: MarshalAs(UnmanagedType.U1)]
                                                                          set { setSkipConstructionAnimation(value);    } }
        public bool                         animationsEnabled           { [return: MarshalAs(UnmanagedType.U1)]
                                                                          get { return getAnimationsEnabled();          }
                                                                          [param: MarshalAs(UnmanagedType.U1)]
                                                                          set { setAnimationsEnabled(value);            } }
        /// <summary>
        /// Always reads false, and the setter discards the value.
        /// </summary>
        public bool                         showAsSpark                 { [return: MarshalAs(UnmanagedType.U1)]
                                                                          get { return false;                           }
                                                                          [param: MarshalAs(UnmanagedType.U1)]
                                                                          set { }                                       }
        #endregion

        #region private helpers

        /// <summary>
        /// The manager is created with animationsEnabled and the inverse of
        /// skipConstructionAnimation, set not to retain buffers, and then handed to both the
        /// control and the input controller.
        /// </summary>
        unsafe private void createRendererManager()
        {
            // Reading the control's Handle creates its window if it does not exist yet, so a valid
            // HWND is available here.
            HWND__* hwnd = theViewUserControl.getHWND();

            _wrapRendererManager = new WrapGTLRendererManager(hwnd, animationsEnabled, !skipConstructionAnimation);
            _wrapRendererManager.setShouldRetainBuffers(false);

            theViewUserControl.SetGTLRendererManager(_wrapRendererManager);
            theInputController.SetGTLRendererManager(_wrapRendererManager);
        }

        #endregion
    }
}
