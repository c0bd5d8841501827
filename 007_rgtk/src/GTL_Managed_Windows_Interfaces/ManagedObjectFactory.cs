/*
 * Finds types by full name in the graph assembly, loaded through GTLGraphLoadManager, and
 * constructs them with the constructor that exactly matches the given parameter types.
 */
using System;
using System.Reflection;

namespace GTL_Managed_Windows_Interfaces
{
    //Finds and creates types of the graph assembly by their full names.
    public class ManagedObjectFactory
    {
        public static Type FindType( string className )
        {
            return GTLGraphLoadManager.Instance.LoadGraphAssembly().GetType( className );
        }

        public static Object Create( string className )
        {
            // Uses the parameterless constructor.
            return Create( className, Type.EmptyTypes, new Object[0] );
        }

        public static Object Create( string className, Type[] types, Object[] args )
        {
            Type t = FindType( className );
            if( t == null )
            {
                // An unknown class name gives null rather than an exception.
                return null;
            }
            ConstructorInfo ctor = t.GetConstructor( types );
            if( ctor == null )
            {
                // A type that is found but has no matching constructor throws instead.
                throw new MissingMethodException( className );
            }
            return ctor.Invoke( args );
        }
    }
}
