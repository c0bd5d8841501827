namespace GTL_commons_Interfaces { 
  //! Base interface for objects that own child event listeners, and dispatch events to them.
  public interface IEventDispatcher {
    /**
     * Cleans up EventDispatcher object by opening a dispatch channel to clean up all event listeners.
     */
    void cleanup();
    /**
     * The All event is a special event that event listeners can register for all events dispatched by the EventDispatcher or any of its child dispatchers.
     * Needed by the Interactor layer which strives to relay all event notifications to the rendering view.
     */
    event EventCallbackDelegate All;
    string getNameStringForEventType(int type);
  };
}
