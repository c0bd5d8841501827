/*
 * Controller over a result: gives its model, data warnings, flat and hierarchy data sets, a sort
 * controller, and whether data is embedded or still processing.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IResultController : IBIRDModelController
    {
		List<IWarning> getDataWarnings();
		IResult getModel();
		IDataSet getDataSet();
		IDataValue getDataValueForStringValue(string stringValue);
		IHierarchyDataSet getHierarchyDataSet();
		bool isProcessingData();
		bool isDataEmbedded();
		ISortController getSortController();
    }
}
