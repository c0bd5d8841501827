/*
 * Loads the graph assembly and creates one GTL.GARRETRAFormatter through reflection, exposing its
 * format method to managed callers. Instance builds the singleton under a lock, runs Initialize,
 * and subscribes to process exit so cleanup still happens if the host never calls
 * CleanupSingleton. format and Cleanup look up their methods by name on the loaded type at call
 * time. After cleanup both fields are null, so format on an old reference returns null, while the
 * next Instance access builds a fresh formatter.
 */
using System;
using System.Reflection;

namespace GTL_Managed_Windows_Interfaces
{
    //This wrapper will load the graph dll/so and provide access to the GTL.GARRETRAFormatter.
    //The usage for this wrapper requires the cleanup() method to be called after the service power off for
    //memory management.
    public class GARRETRAFormatterWrapper
    {
        //Static instance support
        static GARRETRAFormatterWrapper s_instance = null;
        /// <summary>
        /// Guards creation and disposal of s_instance so two threads never build or clean up the
        /// singleton at the same time.
        /// </summary>
        static private object s_instanceLock = new object();
        /// <summary>
        /// Private constructor leaves Instance as the only way to obtain an object.
        /// </summary>
        private GARRETRAFormatterWrapper() { }
        
        /// <summary>
        /// If the assembly lacks GTL.GARRETRAFormatter, GetType returns null and both fields stay
        /// null, so format later returns null rather than throwing; a type with no public
        /// parameterless constructor throws MissingMethodException instead.
        /// </summary>
        private void Initialize()
        {
            //load assembly before get type
            Assembly GTLgraphAssembly = GTLGraphLoadManager.Instance.LoadGraphAssembly();
            
            _GARRETRAFormatterType = GTLgraphAssembly.GetType("GTL.GARRETRAFormatter");
            
            if (_GARRETRAFormatterType != null)
            {
                ConstructorInfo ctor = _GARRETRAFormatterType.GetConstructor(Type.EmptyTypes);
                if (ctor != null)
                {
                    _GARRETRAFormatter = ctor.Invoke(null);
                }
                else
                {
                    throw new MissingMethodException();
                }
            }
        }

        public static GARRETRAFormatterWrapper Instance
        {
            get
            {
                lock (s_instanceLock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new GARRETRAFormatterWrapper();
                        s_instance.Initialize();

                        // The handler runs CleanupSingleton when the process exits, and it is
                        // registered at the same moment the singleton comes into existence.
                        AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
                    }
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Calls the formatter's own cleanup by name and then drops both references, so a second
        /// Cleanup does nothing; a missing cleanup method throws before the references are cleared.
        /// </summary>
        void Cleanup()
        {
            if (_GARRETRAFormatterType != null && _GARRETRAFormatter != null)
            {
                MethodInfo cleanup = _GARRETRAFormatterType.GetMethod("cleanup");
                if (cleanup != null)
                {
                    cleanup.Invoke(_GARRETRAFormatter, null);
                }
                else
                {
                    throw new MissingMethodException("cleanup");
                }
                _GARRETRAFormatterType = null;
                _GARRETRAFormatter = null;
            }
        }

        /// <summary>
        /// Cleans up and forgets the singleton under the same lock Instance uses; the next Instance
        /// access builds and initializes a new formatter.
        /// </summary>
        public static void CleanupSingleton()
        {
            lock (s_instanceLock)
            {
                if (s_instance != null)
                {
                    s_instance.Cleanup();
                    s_instance = null;
                }
            }
        }

        static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            //cleanup should be guarded by process exit event in case the host doesn't call cleanup.
            AppDomain.CurrentDomain.ProcessExit -= new EventHandler(CurrentDomain_ProcessExit);
            CleanupSingleton();
        }

        /// <summary>
        /// Both stay null when loading finds no formatter type and are cleared by Cleanup; every
        /// reflective call checks them first.
        /// </summary>
        private Type _GARRETRAFormatterType = null;
        private Object _GARRETRAFormatter = null;

        /// <summary>
        /// Looks up format on each call and invokes it with formatName and value; a result that is
        /// not a string comes back as null through the as cast, and nothing is invoked when the
        /// formatter is not loaded.
        /// </summary>
        public string format( string formatName, object value )
        {
            if (_GARRETRAFormatterType != null && _GARRETRAFormatter != null)
            {
                MethodInfo format = _GARRETRAFormatterType.GetMethod("format");
                if (format != null)
                {
                    return format.Invoke(_GARRETRAFormatter, new object[] { formatName, value }) as string;
                }
                else
                {
                    throw new MissingMethodException("formatter");
                }                
            }
            return null;
        }
    }
}
