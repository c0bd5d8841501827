using System;
using System.IO;
using System.Globalization;

using GARRETRA.EC.Utilities.WIPRestServices;


namespace GARRETRA.EC.Directory
{
  /// <summary>
  /// The arguments for this constructor adhere to the DRAFT GARRETRA 9.3 AlertRegistrationCreationRequest type specified
  /// in the "GARRETRA® EntityComment REST API Guidelines -- DRAFT Copy" document.
  /// </summary>
  public class AlertRegistrationCreationRequestElement
  {
    private string                alertName,
                                  eventName;
    private AlertDeliveryTypes    deliveryType;
    
    
    // To keep this class consistent with the older helper classes for the SOMSAS API, the
    // instance properties should NOT be interpreted to represent an "immutable" alert registration
    // creation request. An instance of this class is required to create an alert registration via
    // the REST API, but the default values (i.e., AlertName property == Empty String) should be
    // used in most situations. Specific object instances of AlertRegistrationCreationRequestElement
    // are contained by an EntityRegistration instance and that instance contains a valid "alertName"
    // used as the value for the "alertId" property (in the EntityRegistration instance) for
    // subsequent requests.
    public AlertRegistrationCreationRequestElement(string alertName, AlertDeliveryTypes deliveryType = AlertDeliveryTypes.Mail, string eventName  = "GARRETRA.CommentAdded")
    {
      this.alertName    = alertName;
      this.deliveryType = deliveryType;
      this.eventName    = eventName;
    }

		
    #region Public properties
    public string AlertName
    {
      get
      {
        return this.alertName;
      }
    }


    public AlertDeliveryTypes DeliveryType
    {
      get
      {
        return this.deliveryType;
      }
    }
    
    
    public string EventName
    {
      get
      {
        return this.eventName;
      }
    }
    #endregion


		///////////////////////////////////////////////////////////////////////////////
    // Standard .NET class methods
    ///////////////////////////////////////////////////////////////////////////////

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "<AlertRegistrationCreationRequestElement: alertName={0}, eventName={1}, deliveryType={2}>", this.alertName, this.eventName, this.deliveryType);
    }
  } // End of AlertRegistrationCreationRequestElement class.
}
