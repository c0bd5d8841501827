/*
 * Declares a graph visual element that keeps its graph definition as XML text and references three
 * data definitions (dataDefinition, primaryDataDefinition and mapDataDefinition) plus a list of
 * geo viewports.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IGraphElement : IVisualElement, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string statgraphXML { get; set; }

        IDataDefinition dataDefinition { get; set; }

        IDataDefinition primaryDataDefinition { get; set; }

        IDataDefinition mapDataDefinition { get; set; }

        List<IGeoViewport> geoViewport { get; set; }
    }
}
