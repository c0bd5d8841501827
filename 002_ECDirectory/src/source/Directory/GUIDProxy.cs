using System;
using System.Net;
using System.Security.Policy;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using System.Globalization;
using eErrorCode = GARRETRA.EC.Directory.Model.eErrorCode;

namespace GARRETRA.EC.Directory
{
    /// <summary>
    ///     Supplies arguments to handlers for the WRSRenderingWebService object's CredentialsNeeded event.
    /// </summary>
    public class WebCredentialsEventArgs : System.ComponentModel.CancelEventArgs
    {
        public WebCredentialsEventArgs(string authDomain, string wrsURL, int retries)
        {
            AuthDomain = authDomain;
            WRSURL = wrsURL;
            Retries = retries;
        }

        /// <summary>
        ///     Get/Set the authentication domain.
        /// </summary>
        public string AuthDomain { get; set; }

        /// <summary>
        ///     Get/Set the WRS URL.
        /// </summary>
        public string WRSURL { get; set; }

        /// <summary>
        ///     Get/Set the userid for the service call.
        /// </summary>
        public string Userid { get; set; }

        /// <summary>
        ///     Get/Set the password for the service call.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        ///     Gets the number of retries for the service call.
        /// </summary>
        /// <remarks>
        ///     Should the calling method wish to return false on
        ///     the first service call, the value of this property
        ///     will always be 0. Likewise, if the calling method
        ///     is expected to allow passing of invalid credentials
        ///     three times, this properly will have a valid range
        ///     of 0 - 2.
        /// </remarks>
        public int Retries { get; internal set; }
    }

    internal static class GUIDProxy
    {
        internal static event EventHandler<WebCredentialsEventArgs> CredentialsNeeded;

        #region Public methods

        internal static double GetVersion(GARRETRA.EC.Directory.Model.Broker broker)
        {
            try
            {
                if (broker.OMSProvider.URLsForWebApplication(OMSProvider.eWebApplication.WebReportStudio, true).Count > 0)
                {
                    var uri = new Uri(broker.OMSProvider.URLsForWebApplication(OMSProvider.eWebApplication.WebReportStudio, true)[0]);
                    var uriBuilder = new UriBuilder(uri);
                    uriBuilder.Path = uriBuilder.Path.Replace("ReportRepositoryWebService", "WRSRenderingWebService");
                    var service = new WRSRenderingWebService();
                    service.Url = uriBuilder.ToString();
                    var retries = 0;
                    while (SetupServiceRequest(broker, service, retries))
                    {
                        try
                        {
                            var versionResponse = service.getVersion();
                            return versionResponse.@return;
                        }
                        catch (WebException ex)
                        {
                            if (!ProcessException(ex))
                                throw;
                        }
                        retries++;
                    }
                    throw new SDSException(eErrorCode.UserCancel, "Canceled by user");
                }
                else
                {
                    //WRS not available
                    return 0.0;
                }
            }
            catch (Exception e)
            {
                throw new SDSException(eErrorCode.GARRETRAOperation, "Version could not retrieved", e);
            }
        }

