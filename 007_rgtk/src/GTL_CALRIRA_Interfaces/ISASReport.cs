/*
 * Root model of a report, returned by IReportController.getModel. It holds a schema, label,
 * application names, creation and modification dates and resource name, an int next unique name
 * index, a view and a media definition resource, and lists of results, data definitions, data
 * sources, visual elements, prompt definitions, actions, interactions, conditions, media schemes
 * and targets, properties, report parts, custom sorts and data source mappings.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISASReport : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        /// <summary>
        /// xmlns is typed as a schema model, not a plain string.
        /// </summary>
        IBIRDSchema xmlns { get; set; }
        string label { get; set; }
        string createdApplication { get; set; }
        string lastModifiedApplication { get; set; }
        string dateCreated { get; set; }
        string dateModified { get; set; }
        string resourceName { get; set; }
        int nextUniqueNameIndex { get; set; }
        List<IResult> results { get; set; }
        List<IDataDefinition> dataDefinitions { get; set; }
        List<IDataSource> dataSources { get; set; }
        List<IVisualElement> visualElements { get; set; }
        List<IPromptDefinition> promptDefinitions { get; set; }
        IView view { get; set; }
        List<IAbstractAction> actions { get; set; }
        List<IInteraction> interactions { get; set; }
        List<ICondition> conditions { get; set; }
        IMediaDefinitionResource mediaDefinitionResource { get; set; }
        List<IMediaScheme> mediaSchemes { get; set; }
        List<IMediaTarget> mediaTargets { get; set; }
        List<IReportProperty> properties { get; set; }
        List<IReportPart> reportParts { get; set; }
        List<ICustomSort> customSorts { get; set; }
        List<IDataSourceMapping> dataSourceMappings { get; set; }
    }
}
