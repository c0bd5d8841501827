/*
 * Declares a prompt specialization with an orientation setting.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDualSlider : IPromptSpecialization, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        PromptOrientation orientation { get; set; }
    }
}
