using System;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.RMP {
    /// <summary>
    /// This is a .net exception whose state may be serialized or deserialized.
    /// </summary>
    [Remotable]
    public class RemoteException: Exception {

        /// <summary>
        /// Creates the exception.
        /// </summary>
        public RemoteException() {
        }

        /// <summary>
        /// Creates the exception using state.
        /// </summary>
        /// <param name="state">The XML-state of the exception as an XElement.</param>
        public RemoteException(XElement state):base(state.Element("Message").Value) {
            if (state.Element("StackTrace") != null)
                m_StackTrace = state.Element("StackTrace").Value;
        }

        /// <summary>
        /// Returns a string representation of its stack trace.
        /// </summary>
        public override string StackTrace {
            get { return m_StackTrace; }
        }

        private string m_StackTrace = null;
    }
}
