/*
 * One result level: a column and a raw data column, a format name, a start member, what to sort on
 * and a coordinate space.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IResultLevel : IAbstractResultLevel
    {
        IResultColumn column { get; set; }
        IResultColumn rawDataColumn { get; set; }
        string formatName { get; set; }
        string startMember { get; set; }
        SortOn sortOn { get; set; }
        string coordinateSpace { get; set; }
    }
}
