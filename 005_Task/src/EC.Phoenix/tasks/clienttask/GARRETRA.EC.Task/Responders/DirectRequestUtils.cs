/*
 * Builds the Result XML strings that the responders return. Each has Method, Payload, Status and
 * Message children: failures carry "Failure" and a message with an empty payload, and successes
 * carry "Success" and a payload with an empty message.
 */
using System.Xml.Linq;

namespace GARRETRA.EC.Task.Responders
{
    internal static class DirectRequestUtilities
    {
        private static string returnCodeFailure = "Failure";
        private static string returnCodeSuccess = "Success";

        /// <summary>
        /// The four children are added in a fixed order: Method, Payload, Status, Message.
        /// </summary>
        internal static XElement CreateRequestReturn(string functionName, string payload,
                                                   string returnStatus, string returnMessage = "")
        {
            XElement returnRequest =
                new XElement("Result");
            XElement methodElem = new XElement("Method", functionName);
            XElement payLoadElem = new XElement("Payload", payload);
            XElement returnStatusElem = new XElement("Status", returnStatus);
            XElement returnMessageElem = new XElement("Message", returnMessage);

            returnRequest.Add(methodElem, payLoadElem, returnStatusElem, returnMessageElem);

            return returnRequest;
        }

        /// <summary>
        /// ToString gives the XML text of the element alone, with no declaration.
        /// </summary>
        public static string GetFailureReturn(string functionName, string message)
        {
            XElement returnRequest = CreateRequestReturn(functionName, "", returnCodeFailure, message);
            return returnRequest.ToString();
        }

        public static string GetSuccessReturn(string functionName, string payload)
        {
            XElement returnRequest = CreateRequestReturn(functionName, payload, returnCodeSuccess, "");
            return returnRequest.ToString();
        }

    }
}
