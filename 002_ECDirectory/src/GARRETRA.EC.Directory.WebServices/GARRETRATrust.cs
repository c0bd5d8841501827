/*
 * Client proxy for a WS-Trust security token service. RequestSecurityToken sends a token request
 * as a bare SOAP body element. It returns the response element with all of its children kept as
 * raw XML.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Web.Services3;

namespace GARRETRA.EC.Directory.WebServices.GARRETRATrust
{
    /// <summary>
    /// Client proxy of the WS-Trust security token service.
    /// </summary>
    [WebServiceBinding(Name = "GARRETRATrustServiceSoap", Namespace = GARRETRATrustService.TrustNamespace)]
    public class GARRETRATrustService : WebServicesClientProtocol
    {
        internal const string TrustNamespace = "http://schemas.xmlsoap.org/ws/2005/02/trust";

        /// <summary>
        /// With the Bare parameter style the request object itself becomes the SOAP body element,
        /// with no wrapping method element. The SOAP action is the trust namespace followed by
        /// "/RST/Issue".
        /// </summary>
        [SoapDocumentMethod(TrustNamespace + "/RST/Issue", ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("RequestSecurityTokenResponse", Namespace = TrustNamespace)]
        public RequestSecurityTokenResponseType RequestSecurityToken(
            [XmlElement("RequestSecurityToken", Namespace = TrustNamespace)] RequestSecurityTokenType request)
        {
            // Invoke returns the results as an array whose first item is the return value.
            return (RequestSecurityTokenResponseType)Invoke("RequestSecurityToken", new object[] { request })[0];
        }
    }

    [XmlType(Namespace = GARRETRATrustService.TrustNamespace)]
    public class RequestSecurityTokenType
    {
        /// <summary>
        /// Serialized as a child element in the trust namespace.
        /// </summary>
        public string RequestType;
    }

    [XmlType(Namespace = GARRETRATrustService.TrustNamespace)]
    public class RequestSecurityTokenResponseType
    {
        /// <summary>
        /// Collects every child element of the response without mapping it, so callers read the
        /// issued token from these raw elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Any;
    }
}
