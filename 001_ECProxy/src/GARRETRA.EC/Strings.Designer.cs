#pragma warning disable 1591

namespace GARRETRA.EC {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GARRETRA.EC.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string ColumnType_Character {
            get { return ResourceManager.GetString("ColumnType_Character", resourceCulture); }
        }
        
        internal static string ColumnType_Currency {
            get { return ResourceManager.GetString("ColumnType_Currency", resourceCulture); }
        }
        
        internal static string ColumnType_Date {
            get { return ResourceManager.GetString("ColumnType_Date", resourceCulture); }
        }
        
        internal static string ColumnType_GeoRef {
            get { return ResourceManager.GetString("ColumnType_GeoRef", resourceCulture); }
        }
        
        internal static string ColumnType_Numeric {
            get { return ResourceManager.GetString("ColumnType_Numeric", resourceCulture); }
        }
        
        internal static string ColumnType_Time {
            get { return ResourceManager.GetString("ColumnType_Time", resourceCulture); }
        }
        
        internal static string ColumnType_Unknown {
            get { return ResourceManager.GetString("ColumnType_Unknown", resourceCulture); }
        }
    }
}
