// CALRIRA model IBIRDImage interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Image reference made of a name, a file, alternate text and a ScaleType for how it is scaled.
    /// </summary>
    public interface IBIRDImage : IBIRDModel
    {

        string name
        {
            get;
            set;
        }

        string file
        {
            get;
            set;
        }

        string alternateText
        {
            get;
            set;
        }

        ScaleType scaleType
        {
            get;
            set;
        }
    }
}
