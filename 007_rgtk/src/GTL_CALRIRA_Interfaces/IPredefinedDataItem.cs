/*
 * A data item built on a base item, with calculation and total given as strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IPredefinedDataItem : IDataItem
    {
		string calculation { get; set; }
		IDataItem baseItem { get; set; }
		string total { get; set; }
    }
}
