/*
 * Delegates for parameterless focus events and for mouse events carrying integer x and y.
 */
namespace GTL_Managed_Windows_Interfaces
{
    public delegate void GTLFocusEventHandler();
    public delegate void GTLMouseEventHandler(int x, int y);
}
