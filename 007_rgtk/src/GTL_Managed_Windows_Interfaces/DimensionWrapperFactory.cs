/*
 * Builds an IDimension by reflection, finding the graph assembly's DimensionWrapper(float,
 * DimensionUnit) constructor by name through ManagedObjectFactory.
 */
using GTL_commons_Interfaces;

namespace GTL_Managed_Windows_Interfaces
{
    //Creates the graph assembly's IDimension implementation.
    public class DimensionWrapperFactory
    {
        public static IDimension Create( float value, DimensionUnit unit )
        {
            // Gives null if the type is not found or the object is not an IDimension.
            return ManagedObjectFactory.Create( "GTL_commons_Interfaces.DimensionWrapper",
                new System.Type[] { typeof(float), typeof(DimensionUnit) }, new object[] { value, unit } ) as IDimension;
        }
    }
}