        internal static string GetGUID(GARRETRA.EC.Directory.Model.Broker broker, string sbip)
        {
            try
            {
                var uri = new Uri(broker.OMSProvider.URLsForWebApplication(OMSProvider.eWebApplication.WebReportStudio, true)[0]);
                var uriBuilder = new UriBuilder(uri);
                uriBuilder.Path = uriBuilder.Path.Replace("ReportRepositoryWebService", "WRSRenderingWebService");
                var service = new WRSRenderingWebService();
                service.Url = uriBuilder.ToString();
                var retries = 0;
                sbip = string.Format(CultureInfo.InvariantCulture, "SBIP://METASERVER{0}", sbip);
                while (SetupServiceRequest(broker, service, retries))
                {
                    try
                    {
                        var guidInfo = service.getGUID(sbip);
                        if (!string.IsNullOrEmpty(guidInfo.guid))
                            return guidInfo.guid;
                        throw new SDSException(eErrorCode.GARRETRAOperation, guidInfo.exceptionMessage);
                    }
                    catch (WebException ex)
                    {
                        if (!ProcessException(ex))
                            throw;
                        retries++;
                    }
                }
                throw new SDSException(eErrorCode.UserCancel, "Canceled by user");
            }
            catch (Exception e)
            {
                throw new SDSException(eErrorCode.GARRETRAOperation, "GUID could not be added to OMR object", e);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        ///     A builder for setting up a service call request.
        /// </summary>
        /// <param name="broker">The metadata broker for building a service request.</param>
        /// <param name="service">The service for which a user wishes to make a request.</param>
        /// <param name="retries">
        ///     The number of previous attempts at a service call indicating that there was an invalid password.
        ///     The OS gives the user 3 attempts to enter the correct password before logging them out.
        /// </param>
        /// <returns>A boolean indicating a continuing attempt on the service call, or a cancellation from the user.</returns>
        private static bool SetupServiceRequest(GARRETRA.EC.Directory.Model.Broker broker, WRSRenderingWebService service,
                                                int retries)
        {
            //set credentials to use Web Service
            var omsProvider = broker.OMSProvider;
            var serviceUri = new Uri(service.Url);
            var authDomain = omsProvider.AuthDomain;
            var webAppAuthDomain = omsProvider.GetGARRETRAApplicationInfrastructureProperty("WebApp.AuthDomain");
            if (string.IsNullOrEmpty(webAppAuthDomain))
                return retries == 0;
            string userid;
            string password;
            if (!authDomain.Equals(webAppAuthDomain))
            {
                var userLogin = broker.AuthenticationManager.GetLogin(webAppAuthDomain);
                if (userLogin != null && retries == 0)
                {
                    userid = userLogin.Userid;
                    password = userLogin.Password;
                }
                else
                {
                    if (CredentialsNeeded == null)
                        throw new InvalidOperationException("Credentials required for WRS web service");
                    var credentialsArgs = new WebCredentialsEventArgs(webAppAuthDomain, service.Url, retries);
                    CredentialsNeeded(null, credentialsArgs);
                    if (credentialsArgs.Cancel)
                        return false;
                    userid = credentialsArgs.Userid;
                    password = credentialsArgs.Password;
                }
            }
            else
            {
                if (retries > 0)
                    return false;
                if (omsProvider.AuthType == OMSProvider.eAuthType.UserPassword)
                {
                    userid = omsProvider.Userid;
                    password = omsProvider.Password;
                }
                else
                {
                    //get OTP for WebService        
                    var authToken = broker.AuthenticationManager.GetOTP(string.Empty);
                    userid = authToken.User;
                    password = authToken.Password;
                }
            }
            //NOTE: Preauthenticate is only so we can do SSL communication and send basic auth in first request.
            service.PreAuthenticate = true;
            var credential = new NetworkCredential(userid, password);
            service.Credentials = credential.GetCredential(serviceUri, "Basic");
            if (serviceUri.Scheme == "https")
            {
                ServicePointManager.ServerCertificateValidationCallback += ValidationSslCertificateCallBack;
            }
            return true;
        }

        /// <summary>
        ///     Determines whethere the certificate from the webe service call is valid based on the Security Zone in the Browser.
        ///     Ideally, this should be called once at the beginning of the process to retrieve the version
        ///     of the service being used. Afterwards, the session cookie will prevent this call from
        ///     being called again.
        /// </summary>
        /// <param name="sender">Contains the object that called this method.</param>
        /// <param name="certificate">The digital certificate that came with the request.</param>
        /// <param name="chain">The certificate chain where the certificate fits.</param>
        /// <param name="sslPolicyErrors">Contains any errors on the policy.</param>
        /// <returns>A boolean if valid, otherwise any exceptions during the validation.</returns>
        private static bool ValidationSslCertificateCallBack(object sender,
                                                             System.Security.Cryptography.X509Certificates.
                                                                 X509Certificate certificate,
                                                             System.Security.Cryptography.X509Certificates.X509Chain
                                                                 chain,
                                                             System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // HACK: Prevents certificate validation callback from being called multiple times and retrieving
            // the userid and password multiple times. The user will only be asked 3 times, invalid credentials.
            ServicePointManager.ServerCertificateValidationCallback = null;

            switch (sslPolicyErrors)
            {
                case System.Net.Security.SslPolicyErrors.None:
                    //No error occured, certificate is valid
                    return true;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable:
                    //Certificate is not available
                    break;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch:
                    //CN on the certificate differs from the used hostname
                    Zone z;
                    z = null;
                    z = Zone.CreateFromUrl(((HttpWebRequest)sender).RequestUri.ToString());

                    if (z.SecurityZone == System.Security.SecurityZone.MyComputer)
                    {
                        //accept cert
                        return true;
                    }
                    break;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable |
                     System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch:
                    //Certificate is not available and CN mismatched
                    break;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors:
                    //A certificate chain error occured
                    //inspect chain status for more info
                    break;
            }
            return false;
        }

        private static bool ProcessException(WebException ex)
        {
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                var status = ((HttpWebResponse) ex.Response).StatusCode;
                if (status == HttpStatusCode.Unauthorized)
                    return true;
                if (status == HttpStatusCode.NotFound)
                    return false;
            }
            throw new SDSException(eErrorCode.GARRETRAOperation, ex);
        }

        #endregion
    }
}
