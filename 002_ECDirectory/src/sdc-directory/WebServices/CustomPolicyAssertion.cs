/*
 * Policy assertion for WSE 3 that hands out one SOAP filter for each direction: client input,
 * client output, service input and service output. Each filter returns SoapFilterResult.Continue
 * without touching the envelope, so messages pass through this assertion unchanged.
 */
#pragma warning disable 0234
#pragma warning disable 0618

using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Messaging;

namespace GARRETRA.EC.Directory.WebServices
{
	public class CustomPolicyAssertion : PolicyAssertion
	{
		/// <summary>
		/// A new filter object is created for every call; none of the filters keeps any state.
		/// </summary>
		public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
		{
			return new CustomPolicyClientOutputFilter();
		}

		public override SoapFilter CreateClientInputFilter(FilterCreationContext context)
		{
			return new ClientInputFilter();
		}


		public override SoapFilter CreateServiceInputFilter(FilterCreationContext context)
		{
			return new ServiceInputFilter();
		}


		public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context)
		{
			return new ServiceOutputFilter();
		}
	}

	class ClientInputFilter : SoapFilter
	{
		/// <summary>
		/// Continue lets processing go on to the next filter in the pipeline.
		/// </summary>
		public override SoapFilterResult ProcessMessage(Microsoft.Web.Services3.SoapEnvelope envelope)
		{
			return SoapFilterResult.Continue;
		}
	}

	class ServiceInputFilter : SoapFilter
	{
		public override SoapFilterResult ProcessMessage(Microsoft.Web.Services3.SoapEnvelope envelope)
		{
			return SoapFilterResult.Continue;
		}
	}

	class ServiceOutputFilter : SoapFilter
	{

		public override SoapFilterResult ProcessMessage(Microsoft.Web.Services3.SoapEnvelope envelope)
		{
			return SoapFilterResult.Continue;
		}
	}

	class CustomPolicyClientOutputFilter : SoapFilter
	{
		public override SoapFilterResult ProcessMessage(Microsoft.Web.Services3.SoapEnvelope envelope)
		{
			return SoapFilterResult.Continue;
		}
	}
}
