/*
 * Wraps three REST proxies in per-session service objects. Each object holds its RESTfulWIPSession
 * and the service URI from the registry, and passes the session's cookie container on every proxy
 * call. Returned elements are stamped with the session so they can make follow-up requests
 * themselves. The library and table services can also fill an existing element in place, attaching
 * tables or columns fetched by the element's NodeId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;
using GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.GARRETRAEnterpriseServices
{
    /// <summary>
    /// The library web service of a RESTfulWIPSession, over RESTLibraryServiceProxy.
    /// </summary>
    public class LibraryWebService : ILibraryWebService
    {
        private readonly RESTfulWIPSession m_Session;
        private readonly Uri m_Uri;

        internal LibraryWebService(RESTfulWIPSession session, Uri serviceUri)
        {
            m_Session = session;
            m_Uri = serviceUri;
        }

        public void RetrieveAssociatedTablesForLibraryElement(LibraryElement libraryElement)
        {
            // The element's NodeId is the object id sent to the server; the session is handed over
            // so the attached tables can make further calls.
            libraryElement.SetTables(RetrieveLibraryAssociatedTablesInfo(libraryElement.NodeId), m_Session);
        }

        public List<TableElement> RetrieveLibraryAssociatedTablesInfo(string objectId)
        {
            return RESTLibraryServiceProxy.RetrieveLibraryAssociatedTablesInfo(m_Uri, objectId, m_Session.SessionCookieContainer);
        }

        public LibraryElement RetrieveLibraryInfo(string objectId)
        {
            LibraryElement library = RESTLibraryServiceProxy.RetrieveLibraryInfo(m_Uri, objectId, m_Session.SessionCookieContainer);
            // A null result is passed back unchanged.
            if (library != null)
                library.Session = m_Session;
            return library;
        }
    }

    /// <summary>
    /// The navigation web service of a RESTfulWIPSession, over RESTNavigationServiceProxy.
    /// </summary>
    public class NavigationWebService : INavigationWebService
    {
        private readonly RESTfulWIPSession m_Session;
        private readonly Uri m_Uri;
        private NodeElement m_Root;

        internal NavigationWebService(RESTfulWIPSession session, Uri serviceUri)
        {
            m_Session = session;
            m_Uri = serviceUri;
        }

        public NodeElement RetrieveNavigationRootNode()
        {
            if (m_Root != null)
                return null;
            var rootUri = new Uri(m_Uri.OriginalString.Replace("/{object-type-id}/{object-id}", String.Empty));
            m_Root = RESTNavigationServiceProxy.RetrieveNavigationNode(rootUri, 0, String.Empty, m_Session.SessionCookieContainer);
            m_Root.Session = m_Session;
            return m_Root;
        }

        public NodeElement RetrieveNavigationNode(long objectTypeId, string objectId)
        {
            NodeElement node = RESTNavigationServiceProxy.RetrieveNavigationNode(m_Uri, objectTypeId, objectId, m_Session.SessionCookieContainer);
            if (node != null)
                node.Session = m_Session;
            return node;
        }

        public List<NodeElement> RetrieveNavigationNodeChildren(long objectTypeId, string objectId)
        {
            return RESTNavigationServiceProxy.RetrieveNavigationNodeChildren(m_Uri, objectTypeId, objectId, m_Session.SessionCookieContainer);
        }

        public void RetrieveChildrenForNavigationNode(NodeElement parentNode)
        {
            // The node's own "children" link is followed instead of this service's URI, so no type
            // id or object id is needed; the children are attached together with the session.
            parentNode.SetChildren(RESTNavigationServiceProxy.RetrieveNavigationNodeChildren(
                parentNode.GetLinkElement("children").Uri, m_Session.SessionCookieContainer), m_Session);
        }
    }

    /// <summary>
    /// The table web service of a RESTfulWIPSession, over RESTTableServiceProxy.
    /// </summary>
    public class TableWebService : ITableWebService
    {
        private readonly RESTfulWIPSession m_Session;
        private readonly Uri m_Uri;

        internal TableWebService(RESTfulWIPSession session, Uri serviceUri)
        {
            m_Session = session;
            m_Uri = serviceUri;
        }

        public List<TableElement> RetrieveAllTableInfo()
        {
            // WithSession stamps each returned table, so callers need not set the session
            // themselves.
            return WithSession(RESTTableServiceProxy.RetrieveAllTableInfo(m_Uri, m_Session.SessionCookieContainer));
        }

        public void RetrieveColumnsForTableElement(TableElement tableElement)
        {
            tableElement.SetColumns(RetrieveTableColumnsInfo(tableElement.NodeId));
        }

        public LibraryElement RetrieveLibraryOwningTableElement(TableElement tableElement)
        {
            // The table's NodeId selects the table, and the proxy returns the library that holds
            // it, or null.
            LibraryElement library = RESTTableServiceProxy.RetrieveTableLibraryInfo(m_Uri, tableElement.NodeId, m_Session.SessionCookieContainer);
            if (library != null)
                library.Session = m_Session;
            return library;
        }

        public List<ColumnElement> RetrieveTableColumnsInfo(string objectId)
        {
            return RESTTableServiceProxy.RetrieveTableColumnsInfo(m_Uri, objectId, m_Session.SessionCookieContainer);
        }

        public TableElement RetrieveTableInfo(string objectId)
        {
            TableElement table = RESTTableServiceProxy.RetrieveTableInfo(m_Uri, objectId, m_Session.SessionCookieContainer);
            if (table != null)
                table.Session = m_Session;
            return table;
        }

        /// <summary>
        /// This overload fetches several tables in one proxy call; a single id goes through the
        /// overload above.
        /// </summary>
        public List<TableElement> RetrieveTableInfo(string[] objectIds)
        {
            return WithSession(RESTTableServiceProxy.RetrieveTableInfo(m_Uri, objectIds, m_Session.SessionCookieContainer));
        }

        /// <summary>
        /// Sets the session on every element in place and returns the same list; a null list is
        /// returned as null.
        /// </summary>
        private List<TableElement> WithSession(List<TableElement> tables)
        {
            if (tables != null)
                tables.ForEach(t => t.Session = m_Session);
            return tables;
        }
    }
}
