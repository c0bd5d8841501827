/*
 * A visual element naming a file, with a list of parameter values.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IStoredProcessElement : IVisualElement
    {
		List<IParameterValue> parameterValues { get; set; }
		string file { get; set; }
    }
}
