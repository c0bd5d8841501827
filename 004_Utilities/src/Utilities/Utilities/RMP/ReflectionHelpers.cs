using System;
using System.Collections.Generic;
using System.Reflection;

namespace GARRETRA.EC.Utilities.RMP {

    /// <summary>
    /// This is a stop-gap for a RMP version of Reflection-oriented methods on Type. 
    /// </summary>
    public static class ReflectionHelpers {

        /// <summary>
        /// Returns the assembly of type.
        /// </summary>
        public static Assembly GetAssembly(Type type) {
            return type.Assembly;
        }

        /// <summary>
        /// Returns the type directly inherited by type.
        /// </summary>
        public static Type BaseType(Type type) {
            return type.BaseType;
        }

        /// <summary>
        /// Returns the name of type.
        /// </summary>
        public static string TypeName(Type type) {
            return type.Name;
        }

        /// <summary>
        /// Returns the type in the specified assembly.
        /// </summary>
        public static Type GetType(Assembly assembly, string name, bool throwOnError = true) {
            Type t = null;
            t = assembly.GetType(name, throwOnError);
            return t;
        }

        /// <summary>
        /// Determines if type is an enum.
        /// </summary>
        public static bool IsEnum(Type type) {
            return type.IsEnum;
        }

        /// <summary>
        /// Determines if type is a value type.
        /// </summary>
        public static bool IsValueType(Type type) {
            return type.IsValueType;
        }

        /// <summary>
        /// Determines if type is primitive.
        /// </summary>
        public static bool IsPrimitive(Type type) {
            return type.IsPrimitive;
        }

        /// <summary>
        /// Returns an empty array of type.
        /// </summary>
        public static Type[] EmptyTypes {
            get { return s_emptyTypes; }
        }

        /// <summary>
        /// Determines if type inherits from ancestor.
        /// </summary>
        public static bool IsSubclassOf(Type type, Type ancestor) {
            return type.IsSubclassOf(ancestor);
        }

        /// <summary>
        /// Returns a property on type.
        /// </summary>
        public static PropertyInfo GetProperty(Type type, string name) {
            PropertyInfo property = null;
            property = type.GetProperty(name);
            return property;
        }

        /// <summary>
        /// Returns the properties on type.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type) {
            IEnumerable<PropertyInfo> properties = null;
            properties = type.GetProperties();
            return properties;
        }

        /// <summary>
        /// Returns an event on type.
        /// </summary>
        public static EventInfo GetEvent(Type type, string name) {
            EventInfo eventInfo = null;
            eventInfo = type.GetEvent(name);
            return eventInfo;
        }

        /// <summary>
        /// Retuns the default constructor of type.
        /// </summary>
        public static ConstructorInfo GetDefaultConstructor(Type type) {
            ConstructorInfo ci = null;
            ci = type.GetConstructor(Type.EmptyTypes);
            return ci;
        }

        /// <summary>
        /// Retuns the default constructor of type, which may be hidden in some scope.
        /// </summary>
        public static ConstructorInfo GetDefaultConstructorFromAnyScope(Type type) {
            ConstructorInfo ci = null;
            ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ci;
        }

        /// <summary>
        /// Returns a method from type.
        /// </summary>
        public static MethodInfo GetMethod(Type type, string name) {
            MethodInfo method = null;
            method = type.GetMethod(name);
            return method;
        }

        /// <summary>
        /// Returns a method from the RemoteInterface of type.
        /// </summary>
        public static MethodInfo GetMethodPFI(Type type, string name) {
            MethodInfo method = null;
            method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            return method;
        }

        /// <summary>
        /// Returns the custom attributes of type.
        /// </summary>
        public static Object[] GetCustomAttributes(Type type, bool inherit) {
            return type.GetCustomAttributes(true);
        }

        private static Type[] s_emptyTypes = new Type[] { };
    }
}
