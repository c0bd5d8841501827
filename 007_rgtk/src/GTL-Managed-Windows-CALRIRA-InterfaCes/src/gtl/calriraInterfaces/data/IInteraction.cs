/*
 * Declares a named interaction of a given type and action that links a source element reference to
 * a target element reference; a flag marks it as derived.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IInteraction : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        InteractionType type { get; set; }

        bool derived { get; set; }

        string action { get; set; }

        IInteractionElementReference source { get; set; }

        IInteractionElementReference target { get; set; }
    }
}
