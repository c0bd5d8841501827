using System;
using System.Collections.Generic;
using System.Net;
using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;
using GARRETRA.EC.Utilities.WIPRestServices.GARRETRAEnterpriseServices;
using GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices
{
    /// <summary>
    /// A session on the WIP REST services: the services the registry lists for the session's
    /// cookies, and the library, navigation and table web services over them.
    /// </summary>
    public class RESTfulWIPSession
    {
        private const string c_LibraryService = "LibraryService REST";
        private const string c_NavigationService = "NavigationService REST";
        private const string c_TableService = "TableService REST";

        /// <param name="serviceRegistryUri">The services registry.</param>
        /// <param name="sessionCookieContainer">Cookies of an authenticated session (see RESTAuthenticationServiceProxy), or null.</param>
        public RESTfulWIPSession(Uri serviceRegistryUri, CookieContainer sessionCookieContainer)
        {
            SessionCookieContainer = sessionCookieContainer;
            Dictionary<string, ServiceMetadata> services = RESTServiceRegistryProxy.RetrieveServicesRegistry(serviceRegistryUri, sessionCookieContainer);
            LibraryWebService = new LibraryWebService(this, services[c_LibraryService].Uri);
            NavigationWebService = new NavigationWebService(this, services[c_NavigationService].Uri);
            TableWebService = new TableWebService(this, services[c_TableService].Uri);
        }

        public CookieContainer SessionCookieContainer { get; private set; }
        public ILibraryWebService LibraryWebService { get; private set; }
        public INavigationWebService NavigationWebService { get; private set; }
        public ITableWebService TableWebService { get; private set; }
    }
}
