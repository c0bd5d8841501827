/*
 * A data item built on a base item, with a bin option string and fixed-bin, maximum and minimum
 * cardinality counts.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRelationalDataItem : IDataItem
    {
		IDataItem baseItem { get; set; }
		string binOption { get; set; }
		int fixedBinCardinality { get; set; }
		int maxCardinality { get; set; }
		int minCardinality { get; set; }
    }
}
