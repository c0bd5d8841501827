/*
 * Bundles a reflected method with the argument array to pass when it is invoked later.
 */
using System.Reflection;

namespace GARRETRA.EC.Utilities {
    internal class Command {
        internal Command(MethodInfo methodInfo, object[] args) {
            MI = methodInfo;
            Args = args;
        }

        internal MethodInfo MI { get; set; }
        internal object[] Args { get; set; }
    }
}
