// CALRIRA model ICategoryEntry interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Discrete attribute map entry that adds one content string to what IDiscreteAttrMapEntry
    /// declares.
    /// </summary>
    public interface ICategoryEntry : IDiscreteAttrMapEntry
    {
        string content
        {
            get;
            set;
        }
    }
}
