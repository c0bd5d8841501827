/*
 * Defines a prompt by name and label, its data definition, label and value data items, flags for
 * fixed values, hiding and label and value formatting, a default value and a constraint.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPromptDefinition : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string name { get; set; }
		string label { get; set; }
		IDataDefinition dataDefinition { get; set; }
		IDataItem labelVariable { get; set; }
		IDataItem valueVariable { get; set; }
		bool isValueFixed { get; set; }
		bool hidden { get; set; }
		bool labelFormatted { get; set; }
		bool valueFormatted { get; set; }
		IDefaultValue defaultValue { get; set; }
		IAbstractConstraintType constraint { get; set; }
    }
}
