/*
 * A visual element that carries a prompt definition, a hint and a specialization.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPromptElement : IVisualElement
    {
		IPromptDefinition promptDefinition { get; set; }
		IPromptHint hint { get; set; }
		IPromptSpecialization specialization { get; set; }
    }
}
