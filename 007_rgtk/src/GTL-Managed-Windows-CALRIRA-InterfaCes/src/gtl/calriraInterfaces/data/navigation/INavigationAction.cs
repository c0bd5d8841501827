/*
 * Declares a navigation action with a label, tooltip, type and value, an external data source
 * mapping, a list of parameters and a nested navigation action of the same type, so actions can
 * form a chain.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface INavigationAction : IAbstractAction, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string label { get; set; }

        string tooltip { get; set; }

        NavigationActionType type { get; set; }

        string value { get; set; }

        IExternalDataSourceMapping mappings { get; set; }

        INavigationAction navigationAction { get; set; }

        List<IActionParameter> parameters { get; set; }
    }
}
