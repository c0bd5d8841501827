/*
 * One ranking rule: the data item to group by, a subset, flags for other and for including ties,
 * and the measure to rank by.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRankItem : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		IDataItem groupBy { get; set; }
		Subset subset { get; set; }
		bool other { get; set; }
		bool includeTies { get; set; }
		IRankBy rankByMeasure { get; set; }
    }
}
