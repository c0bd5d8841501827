// CALRIRA model IBIRDDate interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Carries only the generated value, kept as a string rather than a date type.
    /// </summary>
    public interface IBIRDDate : IBIRDModel
    {
        string generated
        {
            get;
            set;
        }
    }
}
