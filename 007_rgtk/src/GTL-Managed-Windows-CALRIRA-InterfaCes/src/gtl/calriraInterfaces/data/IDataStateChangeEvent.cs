/*
 * Declares an event for a data state change that carries a settable result controller and a
 * structure-changed flag.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataStateChangeEvent : GTL_commons_Interfaces.IPortableEvent
    {
        IResultController getResultController();

        void setResultController(IResultController resultController);

        bool getStructureChanged();
    }
}
