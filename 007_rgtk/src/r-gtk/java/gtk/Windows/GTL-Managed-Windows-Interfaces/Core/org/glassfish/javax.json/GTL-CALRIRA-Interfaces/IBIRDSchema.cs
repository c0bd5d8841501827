// CALRIRA model IBIRDSchema interface
using System;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Schema version split into separate epoch, major and minor Int32 numbers, plus a nonce
    /// string.
    /// </summary>
    public interface IBIRDSchema : IBIRDModel
    {

        Int32 epochVersion
        {
            get;
            set;
        }

        Int32 majorVersion
        {
            get;
            set;
        }

        Int32 minorVersion
        {
            get;
            set;
        }

        /// <summary>
        /// nonce is free text; nothing in this interface ties it to the three version numbers.
        /// </summary>
        string nonce
        {
            get;
            set;
        }
    }
}
