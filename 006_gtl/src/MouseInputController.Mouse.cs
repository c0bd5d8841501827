/*
 * Turns the control's mouse events into GTL user events, each at a point passed through
 * ConstrainPoint. Left and right releases fire only after a press of the same button that this
 * controller saw, and double clicks fire at once. Moves only update the current point and start
 * the idle timer, whose tick reports the last point. The wheel only moves the point, and entering
 * the control turns on handling of prerecognized touches.
 */
using System;
using System.Windows.Forms;

namespace gtl
{
    public partial class MouseInputController
    {
        #region mouse button and move handlers

        private void HandleMouseDown(Object sender, MouseEventArgs e)
        {
            _currPoint = ConstrainPoint(e.Location);
            _clickPoint = _currPoint;
            // The pressed button is recorded so that HandleMouseUp reports a release only for a
            // press it saw. _clickPoint keeps where the press happened.
            if (e.Button == MouseButtons.Left)
                _leftButtonDown = true;
            else if (e.Button == MouseButtons.Right)
                _rightButtonDown = true;
        }

        private void HandleMouseUp(Object sender, MouseEventArgs e)
        {
            System.Drawing.Point point = ConstrainPoint(e.Location);
            if (e.Button == MouseButtons.Left && _leftButtonDown)
            {
                _leftButtonDown = false;
                // The click is reported at the release point, which can differ from _clickPoint.
                _userMouseEvents.OnFireClickEvent(point.X, point.Y);
            }
            else if (e.Button == MouseButtons.Right && _rightButtonDown)
            {
                _rightButtonDown = false;
                _userMouseEvents.OnFireRightMouseButtonUpEvent(point.X, point.Y);
            }
        }

        private void HandleMouseDoubleClick(Object sender, MouseEventArgs e)
        {
            System.Drawing.Point point = ConstrainPoint(e.Location);
            _userMouseEvents.OnFireDblClickEvent(point.X, point.Y);
        }

        // The move is reported once the mouse rests (see StartMouseMoveIdleTimer).
        private void HandleMouseMove(Object sender, MouseEventArgs e)
        {
            _prevPoint = _currPoint;
            _currPoint = ConstrainPoint(e.Location);
            StartMouseMoveIdleTimer();
        }

        private void HandleMouseMoveIdleTimer(Object sender, EventArgs e)
        {
            // Stopping here keeps the timer from firing again until the next move starts it, so
            // one rest gives one event at the last recorded point.
            _mouseMoveIdleTimer.Stop();
            _userMouseEvents.OnFireMouseMoveEvent(_currPoint.X, _currPoint.Y);
        }

        // Zooming belongs to the native renderer; the controller only follows the point.
        private void HandleMouseWheel(Object sender, MouseEventArgs e)
        {
            _currPoint = ConstrainPoint(e.Location);
        }

        private void HandleMouseEnter(Object sender, EventArgs e)
        {
            _handlePrerecognizedTouches = true;
        }

        #endregion
    }
}
