/*
 * Serves as the root of the metadata object tree. The Broker creates it under the name ":". It
 * holds two shared collections, Servers and OMFolders, each created on first read with
 * double-checked locking on m_Sync. GetDeferredCollection builds a new root-level collection for
 * the Server, Action or OMFolder type names and rejects any other. Dispose disposes each loaded
 * Server, once.
 */
using System;
using GARRETRA.EC.Directory.Metadata;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        /// <summary>
        /// The root object of the template. The top level branch of the tree.
        /// </summary>
        public sealed class Root : Base, IDisposable
        {
            // Shared objects and collections
            private volatile Collection m_Servers;
            /// <summary>
            /// The fields are volatile so that the unlocked null check in each getter sees a
            /// reference that another thread has fully published.
            /// </summary>
            private volatile Collection m_OMFolders;

            // Synchronisation helper
            private object m_Sync = new object();

            #region Ctors

            internal Root(Broker broker)
                : base(":", broker, eNodeType.Root)
            {
            }

            #endregion

            /// <summary>
            /// Set on the first Dispose call so that later calls return at once.
            /// </summary>
            private bool m_fDisposed;

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// When disposing is false, the flag is set and nothing else is released. Servers are
            /// disposed only through the public Dispose, and only if the Servers collection was
            /// ever loaded.
            /// </summary>
            private void Dispose( bool disposing )
            {
                if(m_fDisposed == true)
                   return;

                m_fDisposed = true;
                if(  disposing == false )
                   return;

                if( m_Servers != null )
                {
                    // Each item in the collection is cast to Server, so a non-Server entry would
                    // throw here.
                    foreach(Server s in m_Servers)
                        s.Dispose();
                }
            }

            #region Friend Methods

            /// <summary>
            /// Creates the root collection for the requested item type
            /// </summary>
            public override Collection GetDeferredCollection(Type type)
            {
                // The switch matches the simple type name, so typeof(OMFolder) selects "OMFolder".
                // Every call returns a new Collection rather than the cached fields. Action is the
                // only case that passes a parent key, Broker.SoftwareComponent; the others pass
                // null.
                switch(type.Name)
                {
                    case "Server":
                        return new Collection(Strings.Servers, typeof(Server), null, this, 
                            eNodeType.Tree, true, true);
                    case "Action":
                        return new Collection(Strings.Actions, typeof(Action), Broker.SoftwareComponent, this, 
                            eNodeType.Branch, true, true);
                    case "OMFolder":
                        return new Collection(Strings.GARRETRAFolders, typeof(OMFolder), null, this, 
                            eNodeType.Branch, true, true);
                }                    
               
                // Any type other than the three handled above is rejected here.
                throw new ArgumentException("Invalid root collection requested"); 
            }

            #endregion

            /// <summary>
            /// Forces a refresh of this metadata object
            /// </summary>
            public override void Refresh()
            {
                // The metadata is cleared first, then both fields are nulled and read again
                // through their getters, so each collection is rebuilt under the lock.
                m_Broker.MetadataManager.ClearMetadata();

                // Clear all sub-collections
                m_Servers = m_OMFolders = null;
                m_Servers = Servers;
                m_OMFolders = OMFolders;
            }

            /**************** Public Properties ****************/

            /// <summary>
            /// The collection of Servers that the data table context is restricted to.
            /// </summary>
            public Collection Servers
            {
                get
                {
                    if (m_Servers == null)
                    {
                        lock(m_Sync)
                        {
                            // The second check inside the lock means that when two threads race
                            // past the first check, only one Collection is created and both get
                            // the same instance.
                            if (m_Servers == null)
                            {
                                m_Servers = new Collection("Servers", typeof(Server), null, this,
                                    eNodeType.Tree, true, false);
                            }
                        }
                    }

                    return m_Servers;
                }
            }

            /// <summary>
            /// The collection of Metadata Server folders.
            /// </summary>
            public Collection OMFolders
            {
                get
                {
                    if (m_OMFolders == null)
                    {
                        lock(m_Sync)
                        {
                            if (m_OMFolders == null)
                            {
                                // Root folders are created with eNodeType.Branch and no parent
                                // key, unlike the Tree node type that Servers uses.
                                m_OMFolders = new Collection("OMFolders", typeof(OMFolder), null, this,
                                    eNodeType.Branch, true, false);
                            }
                        }
                    }
                    return m_OMFolders;
                }
            }
        }
    }
}
