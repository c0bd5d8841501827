/*
 * A result variable: name and label, its data item and column, an xref string, a filterable flag
 * and a distinct count.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IResultVariable : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string varname { get; set; }
		string label { get; set; }
		IDataItem dataItem { get; set; }
		IResultColumn column { get; set; }
		string xref { get; set; }
		bool filterable { get; set; }
		int distinctCount { get; set; }
    }
}
