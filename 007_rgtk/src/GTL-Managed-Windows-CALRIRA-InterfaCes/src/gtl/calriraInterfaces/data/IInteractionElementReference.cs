/*
 * Declares one end of an interaction: a visual element, its purpose, a variable name and a data
 * definition.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IInteractionElementReference : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IVisualElement visualElement { get; set; }

        InteractionPurpose purpose { get; set; }

        string variable { get; set; }

        IDataDefinition data { get; set; }
    }
}
