using System;

namespace GARRETRA.EC.Utilities.RMP {

    /// <summary>
    /// This is used by generated proxies to represent plug-in components. 
    /// </summary>
    public abstract class BaseProxy {

        /// <summary>
        /// This method is implemented by generated proxies that represent the interface of plug-in components.
        /// </summary>
        /// <param name="xml">The request XML for making an RMP method call.</param>
        /// <param name="callback">The callback to execute when the RMP method returns a result.</param>
        public abstract void InvokeMethod(string xml, Action<string> callback);
    }
}
