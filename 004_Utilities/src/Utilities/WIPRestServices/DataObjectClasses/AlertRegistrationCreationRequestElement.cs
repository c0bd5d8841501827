/*
 * Holds the alert name, delivery type and event name used to request a new alert registration. The
 * constructor sets all three once, and the getters only read them back.
 */
using System;
using System.Globalization;


namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
    public class AlertRegistrationCreationRequestElement
    {
        private string alertName;
        private AlertDeliveryTypes deliveryType;
        private string eventName;

        /// <summary>
        /// When omitted, delivery defaults to UserPreference and the event name to the fixed
        /// default shown, so only alertName is required.
        /// </summary>
        public AlertRegistrationCreationRequestElement(string alertName, AlertDeliveryTypes deliveryType = AlertDeliveryTypes.UserPreference, string eventName = "GARRETRA.CommentAdded")
        {
            this.alertName = alertName;
            this.deliveryType = deliveryType;
            this.eventName = eventName;
        }

        public string AlertName
        {
            get { return alertName; }
        }

        public AlertDeliveryTypes DeliveryType
        {
            get { return deliveryType; }
        }

        public string EventName
        {
            get { return eventName; }
        }

        public override String ToString()
        {
            // The invariant culture keeps this text the same on every machine's locale.
            return string.Format(CultureInfo.InvariantCulture, "<AlertRegistrationCreationRequestElement: alertName={0}, eventName={1}, deliveryType={2}>", alertName, eventName, deliveryType);
        }
    }
}
