/*
 * Publishes click, double-click, right-button-up and move events with integer coordinates, plus
 * focus gained and lost events that carry no arguments.
 */
namespace GTL_Managed_Windows_Interfaces
{
    public interface IGTLMouseEventSource
    {
        event GTLMouseEventHandler OnClick;
        event GTLMouseEventHandler OnDblClick;
        event GTLMouseEventHandler OnRightMouseButtonUp;
        event GTLMouseEventHandler OnMouseMove;
        event GTLFocusEventHandler OnGotFocus;
        event GTLFocusEventHandler OnLostFocus;
    }
}
