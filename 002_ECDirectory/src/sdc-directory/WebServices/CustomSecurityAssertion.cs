/*
 * Security policy assertion that adds a username token to outgoing client messages. It holds an
 * AuthenticationManager and passes it to the one filter it creates, for client output. The other
 * three directions return null, so no filter is supplied for them. For each outgoing message the
 * filter fetches an STS token from the manager and adds it to the security header.
 */
#pragma warning disable 0234
#pragma warning disable 0618
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Security;
using Microsoft.Web.Services3.Security.Tokens;

namespace GARRETRA.EC.Directory.WebServices
{
	public class CustomSecurityAssertion : SecurityPolicyAssertion
    {
		private Directory.Metadata.AuthenticationManager m_AM;

		public CustomSecurityAssertion(Directory.Metadata.AuthenticationManager am)
		{
			m_AM = am;
		}

        public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
        {
			return new CustomSecurityClientOutputFilter(this);
        }

        public override SoapFilter CreateClientInputFilter(FilterCreationContext context)
        {
            return null;
        }


        public override SoapFilter CreateServiceInputFilter(FilterCreationContext context)
        {
            return null;
        }


        public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context)
        {
            return null;
        }

		internal Directory.Metadata.AuthenticationManager AuthenticationManager
		{
			get { return (m_AM); }
		}
    }

    class CustomSecurityClientOutputFilter : SendSecurityFilter
    {
		private Directory.Metadata.AuthenticationManager m_AM;

        public CustomSecurityClientOutputFilter(CustomSecurityAssertion parentAssertion) : base(parentAssertion.ServiceActor, true)
        {
			m_AM = parentAssertion.AuthenticationManager;
        }

        public override void SecureMessage(SoapEnvelope envelope, Security security)
        {
			// Add the STS token here, as a UsernameToken
			Directory.Metadata.AuthToken stsToken = m_AM.GetSTSToken();
			// SendHashed puts a digest of the password into the token instead of the password
			// text.
			UsernameToken stsUsernameToken = new UsernameToken(stsToken.User, 
				stsToken.Password, PasswordOption.SendHashed);
			security.Tokens.Add(stsUsernameToken);
			// With MustUnderstand false, a receiver that does not process the security header need
			// not reject the message.
			security.MustUnderstand = false;
        }
    }
}
