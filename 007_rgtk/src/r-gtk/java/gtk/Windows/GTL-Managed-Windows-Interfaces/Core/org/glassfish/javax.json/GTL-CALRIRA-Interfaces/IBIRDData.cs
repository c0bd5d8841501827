// CALRIRA model IBIRDData interface
using System;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Data block whose rows travel as text in content, described by format, rowCount, dataLayout
    /// and the grandTotal and isIndexed flags.
    /// </summary>
    public interface IBIRDData : IBIRDModel
    {
        /// <summary>
        /// format can only be NONE or CSV, the two DataFormat members, and NONE is its default.
        /// </summary>
        DataFormat format
        {
            get;
            set;
        }

        Int32 rowCount
        {
            get;
            set;
        }

        CALRIRADataLayout dataLayout
        {
            get;
            set;
        }

        bool grandTotal
        {
            get;
            set;
        }

        bool isIndexed
        {
            get;
            set;
        }

        string content
        {
            get;
            set;
        }
    }
}
