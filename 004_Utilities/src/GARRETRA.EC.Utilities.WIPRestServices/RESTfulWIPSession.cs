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
        public const string LibraryServiceName = "LibraryService REST";
        public const string NavigationServiceName = "NavigationService REST";
        public const string TableServiceName = "TableService REST";

        /// <param name="serviceRegistryUri">The services registry.</param>
        /// <param name="sessionCookieContainer">Cookies of an authenticated session (see RESTAuthenticationServiceProxy), or null.</param>
        public RESTfulWIPSession(Uri serviceRegistryUri, CookieContainer sessionCookieContainer)
        {
            SessionCookieContainer = sessionCookieContainer;
            Services = RESTServiceRegistryProxy.RetrieveServicesRegistry(serviceRegistryUri, sessionCookieContainer);
            LibraryWebService = new LibraryWebService(this, Services[LibraryServiceName].Uri);
            NavigationWebService = new NavigationWebService(this, Services[NavigationServiceName].Uri);
            TableWebService = new TableWebService(this, Services[TableServiceName].Uri);
        }

        public CookieContainer SessionCookieContainer { get; private set; }
        public Dictionary<string, ServiceMetadata> Services { get; private set; }
        public ILibraryWebService LibraryWebService { get; private set; }
        public INavigationWebService NavigationWebService { get; private set; }
        public ITableWebService TableWebService { get; private set; }
    }
}
