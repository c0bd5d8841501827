using System;
using System.Globalization;
using System.IO;
using System.Net;
using GARRETRA.EC.Utilities.WIPRestServices;


namespace GARRETRA.EC.Directory
{
  /// <summary>
  /// This class adapts the format of the <c>USMResourceAuthorizationChecker</c> authentication service
  /// request to <see cref="System.Net.HttpWebRequest">HttpWebRequest</see> requests in the <c>WebRequestUtil</c>
  /// class.
  /// 
  /// <par>
  /// This concrete <c>IRequestAdapter</c> type might be changed, or removed, after the USM web 
  /// service request authentication soldout is determined. Ideally, this class adds a layer of transparency and
  /// indirection that isolates the <c>ServiceBase</c> usage of the EC.Directory API's service request authentication
  /// scheme and the XML authentication service request model; this allows for easier modification of authentication
  /// service request behaviors in implementing applications, as a change in the authentication service
  /// request format is encapsulated in the adapter instance handling requests.
  /// </par>
  /// </summary>
  public class AuthenticationServiceRequestAdapter : IRequestAdapter
  {
    // For a better encapsulation of the adapter's request forwarding service, the
    // variables are omitted from the method calls to the WebRequestUtil 
    // HttpWebRequest generation methods.
    private CookieContainer   _sessionCookieContainer;
    private string            _authenticationTokenValue;

    
    // The URL should be obtained from the registry service for the current application's authentication service 
    // service listing.
    private Uri               _authenticationServiceUri,
                              _registryServiceUri;


    public AuthenticationServiceRequestAdapter(CookieContainer sessionCookieContainer,
                                               string          authenticationTokenValue,
                                               Uri             authenticationServiceUri,
                                               Uri             registryServiceUri)
    {
      _sessionCookieContainer    = sessionCookieContainer;
      _authenticationTokenValue  = authenticationTokenValue;
      _authenticationServiceUri  = authenticationServiceUri;
      _registryServiceUri        = registryServiceUri;
    }


    // The "adapted" implementations of these web request access methods serve only as wrappers for  
    // the ServicesBase HttpWebRequest services defined in the WebRequestUtil class.
    public HttpWebResponse MakeHttpWebRequest(Uri             requestUri, 
                                              WebRequestMethod requestMethod         = WebRequestMethod.GET,
                                              string           requestPayload        = null,
                                              string           requestContentType    = "text/xml;charset=UTF-8",
                                              string           acceptHeaderType      = "application/xml",
                                              CookieContainer  sessionCookieContainer = null)
    {
      return WebRequestUtil.MakeHttpWebRequest(requestUri,
                                               requestMethod,
                                               requestPayload,
                                               requestContentType,
                                               acceptHeaderType,
                                               _sessionCookieContainer);
    }


    // Only POST and PUT web requests currently use the alternate signature of this method.
    public HttpWebResponse MakeHttpWebRequest(Uri           requestUri, 
                                              WebRequestMethod requestMethod, 
                                              Stream        requestPayloadStreamToCopyFrom, 
                                              string        requestContentType)
    {
      return WebRequestUtil.MakeHttpWebRequest(requestUri,
                                               requestMethod,
                                               requestPayloadStreamToCopyFrom,
                                               requestContentType, 
                                               _sessionCookieContainer);
    }
    

    // The logout method is special, because it performs a logout from the concrete instance of the
    // IRequestAdapter. A major differences in the authentication service interface for GARRETRA 9.3 is that
    // the IWAUserResourceIdentityRequest interface is no longer the internal implementation of
    // the UserSessionManager class.
    //
    // Revisiting USM implementation details, the major difference in interfaces is:
    //
    // GARRETRA Concrete Classes                  REST API (Proposed)
    // -------------------------------------------------------------------------------------------
    // UserSessionManager                    represented only by an internal ICredential
    //                                       (i.e., IWAUserResourceIdentityRequest credential)
    // 
    // IWAUserResourceIdentityRequest        Application Resource (declares services)
    // 
    // IWAExternalAuthenticationRequest      Authentication Service 
    //                                       (containing methods similar to
    //                                        IWAUserResourceIdentityRequest)
    public void Logout()
    {
      if (!string.IsNullOrEmpty(_authenticationTokenValue))
      {
        HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(new Uri(string.Format(CultureInfo.InvariantCulture, "{0}/{1}", _authenticationServiceUri, _authenticationTokenValue)),
                                                                     WebRequestMethod.DELETE,
                                                                     null,
                                                                     "text/xml;charset=UTF-8",
                                                                     "application/xml",
                                                                     null);
        response.Close();
        _authenticationTokenValue = null;
        _sessionCookieContainer   = null;
      }
    }
  } // End of AuthenticationServiceRequestAdapter class.
}
