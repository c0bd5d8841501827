/*
 * Declares a KPI visual element made of a data definition, grid settings (row and column gutters,
 * maximum columns, rows and visuals, fill direction), a list of labels and an embedded graph
 * element.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IKPIElement : IVisualElement, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataDefinition dataDefinition { get; set; }

        bool scaleGuageSize { get; set; }

        GTL_commons_Interfaces.IDimension rowGutter { get; set; }

        GTL_commons_Interfaces.IDimension columnGutter { get; set; }

        int maxColumns { get; set; }

        int maxRows { get; set; }

        int maxVisuals { get; set; }

        KPIFillDirection fillDirection { get; set; }

        List<IKPILabel> labels { get; set; }

        IGraphElement graph { get; set; }
    }
}
