/*
 * Describes a query by resource, directive and report part strings, plus an ordered list of IStep
 * navigation steps.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPluggableQuery : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string resource { get; set; }
		string directive { get; set; }
		string reportPart { get; set; }
		List<IStep> navigationSteps { get; set; }
    }
}
