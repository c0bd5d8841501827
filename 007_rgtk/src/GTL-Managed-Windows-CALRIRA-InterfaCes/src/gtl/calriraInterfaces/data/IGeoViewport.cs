/*
 * Declares a geographic viewport bounded by four double-valued edges: top, bottom, left and right.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IGeoViewport : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        double top { get; set; }

        double bottom { get; set; }

        double left { get; set; }

        double right { get; set; }
    }
}
