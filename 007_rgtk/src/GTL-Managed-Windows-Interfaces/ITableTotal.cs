/*
 * Total model holding a row visibility flag and a style class.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITableTotal : IBIRDModel
    {
        bool rowVisible { get; set; }
        string styleClass { get; set; }
    }
}
