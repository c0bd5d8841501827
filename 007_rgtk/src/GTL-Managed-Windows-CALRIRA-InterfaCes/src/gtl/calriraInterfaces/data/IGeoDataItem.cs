/*
 * Declares a data item extended with a geo type, a coordinate space and a lookup model.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IGeoDataItem : IDataItem, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string geoType { get; set; }

        string coordinateSpace { get; set; }

        ILookup lookup { get; set; }
    }
}
