/*
 * Pairs a parameter name, held as a string, with a value typed as IAbstractValueType.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IParameterValue : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string parameter { get; set; }
		IAbstractValueType value { get; set; }
    }
}
