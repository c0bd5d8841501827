/*
 * Keeps the EventDispatcher and EventSignal passed to its constructor and declares a parameterless
 * HelperCallback delegate type.
 */
using GTL;
using GTL_Managed_Windows_Interfaces;

namespace commons
{
    class ManagedHelperClass
    {
        public delegate void HelperCallback();

        private EventDispatcher dispatcher;
        private EventSignal @event;

        public ManagedHelperClass(EventDispatcher dis, EventSignal evt)
        {
            this.dispatcher = dis;
            this.@event = evt;
        }
    }
}
