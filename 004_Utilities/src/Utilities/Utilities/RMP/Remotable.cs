using System;
using System.Linq;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.RMP {

    /// <summary>
    /// This attribute indicates that a .Net Type can be included in an RMP call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
    public class Remotable: Attribute {
    }

    /// <summary>
    /// This attribute indicates that a singleton .Net Type can be included in an RMP call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Durable: Remotable {
    }

    /// <summary>
    /// This attribute indicates that a Durable .Net Type can be passed back and forth on an RMP call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Transferable : Durable {
    }

    /// <summary>
    /// This attribute indicates that a Type exhibits state and thus can be manipulated independently 
    /// of the property grid and can have its state extracted independently of the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class Addressable : Transferable {
    }

    /// <summary>
    /// This attribute indicates that a .Net Type can be included asynchronously in an RMP call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class Asynchronous: Attribute {
    }

    /// <summary>
    /// This attribute indicates that a .Net Type can be included synchronously in an RMP call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class Callable: Asynchronous {
    }

    /// <summary>
    /// Common helper methods to access custom attributes.
    /// </summary>
    public static class Common {

        /// <summary>
        /// Checks if a Type has has been directly defined in mscorlib.dll or mscorlib.dll Array
        /// </summary>
        ///
        /// <returns>
        /// true if system type
        /// </returns>
        ///
        /// <param name="type">The type</param>
        ///
        public static bool IsStandard(Type type) {
            return type.FullName.StartsWith("system", StringComparison.OrdinalIgnoreCase) || type.IsArray;
        }

        /// <summary>
        /// Checks if a Type has the Remote custom attribute.
        /// </summary>
        ///
        /// <returns>
        /// true if remote
        /// </returns>
        ///
        /// <param name="type">The type</param>
        ///
        public static bool IsRemotable(Type type) {

            // Requery with Remote
            var attrs = ReflectionHelpers.GetCustomAttributes(type, true).Where(attr => attr is Remotable);
            return (attrs.Count() > 0);
        }

        /// <summary>
        /// Checks if a member has the Callable custom attribute.
        /// </summary>
        ///
        /// <returns>
        /// true if callable
        /// </returns>
        ///
        /// <param name="mi">The member</param>
        ///
        public static bool IsCallable(System.Reflection.MemberInfo mi) {

            // Requery with Callable
            var attrs = mi.GetCustomAttributes(true).Where(attr => attr is Callable);
            return (attrs.Count() > 0);
        }

        /// <summary>
        /// Checks if a Property is Type has has the Callable custom attribute.
        /// </summary>
        ///
        /// <returns>
        /// true if callable
        /// </returns>
        ///
        /// <param name="pi">The property</param>
        ///
        public static bool IsCallable(System.Reflection.PropertyInfo pi) {

            // Requery with Callable
            var attrs = pi.GetCustomAttributes(true).Where(attr => attr is Callable);
            return (attrs.Count() > 0);
        }

        /// <summary>
        /// Checks if a Type has the Durable custom attribute.
        /// </summary>
        ///
        /// <returns>
        /// true if durable
        /// </returns>
        ///
        /// <param name="type">The type</param>
        ///
        public static bool IsDurable(Type type) {

            // Requery with Durable
            var attrs = ReflectionHelpers.GetCustomAttributes(type, true).Where(attr => attr is Durable);
            return (attrs.Count() > 0);
        }

        /// <summary>
        /// Checks if a Type has the Transferable custom attribute.
        /// </summary>
        ///
        /// <returns>
        /// true if transferable
        /// </returns>
        ///
        /// <param name="type">The type</param>
        ///
        public static bool IsTransferable(Type type) {

            // Requery with Transferable
            var attrs = ReflectionHelpers.GetCustomAttributes(type, true).Where(attr => attr is Transferable);
            return (attrs.Count() > 0);
        }

        /// <summary>
        /// Checks if a Type has the Addressable custom attribute.
        /// </summary>
        ///
        /// <returns>
        /// True if addressable, false otherwise
        /// </returns> 
        ///
        /// <param name="type">The type</param>
        ///
        public static bool IsAddressable(Type type) {

            // Requery with Addressable
            var attrs = ReflectionHelpers.GetCustomAttributes(type, true).Where(attr => attr is Addressable);
            return (attrs.Count() > 0);
        }

        /// <summary>
        /// Resolve .Net Type from [namespace.]Type[[,assemblyname]] or assemblyname, Version=x.x.x.x Culture=x PublicKeyToken=x.
        /// </summary>
        /// <param name="xml">XElement containing an XAttribute named "class"</param>
        /// <returns>A .Net type</returns>
        internal static Type GetType(XElement xml) {
            Type t;

            // <Object class="DCE.Queries.Query" iid="5834818552884426">
            string className = xml.Attribute("class").Value;

            t = Type.GetType(className);
            if (t == null) {
                t = TypeLoader.GetType(className);
            }

            if (t == null) {
                throw new ArgumentException(String.Format("Class not found: {0}", className), "xml");
            }

            return t;
        }
    }
}
