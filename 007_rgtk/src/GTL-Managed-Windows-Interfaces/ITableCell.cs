/*
 * Table cell model holding an action, a style class and cell visuals.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITableCell : IBIRDModel
    {
        IAbstractAction action { get; set; }
        string styleClass { get; set; }
        ICellVisuals cellVisuals { get; set; }
    }
}
