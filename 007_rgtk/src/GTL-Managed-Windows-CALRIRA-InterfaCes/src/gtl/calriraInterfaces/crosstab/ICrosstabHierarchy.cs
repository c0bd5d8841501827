/*
 * Declares a crosstab hierarchy model that holds a name, a style class, a variable name, one label
 * and a list of levels, all settable.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ICrosstabHierarchy : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string styleClass { get; set; }

        string variableName { get; set; }

        ICrosstabLabel label { get; set; }

        List<ICrosstabLevel> levels { get; set; }
    }
}
