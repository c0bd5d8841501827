/*
 * Declares a crosstab measure that combines a name, a style class and a variable name with a list
 * of condition references, one cell and one label.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ICrosstabMeasure : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string styleClass { get; set; }

        string variableName { get; set; }

        List<IConditionReference> conditions { get; set; }

        ICrosstabCell cell { get; set; }

        ICrosstabLabel label { get; set; }
    }
}
