/*
 * A query result model: its data definition, type, status, reason and consumer data model enums,
 * label and resource strings, result variables in ordinary and OLAP lists, defined sorts for the
 * whole result, rows and columns, column descriptions, a date, the data and a string table.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IResult : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        IDataDefinition dataDefinition { get; set; }
        ResultType type { get; set; }
        ResultStatus status { get; set; }
        ResultReason reason { get; set; }
        ConsumerDataModelType consumerDataModel { get; set; }
        string label { get; set; }
        string resourceName { get; set; }
        string filterCompareString { get; set; }
        string dataLocale { get; set; }
        List<IResultVariable> variables { get; set; }
        List<IResultVariable> olapVariables { get; set; }
        List<IDefinedSortItem> definedSortItems { get; set; }
        List<IDefinedSortItem> definedRowSortItems { get; set; }
        List<IDefinedSortItem> definedColumnSortItems { get; set; }
        List<IResultColumn> columns { get; set; }
        IBIRDDate date { get; set; }
        IBIRDData data { get; set; }
        IStringTable stringTable { get; set; }
    }
}
