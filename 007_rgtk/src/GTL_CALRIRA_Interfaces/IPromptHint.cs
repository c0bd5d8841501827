/*
 * Holds a prompt hint's text as a single content string.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPromptHint : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string content { get; set; }
    }
}
